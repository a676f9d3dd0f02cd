using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Numerics.Netlib.Arpack;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Ordering
{
    /// <summary>
    /// Decomposes the Laplacian matrix of a given graph such that its eigenvalues 
    /// and eigenvectors may be determined on demand. The Laplacian matrix may be 
    /// the standard combinatorial Laplacian, L = D - W, or its normalised version 
    /// L-hat = D^(-1/2) L D^(-1/2).
    /// 
    /// NOTE: The following constraints are generally expected when using 
    /// the wrapped ARPACK library:
    ///   - the size of the problem, n, should be such that 1 &lt;= nev + 1 &lt; ncv &lt;= n;
    ///     the latter two are currently computed internally, so you must supply some 
    ///     valid n and nev;
    ///   - the shiftValue parameter should be such that shiftValue &gt; lambda(n-1),
    ///     where lambda(n-1) is the largest eigenvalue;
    ///   - the eigenvectors supplied for the left-hand side, x, in the matrix operator 
    ///     callback must be orthogonal to v_(n-1), the eigenvector corresponding to 
    ///     the largest eigenvalue, lambda(n-1).
    /// </summary>
    public sealed class LaplacianEigenvectorAlgorithm<TGraph, TVertex, TEdge> : GraphAlgorithmBase<TGraph,TVertex,TEdge> where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge> where TEdge : IEdge<TVertex>
    {
        private readonly Func<TEdge, double> mEdgeWeight;
        private readonly Func<TVertex, int> mVertexIndex;
        private readonly bool mNormalisedLaplacian;

        private int mEigenValueCount;
        private readonly List<double> mEigenValues;
        private readonly List<double[]> mEigenVectors;
        private int mMaximumIterations;
        private double mConvergenceTolerance;
        private int mNUMOP;
        private bool mCompletedSuccessfully;

        public Func<TEdge, double> EdgeWeight
        {
            get { return mEdgeWeight; }
        }

        /// <summary>
        /// Note that this algorithm needs to map vertices to eigenvector indices, 
        /// i.e. its decomposition order.  We don't want to constrain what kind of 
        /// graph is required other than having them be vertices of a vertex list 
        /// graph, so we need at some point to be given (or to deduce) a mechanism 
        /// for converting vertex to an int index.
        /// </summary>
        public Func<TVertex, int> VertexIndex
        {
            get { return mVertexIndex; }
        }

        public bool NormalisedLaplacian
        {
            get { return mNormalisedLaplacian; }
        }

        public int EigenValueCount
        {
            get { return mEigenValueCount; }
        }

        public double GetEigenValue(int k)
        {
            return mEigenValues[k];
        }

        public void GetEigenVector(int k, IDictionary<TVertex, double> eigenVector)
        {
            double[] ev = mEigenVectors[k];
            foreach (TVertex v in VisitedGraph.Vertices)
                eigenVector[v] = ev[mVertexIndex(v)];
        }

        public double[] GetEigenVector(int k)
        {
            return mEigenVectors[k];
        }

        public List<double> GetEigenVectorComponents(TVertex v)
        {
            return GetEigenVectorComponents(mVertexIndex(v));
        }

        public List<double> GetEigenVectorComponents(int i)
        {
            var c = new List<double>(mEigenValueCount);
            for (int k = 0; k < mEigenValueCount; k++)
                c.Add(mEigenVectors[k][i]);
            return c;
        }

        public int MaximumIterations
        {
            get { return mMaximumIterations; }
            set { mMaximumIterations = value; }
        }

        public double ConvergenceTolerance
        {
            get { return mConvergenceTolerance; }
            set { mConvergenceTolerance = value; }
        }

        /// <summary>
        /// NUMOP - The accumulated number of calls to the matrix operator callback.  
        /// Useful for monitoring convergence.
        /// </summary>
        public int NUMOP
        {
            get { return mNUMOP; }
        }

        /// <summary>
        /// True until a decomposition has run; after that, true only if ARPACK 
        /// claims success, i.e. both Info_Dsaupd and Info_Dseupd are zero.
        /// </summary>
        public bool CompletedSuccessfully
        {
            get { return mCompletedSuccessfully; }
        }

        public LaplacianEigenvectorAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight,
            Func<TVertex, int> vertexIndex, bool normalisedLaplacian, int eigenValueCount)
            : this(visitedGraph, edgeWeight, vertexIndex, normalisedLaplacian, eigenValueCount, 
            NgCancellationToken.None)
        {
        }

        public LaplacianEigenvectorAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeight,
            Func<TVertex, int> vertexIndex, bool normalisedLaplacian, int eigenValueCount, 
            NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mEdgeWeight = edgeWeight;
            // Eigenvector arrays are indexed by this mapping, so it must send the n vertices onto
            // 0..n-1 without clashes.
            mVertexIndex = (vertexIndex == null) ?
                AlgorithmUtilities.CreateVertexIndexer<TGraph, TVertex, TEdge>(visitedGraph) :
                vertexIndex;
            mNormalisedLaplacian = normalisedLaplacian;
            // Clamped to the range 0 to n-1; e.g. a request for 6 on a 4-vertex graph gives 3, and
            // an empty graph gives 0.
            mEigenValueCount = Math.Max(
                Math.Min(eigenValueCount, visitedGraph.VertexCount - 1),
                0);
            mEigenValues = new List<double>(mEigenValueCount);
            mEigenVectors = new List<double[]>(mEigenValueCount);
            for (int k = 0; k < mEigenValueCount; k++)
            {
                mEigenValues.Add(0.0);
                var ev = new double[VisitedGraph.VertexCount];
                foreach (TVertex v in VisitedGraph.Vertices)
                    ev[mVertexIndex(v)] = 0.0;
                mEigenVectors.Add(ev);
            }
            mMaximumIterations = 100000;
            mConvergenceTolerance = 1e-5;
            mNUMOP = 0;
            // Starts true so that a skipped computation on an empty graph, or with nothing
            // requested, still reports success with all-zero vectors.
            mCompletedSuccessfully = true;
        }

        protected override void InternalCompute()
        {
            if (VisitedGraph.VertexCount == 0 || mEigenValueCount == 0)
                return;
            DoComputeEigenDecomposition();
        }

        private void DoComputeEigenDecomposition()
        {
            var helper = new LaplacianHelper(VisitedGraph, mEdgeWeight, mVertexIndex, 
                mNormalisedLaplacian);
            int n = VisitedGraph.VertexCount;
            int nev = mEigenValueCount;
            // ncv of 2*nev+1, capped at n; e.g. nev 3 on 100 vertices gives 7 Lanczos vectors.
            int ncv = Math.Min(2 * nev + 1, n);
            /* Calling the ARPACK back-end: */
            var eigen = new ARSymStdSolver(n, nev, ncv, 
                new ARMatrixOP(helper.OpAdjustedLaplacian));
            // Largest magnitude is correct only while the shift is at least the largest Laplacian
            // eigenvalue, which keeps every eigenvalue of the shifted operator non-negative.
            eigen.Which = "LM";
            eigen.Tol = mConvergenceTolerance;
            eigen.Mxiter = mMaximumIterations;
            var resid = new double[n];
            // The starting vector is the normalised all-ones vector, so results are repeatable.
            GenerateResidual(n, resid);
            eigen.SetResid(resid);
            eigen.Compute();
            /* Extract values and vectors from the ARPACK decomposition.  Note that ARPACK 
               will return its eigenvalues in order of decreasing magnitude, but the first 
               entries in the Arpack Z matrix and the output residual vector are the 
               eigenvector for lampda(n-1), the largest eigenvalue, so the ordering is 
               reversed. */
            mNUMOP = eigen.Numop;
            int info_Dsaupd = eigen.Info_Dsaupd;
            int info_Dseupd = eigen.Info_Dseupd;
            // Both the iteration and the eigenvector extraction must return zero; otherwise the
            // stored values stay as they were.
            mCompletedSuccessfully = ((info_Dsaupd == 0) && (info_Dseupd == 0));
            if (mCompletedSuccessfully == true)
            {
                for (int i = 0; i < nev; i++)
                {
                    // The shift is undone and the index reversed, so entry 0 holds the smallest
                    // Laplacian eigenvalue; e.g. with shift 4 and a shifted value of 4 the stored
                    // value is 0.
                    mEigenValues[i] = helper.ShiftValue - eigen.GetD(nev - i - 1);
                    foreach (TVertex v in VisitedGraph.Vertices)
                    {
                        int k = mVertexIndex(v);
                        // Z is read in the same reversed order as D, so each vector stays paired
                        // with its eigenvalue.
                        mEigenVectors[i][k] = eigen.GetZ(nev - i - 1, k);
                    }
                }
            }
        }

        /// <summary>
        /// Form the initial starting vector of all ones.
        /// </summary>
        private void GenerateResidual(int n, double[] v)
        {
            for (int i = 0; i < n; i++)
                v[i] = 1.0;
            NormalizeScores(n, v);
        }

        /// <summary>
        /// Form the initial starting vector using random numbers.
        /// </summary>
        private void GenerateResidual(int n, double[] v, Random rnd)
        {
            for (int i = 0; i < n; i++)
            {
                // rands 1.0 to -1.0
                double val = (((double)2.0) * rnd.NextDouble()) - 1.0;
                v[i] = val;
            }
            NormalizeScores(n, v);
        }

        private void NormalizeScores(int n, double[] scores)
        {
            double mag = 0.0;
            for (int i = 0; i < n; i++)
            {
                double r = scores[i];
                mag += r * r;
            }
            // An all-zero vector gives mag 0, which yields an infinite coefficient and NaN
            // entries.
            double coef = 1.0 / Math.Sqrt(mag);
            for (int i = 0; i < n; i++)
                scores[i] *= coef;
        }

        // helper class
        public class LaplacianHelper
        {
            private readonly TGraph mVisitedGraph;
            private readonly Func<TEdge, double> mEdgeWeights;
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
                get { return mVisitedGraph; }
            }

            public bool NormalisedLaplacian
            {
                get { return mNormalisedLaplacian; }
            }

            public Func<TVertex, int> VertexIndex
            {
                get { return mVertexIndex; }
            }

            public double ShiftValue
            {
                get { return mShiftValue; }
            }

            public LaplacianHelper(TGraph visitedGraph, Func<TEdge, double> edgeWeights,
                Func<TVertex, int> vertexIndex, bool normalisedLaplacian)
            {
                mVisitedGraph = visitedGraph;
                mEdgeWeights = edgeWeights;
                mVertexIndex = vertexIndex;
                mNormalisedLaplacian = normalisedLaplacian;
                CalculateWeightedDegrees(out mMaximumWeightedDegree, out mWeightedDegrees, out mRowColScalings);
                CalculateGershgorinBounds(out mGershgorinLower, out mGershgorinUpper);
                mShiftValue = mGershgorinUpper;
            }

            /// <summary>
            /// y = (D - W) x. Each undirected edge is met from both ends; only the visit where u is
            /// not Vertex1 is used, and it adds both symmetric terms, so each edge counts once.
            /// </summary>
            public void OpCombinatorialLaplacian(int n, double[] x, double[] y)
            {
                for (int i = 0; i < n; i++)
                    y[i] = mWeightedDegrees[i] * x[i];
                foreach (TVertex u in mVisitedGraph.Vertices)
                {
                    int uid = mVertexIndex(u);
                    foreach (TEdge e in mVisitedGraph.UEdges(u))
                    {
                        if (e.Vertex1.Equals(u))
                            continue;
                        TVertex v = mVisitedGraph.Opposite(e, u);
                        int vid = mVertexIndex(v);
                        // Self-loops add no off-diagonal term, which matches the degrees, where
                        // they are left out too.
                        if (uid != vid)
                        {
                            double ew = GetEdgeWeight(e);
                            y[uid] -= ew * x[vid];
                            y[vid] -= ew * x[uid];
                        }
                    }
                }
            }

            /// <summary>
            /// y = x - D^(-1/2) W D^(-1/2) x; the diagonal of the normalised Laplacian is 1 for
            /// every vertex with non-zero degree.
            /// </summary>
            public void OpNormalisedLaplacian(int n, double[] x, double[] y)
            {
                for (int i = 0; i < n; i++)
                    y[i] = x[i];
                foreach (TVertex u in mVisitedGraph.Vertices)
                {
                    int uid = mVertexIndex(u);
                    double rs = mRowColScalings[uid];
                    foreach (TEdge e in mVisitedGraph.UEdges(u))
                    {
                        if (e.Vertex1.Equals(u))
                            continue;
                        TVertex v = mVisitedGraph.Opposite(e, u);
                        int vid = mVertexIndex(v);
                        if (uid != vid)
                        {
                            double ew = GetEdgeWeight(e);
                            double rs2 = mRowColScalings[vid];
                            // Edge weight scaled by 1/sqrt(d_u * d_v); e.g. weight 2 between
                            // degrees 4 and 1 gives 1.
                            double ewT = rs * ew * rs2;
                            y[uid] -= ewT * x[vid];
                            y[vid] -= ewT * x[uid];
                        }
                    }
                }
            }

            /// <summary>
            /// Applies shift*I - L, the operator ARPACK is given; y is overwritten and x is only
            /// read.
            /// </summary>
            public void OpAdjustedLaplacian(int n, double[] x, double[] y)
            {
                if (mNormalisedLaplacian == true)
                    OpNormalisedLaplacian(n, x, y);
                else
                    OpCombinatorialLaplacian(n, x, y);
                for (int i = 0; i < n; i++)
                    y[i] = (mShiftValue * x[i]) - y[i];
            }

            private void CalculateWeightedDegrees(out double maximumWeightedDegree, out double[] weightedDegrees, out double[] rowColScalings)
            {
                int n = mVisitedGraph.VertexCount;
                weightedDegrees = new double[n];
                rowColScalings = new double[n];
                maximumWeightedDegree = 0.0;
                foreach (TVertex u in mVisitedGraph.Vertices)
                {
                    int uid = mVertexIndex(u);
                    double wtdg = 0.0;
                    // Every incident edge is visited here, unlike in the operators, because the
                    // degree of u needs all of its edges.
                    foreach (TEdge e in mVisitedGraph.UEdges(u))
                    {
                        TVertex v = mVisitedGraph.Opposite(e, u);
                        int vid = mVertexIndex(v);
                        double ew = GetEdgeWeight(e);
                        if (uid != vid)
                            wtdg += ew;
                    }
                    // An isolated vertex has degree 0 and gets an infinite scaling, which the
                    // normalised operator never uses because such a vertex has no edges.
                    double coef = 1.0 / Math.Sqrt(wtdg);
                    rowColScalings[uid] = coef;
                    weightedDegrees[uid] = wtdg;
                    maximumWeightedDegree = Math.Max(maximumWeightedDegree, wtdg);
                }
            }

            /// <summary>
            /// Gershgorin's theorem is a somewhat loose bound for the spectrum of the 
            /// Laplacian, but it's quick to calculate.  The spectrum of the Laplacian 
            /// itself is {0.0, ..., 2|V|}, so the spectrum of its adjustment (so that 
            /// ARPACK may find the LARGEST exhaust of the Fiedler vector) is 
            /// {lamba - shift}, i.e. the Gershgorin lower bound is {-shift}, where 
            /// {shift = 2 * max degree}.
            /// </summary>
            private void CalculateGershgorinBounds(out double lowerBound, out double upperBound)
            {
                /* Remember that the spectrum of the Laplacian is non-negative. */
                lowerBound = 0.0;
                // The largest eigenvalue of the normalised Laplacian is at most 2, and the
                // combinatorial one is at most twice the largest weighted degree; e.g. a largest
                // degree of 3.5 gives a shift of 7.
                upperBound = mNormalisedLaplacian ? 2.0 : 2.0 * mMaximumWeightedDegree;
            }

            private double GetEdgeWeight(TEdge e)
            {
                if (mEdgeWeights != null)
                    return mEdgeWeights(e);
                else
                    return 1.0;
            }
        }
    }
}
