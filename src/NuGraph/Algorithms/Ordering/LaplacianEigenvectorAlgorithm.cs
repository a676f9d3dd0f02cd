/*
 * Computes eigenpairs for the smallest eigenvalues of a weighted undirected graph's Laplacian,
 * either combinatorial D - W or normalised I - D^-1/2 W D^-1/2, with the ARPACK symmetric solver
 * Dsaupd. The matrix is never built: LaplacianHelper supplies the matrix-vector product the solver
 * calls repeatedly. The solver seeks largest-magnitude eigenvalues, so the product is taken with
 * sigma I - L, where sigma bounds L's spectrum, turning L's smallest eigenvalues into the largest.
 * Results are stored reversed so that index 0 holds the smallest eigenvalue.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Algorithms.Utilities.Arpack;

namespace i2.Notebook.NuGraph.Algorithms.Ordering
{
	public sealed class LaplacianEigenvectorAlgorithm<TGraph, TVertex, TEdge>
		: AlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		/// <summary>
		/// Computes weighted degrees, per-vertex scalings and the shift once, then answers y =
		/// op(x) for vectors indexed by the vertex indexer. The graph therefore has to stay
		/// unchanged while products are taken.
		/// </summary>
		public class LaplacianHelper
		{
			private readonly TGraph mVisitedGraph;
			private readonly Func<TEdge, Double> mEdgeWeights;
			private readonly Func<TVertex, int> mVertexIndex;
			private readonly bool mNormalisedLaplacian;

			private readonly double mMaximumWeightedDegree;
			private readonly double[] mWeightedDegrees;
			private readonly double[] mRowColScalings;

			private readonly double mGershgorinLower;
			private readonly double mGershgorinUpper;
			private double mShiftValue;

			public TGraph VisitedGraph
			{
				get { return this.mVisitedGraph; }
			}

			public bool NormalisedLaplacian
			{
				get { return this.mNormalisedLaplacian; }
			}

			public Func<TVertex, int> VertexIndex
			{
				get { return this.mVertexIndex; }
			}

			public double ShiftValue
			{
				get { return this.mShiftValue; }
			}

			public LaplacianHelper(TGraph visitedGraph, Func<TEdge, Double> edgeWeights, Func<TVertex, int> vertexIndex, bool normalisedLaplacian)
			{
				this.mVisitedGraph = visitedGraph;

				this.mEdgeWeights = edgeWeights;
				this.mVertexIndex = vertexIndex;
				this.mNormalisedLaplacian = normalisedLaplacian;

				this.CalculateWeightedDegrees(out this.mMaximumWeightedDegree, out this.mWeightedDegrees, out this.mRowColScalings);
				this.CalculateGershgorinBounds(out this.mGershgorinLower, out this.mGershgorinUpper);

				// The shift is the Gershgorin upper bound, so every eigenvalue of sigma I - L lies
				// in [0, sigma]. The largest-magnitude ones are then exactly those for L's
				// smallest eigenvalues.
				this.mShiftValue = this.mGershgorinUpper;
			}

			public void OpCombinatorialLaplacian(int n, double[] x, double[] y)
			{
				for (int i = 0; i < n; i++)
					y[i] = this.mWeightedDegrees[i] * x[i];

				foreach (TVertex v1 in this.mVisitedGraph.Vertices)
				{
					int v1index = this.mVertexIndex(v1);
					foreach (TEdge e in this.mVisitedGraph.UEdges(v1))
					{
						// An edge is processed only from its end other than Vertex1, so an edge
						// listed under both endpoints counts once and both symmetric entries are
						// applied together. Self-loops fail the index check, matching their
						// exclusion from degrees. Example: edge A-B of weight 2, x=(1,3), degrees
						// 2 and 2 give y=(2-6, 6-2)=(-4,4).
						if (!e.Vertex1.Equals(v1))
						{
							TVertex v2 = this.mVisitedGraph.Opposite(e, v1);
							int v2index = mVertexIndex(v2);
							if (v1index != v2index)
							{
								double w = this.GetEdgeWeight(e);

								y[v1index] -= w * x[v2index];
								y[v2index] -= w * x[v1index];
							}
						}
					}
				}
			}

			public void OpNormalisedLaplacian(int n, double[] x, double[] y)
			{
				// Starts from the identity term. Each off-diagonal entry is w scaled by 1/sqrt of
				// both endpoint degrees, so degrees 4 and 1 with w=1 give 0.5.
				for (int i = 0; i < n; i++)
					y[i] = x[i];

				foreach (TVertex v1 in this.mVisitedGraph.Vertices)
				{
					int v1index = this.mVertexIndex(v1);
					double row1scaling = this.mRowColScalings[v1index];
					foreach (TEdge e in this.mVisitedGraph.UEdges(v1))
					{
						if (!e.Vertex1.Equals(v1))
						{
							TVertex v2 = this.mVisitedGraph.Opposite(e, v1);
							int v2index = this.mVertexIndex(v2);
							if (v1index != v2index)
							{
								double w = this.GetEdgeWeight(e);
								double row2scaling = this.mRowColScalings[v2index];
								double combScaling = row1scaling * w * row2scaling;

								y[v1index] -= combScaling * x[v2index];
								y[v2index] -= combScaling * x[v1index];
							}
						}
					}
				}
			}

			public void OpAdjustedLaplacian(int n, double[] x, double[] y)
			{
				// Takes L x first, then overwrites it with sigma x - L x. Every entry of y is
				// assigned, so its earlier contents do not matter.
				if (this.mNormalisedLaplacian)
					this.OpNormalisedLaplacian(n, x, y);
				else
					this.OpCombinatorialLaplacian(n, x, y);

				for (int i = 0; i < n; i++)
					y[i] = this.mShiftValue * x[i] - y[i];
			}

			/// <summary>
			/// A vertex's degree sums the weights of its non-loop edges, and its scaling is
			/// 1/sqrt(degree). Edges of weight 1 and 3 give degree 4 and scaling 0.5. The maximum
			/// degree feeds the combinatorial shift.
			/// </summary>
			private void CalculateWeightedDegrees(out Double maximumWeightedDegree, out double[] weightedDegrees, out double[] rowColScalings)
			{
				int vertexCount = this.mVisitedGraph.VertexCount;

				weightedDegrees = new double[vertexCount];
				rowColScalings = new double[vertexCount];

				maximumWeightedDegree = 0.0;

				foreach (TVertex v in this.mVisitedGraph.Vertices)
				{
					int vIndex = this.mVertexIndex(v);
					double totalWeight = 0.0;
					foreach (TEdge e in this.mVisitedGraph.UEdges(v))
					{
						TVertex u = this.mVisitedGraph.Opposite(e, v);
						int uIndex = this.mVertexIndex(u);
						double w = this.GetEdgeWeight(e);

						if (uIndex != vIndex)
							totalWeight += w;
					}

					double rowColScaling = 1.0 / Math.Sqrt(totalWeight);
					rowColScalings[vIndex] = rowColScaling;
					weightedDegrees[vIndex] = totalWeight;

					maximumWeightedDegree = Math.Max(maximumWeightedDegree, totalWeight);
				}
			}

			private void CalculateGershgorinBounds(out double lowerBound, out double upperBound)
			{
				lowerBound = 0.0;
				// Normalised eigenvalues lie in [0, 2] and combinatorial ones in [0, 2 * maximum
				// degree], so a maximum degree of 4 gives a shift of 8.
				upperBound = this.mNormalisedLaplacian ? 2.0 : (2.0 * this.mMaximumWeightedDegree);
			}

			private Double GetEdgeWeight(TEdge e)
			{
				if (this.mEdgeWeights != null)
					return this.mEdgeWeights(e);
				return 1.0;
			}
		}

		private readonly Func<TEdge, Double> mEdgeWeight;
		private readonly Func<TVertex, int> mVertexIndex;
		private readonly bool mNormalisedLaplacian;

		private int mEigenValueCount;
		private readonly List<Double> mEigenValues;
		private readonly List<double[]> mEigenVectors;

		/// <summary>
		/// Passed to the solver as Mxiter and Tol, so these must be set before Compute.
		/// </summary>
		private Int32 mMaximumIterations;
		private Double mConvergenceTolerance;

		private Int32 mNUMOP;
		/// <summary>
		/// Starts true and stays true when Compute returns early, so true together with
		/// EigenValueCount 0 means nothing was solved.
		/// </summary>
		private Boolean mCompletedSuccessfully;

		public Func<TEdge, Double> EdgeWeight { get { return this.mEdgeWeight; } }
		public Func<TVertex, int> VertexIndex { get { return this.mVertexIndex; } }
		public bool NormalisedLaplacian { get { return this.mNormalisedLaplacian; } }

		public int EigenValueCount
		{
			get { return this.mEigenValueCount; }
		}

		public double GetEigenValue(int k)
		{
			return this.mEigenValues[k];
		}

		public void GetEigenVector(int k, IPropertyMap<TVertex, double> eigenVector)
		{
			double[] eigenVec = this.mEigenVectors[k];
			foreach (TVertex v in this.VisitedGraph.Vertices)
				eigenVector[v] = eigenVec[this.mVertexIndex(v)];
		}

		/// <summary>
		/// Returns the stored array itself, indexed by the vertex indexer, so writing to it changes
		/// later results.
		/// </summary>
		public double[] GetEigenVector(int k)
		{
			return this.mEigenVectors[k];
		}

		public List<double> GetEigenVectorComponents(TVertex v)
		{
			return this.GetEigenVectorComponents(this.mVertexIndex(v));
		}

		/// <summary>
		/// Gathers entry i of each eigenvector, giving the vertex's coordinates from the smallest
		/// eigenvalue upwards; the Fiedler ordering compares these lists.
		/// </summary>
		public List<double> GetEigenVectorComponents(int i)
		{
			List<double> components = new List<double>(this.mEigenValueCount);
			for (int k = 0; k < this.mEigenValueCount; k++)
				components.Add(this.mEigenVectors[k][i]);
			return components;
		}

		public Int32 MaximumIterations
		{
			get { return this.mMaximumIterations; }
			set { this.mMaximumIterations = value; }
		}

		public Double ConvergenceTolerance
		{
			get { return this.mConvergenceTolerance; }
			set { this.mConvergenceTolerance = value; }
		}

		public Int32 NUMOP
		{
			get { return this.mNUMOP; }
		}

		public Boolean CompletedSuccessfully
		{
			get { return this.mCompletedSuccessfully; }
		}

		public LaplacianEigenvectorAlgorithm(
			TGraph visitedGraph,
			Func<TEdge, Double> edgeWeight, Func<TVertex, int> vertexIndex, bool normalisedLaplacian, int eigenValueCount)
			: this(null, visitedGraph, edgeWeight, vertexIndex, normalisedLaplacian, eigenValueCount) { }

		public LaplacianEigenvectorAlgorithm(
			IComputationComponent host, TGraph visitedGraph,
			Func<TEdge, Double> edgeWeight, Func<TVertex, int> vertexIndex, bool normalisedLaplacian, int eigenValueCount)
			: base(host, visitedGraph)
		{
			this.mEdgeWeight = edgeWeight;
			// A missing indexer is created from the graph. Any indexer must map vertices onto
			// 0..VertexCount-1, because arrays of that length are indexed by it.
			this.mVertexIndex = (vertexIndex == null) ? AlgorithmUtilities.CreateVertexIndexer<TGraph, TVertex, TEdge>(visitedGraph) : vertexIndex;
			this.mNormalisedLaplacian = normalisedLaplacian;

			// Clamped to 0..VertexCount-1: requesting 10 on a 4-vertex graph keeps 3, and an empty
			// graph gives min(10,-1) then 0.
			this.mEigenValueCount = Math.Max(Math.Min(eigenValueCount, visitedGraph.VertexCount - 1), 0);
			this.mEigenValues = new List<double>(this.mEigenValueCount);
			this.mEigenVectors = new List<double[]>(this.mEigenValueCount);

			// Eigenvalues and eigenvectors are preallocated as zeros, so the getters work even
			// without a successful Compute.
			for (int i = 0; i < this.mEigenValueCount; i++)
			{
				this.mEigenValues.Add(0);

				double[] ev = new double[this.VisitedGraph.VertexCount];
				foreach (TVertex v in this.VisitedGraph.Vertices)
					ev[this.mVertexIndex(v)] = 0.0;
				this.mEigenVectors.Add(ev);
			}

			this.mMaximumIterations = 100000;
			this.mConvergenceTolerance = 1e-5;

			this.mNUMOP = 0;
			this.mCompletedSuccessfully = true;
		}

		protected override void InternalCompute()
		{
			if ((this.VisitedGraph.VertexCount == 0) || (this.mEigenValueCount == 0))
				return;

			this.DoComputeEigenDecomposition();
		}

		private void DoComputeEigenDecomposition()
		{
			LaplacianHelper lhelper = new LaplacianHelper(this.VisitedGraph, this.mEdgeWeight, this.mVertexIndex, this.mNormalisedLaplacian);

			int n = this.VisitedGraph.VertexCount;
			int neigs = this.mEigenValueCount;
			// Lanczos basis size is twice the requested count, capped at n: 3 eigenpairs on 100
			// vertices give 6.
			int ncv = System.Math.Min(2 * neigs, n);

			Dsaupd da = new Dsaupd(n, neigs, ncv, lhelper.OpAdjustedLaplacian);
			// LM selects the largest-magnitude eigenvalues of the shifted operator, which are L's
			// smallest.
			da.Which = "LM";
			da.Tol = this.mConvergenceTolerance;

			da.Mxiter = this.mMaximumIterations;

			double[] v = new double[n];
			// The start vector is all ones scaled to unit length, so 4 vertices give 0.5 per
			// entry.
			GenerateResidual(n, v);
			da.SetResidVector(v);

			da.Compute();

			this.mNUMOP = da.Numop;

			int ierr_Dsaupd = da.Info_Dsaupd;
			int ierr_Dseupd = da.Info_Dseupd;

			// Both the iteration step and the extraction step must report 0; otherwise the
			// preallocated zeros are kept.
			this.mCompletedSuccessfully = (ierr_Dsaupd == 0) && (ierr_Dseupd == 0);

			if (this.mCompletedSuccessfully)
			{
				for (int i = 0; i < neigs; i++)
				{
					// Reading results in reverse, given the solver's ascending order, puts L's
					// smallest eigenvalue at index 0. The shift is undone as sigma - d, so with
					// the normalised shift 2, d=2 gives eigenvalue 0.
					this.mEigenValues[i] = (lhelper.ShiftValue - da.D(neigs - 1 - i));

					foreach (TVertex vertex in this.VisitedGraph.Vertices)
					{
						int j = this.mVertexIndex(vertex);
						this.mEigenVectors[i][j] = da.Z(neigs - 1 - i, j);
					}
				}
			}
		}

		private void GenerateResidual(int n, double[] v)
		{
			for (int i = 0; i < n; i++)
				v[i] = 1.0;
			NormalizeScores(n, v);
		}

		private void GenerateResidual(int n, double[] v, Random rnd)
		{
			for (int i = 0; i < n; i++)
			{
				double r = 2.0 * rnd.NextDouble() - 1.0;
				v[i] = r;
			}
			NormalizeScores(n, v);
		}

		/// <summary>
		/// Scales to unit Euclidean length, so (3,4) becomes (0.6,0.8).
		/// </summary>
		private void NormalizeScores(int n, double[] scores)
		{
			double sum = 0.0;
			for (int i = 0; i < n; i++)
			{
				double v = scores[i];
				sum += v * v;
			}

			double len = 1.0 / Math.Sqrt(sum);
			for (int i = 0; i < n; i++)
				scores[i] *= len;
		}
	}
}
