using System;

namespace i2.Notebook.NuGraph.Algorithms.Utilities.Arpack
{
	/// <summary>
	/// Efficient computation of the largest eigenvalue of a symmetric sparse matrix.
	/// </summary>
	public class PowerMethod
	{
		// The largest expected size of the matrix
		//
		private int mMaxN;

		// The expected size of the matrix
		//
		private int mN;

		// Reference to the operator
		//
		private OperatorA mOpa;

		/// <summary>
		/// The testing operand vector with length = mN.
		/// </summary>
		private double[] mVector;

		/// <summary>
		/// Working space.
		/// </summary>
		private double[] mWork1;

		/// <summary>
		/// Further working space. Length of all arrays = mN.
		/// </summary>
		private double[] mWork2;

		/// <summary>
		/// Limit on the number of iterations.
		/// </summary>
		private int mMaxIterations;

		/// <summary>
		/// The convergence criterion is
		///
		///   ||Ax - lambda x || <= tolerance * |lambda|
		///
		/// which is the norm of the residual vector divided by the
		/// magnitude of |lambda|, all in the Euclidean L2 norm.
		/// </summary>
		private double mTolerance;

		/// <summary>
		/// The largest eigenvalue determined by the method.
		/// </summary>
		private double mLambda;

		/// <summary>
		/// How many iterations we performed to reach the solution.
		/// </summary>
		private int mIterationCount;


		/// <summary>
		/// If true, start with a random vector.
		/// </summary>
		private bool mRandomStart;

		/// <summary>
		/// Specified random seed for deterministic behaviour
		/// </summary>
		private int mRandomSeed;

		// ========================================================================
		// ACCESSORS
		// ========================================================================

		/// <summary>
		/// Primary size parameter
		/// </summary>
		public int N { get { return mN; } }

		/// <summary>
		/// After a call to Compute, this is the largest eigenvalue computed.
		/// </summary>
		public double Lambda { get { return mLambda; } }

		/// <summary>
		/// After a call to Compute, this is element i of the corresponding
		/// standardised eigenvector.
		/// </summary>
		public double GetEigenvector(int i) { return mVector[i]; }

		/// <summary>
		/// Whether or not to begin the calculation using a random vector.
		/// If true, this parameter must be set prior to calling Compute.
		/// </summary>
		public bool RandomStart { get { return mRandomStart; } set { mRandomStart = value; } }

		/// <summary>
		/// An integer for the random number generator to guarantee reproducibility.
		/// Only relevant when RandomStart is true.
		/// </summary>
		public int RandomSeed { get { return mRandomSeed; } set { mRandomSeed = value; } }

		/// <summary>
		/// If your application has fast, pre-defined knowledge of a starting vector,
		/// or if RandomStart is false and you need reproducible results, supply the
		/// starting vector here. This method call must take place prior to calling Compute.
		/// Referenced array must have length N.
		/// </summary>
		public void SetStartVector(double[] x)
		{
			// Supplying a start vector turns off the random start, so Compute iterates from this
			// vector; x must hold at least N elements.
			mRandomStart = false;

			for (int i = 0; i < mN; i++)
			{
				mVector[i] = x[i];
			}
		}

		/// <summary>
		/// Termination criterion for the algorithm. Occurs when the norm of
		/// the last residual vector is less than the magnitude of the
		/// computed eigenvalue multiplied by this factor.
		/// </summary>
		public double Tolerance { get { return mTolerance; } set { mTolerance = value; } }

		/// <summary>
		/// Limit on the maximum number of steps of 
		/// the algorithm (may not be exceeded)
		/// </summary>
		public int MaxIterations { get { return mMaxIterations; } set { mMaxIterations = value; } }

		/// <summary>
		/// After a call to Compute, the number of iterations to determine
		/// the eigenvalue.
		/// </summary>
		public int IterationCount { get { return mIterationCount; } }

		/// <summary>
		/// Constructor: set the size parameter for the algorithm,
		/// and the initial conditions.
		/// </summary>
		public PowerMethod(int n, OperatorA opa)
		{
			mMaxN = n;

			mOpa = opa;

			// Allocate memory
			//
			mVector = new double[mMaxN];
			mWork1 = new double[mMaxN];
			mWork2 = new double[mMaxN];

			Reset(n);
		}

		/// <summary>
		/// Restore to initial conditions with matrix of size n.
		/// </summary>
		public void Reset(int n)
		{
			// Arrays are sized once, from the constructor's n, so any later size may shrink but
			// never grow beyond it.
			if (n > mMaxN)
			{
				throw new ArgumentOutOfRangeException("n");
			}

			// Reset size parameter
			//
			mN = n;

			// Initialise members to their default values
			//
			mMaxIterations = 1000;
			mTolerance = 1e-5;
			mRandomStart = true;
			mRandomSeed = 4242;
			mLambda = 0;
			mIterationCount = 0;

			// Initialise vectors
			//
			for (int i = 0; i < n; i++)
			{
				// The default start is the all-ones vector, used when RandomStart is later set to
				// false without a call to SetStartVector.
				mVector[i] = 1;
				mWork1[i] = 0;
				mWork2[i] = 0;
			}
		}

		/// <summary>
		/// Driver public method invoking all private methods in this class
		/// to calculate the largest eigenvalue and corresponding eigenvector.
		/// </summary>
		public bool Compute()
		{
			Random random;

			if (mRandomStart)
			{
				// A fresh Random built from the stored seed gives the same start vector on every
				// Compute call; the default seed is 4242.
				random = new Random(mRandomSeed);
				VecRandom(mN, mVector, random);
			}

			// Perform the power method
			//
			bool status = DoPowerMethod(mN, mOpa, mVector,
				mWork1, mWork2, mMaxIterations, mTolerance, out mLambda, out mIterationCount);

			// Standardise the answer
			//
			VecStandardize(mN, mVector);

			return status;
		}

		// Power method on a square symmetric sparse matrix of size n
		//
		private bool DoPowerMethod(int n, OperatorA opa, double[] y, double[] v,
			double[] delta, int maxIterations, double epsilon, out double theta, out int iterationCount)
		{
			// Initialisation
			//
			theta = 0.0;
			iterationCount = 0;
			bool hasConverged = false;

			// Power Iteration Algorithm
			// 
			for (int k = 1; k <= maxIterations; k++)
			{
				iterationCount = k;

				// Normalise y
				//
				double normYSq = VecNormL2(n, y);

				for (int i = 0; i < n; i++)
				{
					v[i] = y[i] / normYSq;
				}

				opa(n, v, y);

				// Approximation to the largest eigenvalue
				//
				theta = VecDot(n, v, y);

				// Residual vector
				//
				for (int i = 0; i < n; i++)
				{
					delta[i] = y[i] - (theta * v[i]);
				}

				// The convergence test is that the residual vector is less than
				// epsilon-percent of the Rayleigh quotient.
				//
				double epsSq = VecNormL2(n, delta);

				// The test is relative, ||Av - theta v|| < epsilon * |theta|, for example a
				// residual below 1e-5 * 3 when theta = 3. If theta is exactly 0 the test never
				// passes.
				if (epsSq < (epsilon * Math.Abs(theta)))
				{
					hasConverged = true;
					break;
				}
			}

			// Returns false once maxIterations are used up without convergence; Lambda and the
			// vector still hold the last estimates.
			return hasConverged;
		}

		// Fill with pseudo-random numbers to start the algorithm.
		//
		private void VecRandom(int n, double[] y, Random rnd)
		{
			for (int i = 0; i < n; i++)
			{
				// Maps NextDouble's [0, 1) onto [-1, 1).
				y[i] = 2.0d * rnd.NextDouble() - 1.0d;
			}
		}

		// Dot product of two vectors.
		//
		private double VecDot(int n, double[] x, double[] y)
		{
			double val = 0.0d;

			for (int i = 0; i < n; i++)
			{
				val += x[i] * y[i];
			}

			return val;
		}

		/// <summary>
		/// Calculates the ubiquitous Euclidean norm of a vector.
		/// </summary>
		private double VecNormL2(int n, double[] a)
		{
			double sumsq = 0;

			for (int i = 0; i < n; i++)
			{
				sumsq += a[i] * a[i];
			}

			sumsq = Math.Sqrt(sumsq);

			return sumsq;
		}

		/// <summary>
		/// Invert a vector if the largest element is negative.
		///
		/// Mutates its vector parameter.
		/// </summary>
		private void VecStandardize(int n, double[] y)
		{
			int index = 0;
			double max = 0;

			for (int i = 0; i < n; i++)
			{
				double x = Math.Abs(y[i]);

				if (x > max)
				{
					max = x;
					index = i;
				}
			}

			if (y[index] < 0)
			{
				for (int i = 0; i < n; i++)
				{
					y[i] = -y[i];
				}
			}
		}
	} // END CLASS PowerMethod
} // NAMESPACE:i2.Notebook.NuGraph.Algorithms.Utilities.Arpack
