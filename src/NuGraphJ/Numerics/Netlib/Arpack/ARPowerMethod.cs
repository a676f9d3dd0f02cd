/*
 * Estimates the dominant eigenvalue and eigenvector of a linear operator by power iteration, where
 * the operator is an ARMatrixOP called as Invoke(n, input, output). The constructor allocates the
 * vector and two work buffers once, for the largest size it is given. Reset sets the defaults and
 * the active size N, so one instance can be reused for any N up to that size. Compute optionally
 * fills a random start vector, runs the iteration, then fixes the sign of the result. Lambda,
 * GetEigenvector and IterationCount then report the outcome.
 */
using System;

namespace i2.Notebook.NuGraphJ.Numerics.Netlib.Arpack {

    public class ARPowerMethod {

        private int mMaxN;
        private int mN;
        private ARMatrixOP mOpa;
        private double[] mVector;
        private double[] mWork1;
        private double[] mWork2;

        private int mMaxIterations;
        private double mTolerance;
        private double mLambda;
        private int mIterationCount;

        private bool mRandomStart;
        private int mRandomSeed;

        public int N {
            get {
                return mN;
            }
        }

        public double Lambda {
            get {
                return mLambda;
            }
        }

        /// <summary>
        /// Reads component i of the vector left by Compute. Before Compute runs, it holds the start
        /// vector.
        /// </summary>
        public double GetEigenvector(int i) {
            return mVector[i];
        }

        public bool RandomStart {
            get {
                return mRandomStart;
            }
            set {
                mRandomStart = value;
            }
        }

        public int RandomSeed {
            get {
                return mRandomSeed;
            }
            set {
                mRandomSeed = value;
            }
        }

        /// <summary>
        /// Copies the first N entries of x, so x needs at least N entries, and turns off the random
        /// start so Compute begins from x. A later Reset turns the random start back on.
        /// </summary>
        public void SetStartVector(double[] x) {
            mRandomStart = false;
            for (int i = 0; i < mN; i++) {
                mVector[i] = x[i];
            }
        }

        public double Tolerance {
            get {
                return mTolerance;
            }
            set {
                mTolerance = value;
            }
        }

        public int MaxIterations {
            get {
                return mMaxIterations;
            }
            set {
                mMaxIterations = value;
            }
        }

        public int IterationCount {
            get {
                return mIterationCount;
            }
        }

        /// <summary>
        /// The buffers keep this length for the life of the instance, and Reset rejects any larger
        /// n.
        /// </summary>
        public ARPowerMethod(int n, ARMatrixOP opa) {
            mMaxN = n;
            mOpa = opa;
            mVector = new double[mMaxN];
            mWork1 = new double[mMaxN];
            mWork2 = new double[mMaxN];
            Reset(n);
        }

        /// <summary>
        /// Defaults are 1000 iterations, tolerance 1e-5, a random start with seed 4242, and a start
        /// vector of all ones.
        /// </summary>
        public void Reset(int n) {
            if (n > mMaxN) throw new ArgumentOutOfRangeException("n");
            mN = n;
            mMaxIterations = 1000;
            mTolerance = 1.0e-5;
            mRandomStart = true;
            mRandomSeed = 4242;
            mLambda = 0;
            mIterationCount = 0;

            for (int i = 0; i < n; i++) {
                mVector[i] = 1.0;
                mWork1[i] = 0;
                mWork2[i] = 0;
            }
        }

        public bool Compute() {
            if (mRandomStart) {
                // A new Random with the same seed on each call makes repeated Compute calls start
                // from the same vector.
                Random rnd = new Random(mRandomSeed);
                VecRandom(mN, mVector, rnd);
            }
            bool converged = DoPowerMethod(mN, mOpa, mVector, mWork1, mWork2, mMaxIterations, mTolerance, out mLambda, out mIterationCount);
            VecStandardize(mN, mVector);

            return converged;
        }

        /// <summary>
        /// Each pass normalizes y into v, applies the operator to get y = A v, and takes theta =
        /// v·y, which is the Rayleigh quotient because v has unit length. The residual y − theta·v
        /// measures how far v is from an eigenvector. For example, if v is an eigenvector with
        /// eigenvalue 3, then y = 3v, theta = 3 and the residual is 0, so the loop stops. On exit,
        /// y holds the last unnormalized product.
        /// </summary>
        private bool DoPowerMethod(int n, ARMatrixOP opa, double[] y, double[] v, double[] delta, int maxIterations, double epsilon, out double theta, out int iterationCount) {
            theta = 0;
            iterationCount = 0;

            bool converged = false;
            for (int i = 1; i <= maxIterations; i++) {
                iterationCount = i;
                // An all-zero y gives ynorm 0, so v fills with NaN.
                double ynorm = VecNormL2(n, y);
                for (int j = 0; j < n; j++) {
                    v[j] = y[j]/ynorm;
                }
                opa.Invoke(n, v, y);
                theta = VecDot(n, v, y);
                for (int j = 0; j < n; j++) {
                    delta[j] = y[j] - theta*v[j];
                }
                double dnorm = VecNormL2(n, delta);
                // The test is relative to |theta|, so a theta of exactly 0 never converges and the
                // loop runs to maxIterations.
                if (dnorm < epsilon*Math.Abs(theta)) {
                    converged = true;
                    break;
                }
            }

            return converged;
        }

        private void VecRandom(int n, double[] y, Random rnd) {
            for (int i = 0; i < n; ++i) {
                y[i] = 2.0*rnd.NextDouble() - 1.0;
            }
        }

        private double VecDot(int n, double[] x, double[] y) {
            double ycx = 0;
            for (int i = 0; i < n; ++i) {
                ycx += x[i]*y[i];
            }
            return ycx;
        }

        private double VecNormL2(int n, double[] a) {
            double anrml2 = 0;
            for (int i = 0; i < n; i++) {
                anrml2 += a[i]*a[i];
            }
            anrml2 = Math.Sqrt(anrml2);
            return anrml2;
        }

        /// <summary>
        /// Finds the first entry of largest magnitude and negates the whole vector if that entry is
        /// negative. For example, [0.2, −0.9, 0.5] becomes [−0.2, 0.9, −0.5].
        /// </summary>
        private void VecStandardize(int n, double[] y) {
            int pvt = 0;
            double ymax = 0;
            for (int i = 0; i < n; i++) {
                double abs_yi = Math.Abs(y[i]);
                if (abs_yi > ymax) {
                    pvt = i;
                    ymax = abs_yi;
                }
            }
            if (y[pvt] < 0.0) {
                for (int j = 0; j < n; j++) {
                    y[j] = -y[j];
                }
            }
        }
    }
}
