using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Numerics.Netlib.Arpack;
using i2.Notebook.NuGraphJ.Computations;

namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
    /// <summary>
    /// Algorithm which computes vertex centralities of a vertex-list graph.
    /// This algorithm uses ARPACK to solve eigenvectors of a graph adjacency matrix.
    /// </summary>
    /// <typeparam name="TGraph">
    /// Type of the vertex-list graph.
    /// </typeparam>
    /// <typeparam name="TVertex">
    /// Type of the vertices.
    /// </typeparam>
    /// <typeparam name="TEdge">
    /// Type of the edges.
    /// </typeparam>
    public class EigenvectorCentralityAlgorithm<TGraph, TVertex, TEdge>
        : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Private Members

        private Func<TEdge, double> mEdgeWeights;

        private IDictionary<TVertex, double> mCentrality;

        private double mLambda;

        private bool mUniqueSolution;

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the function that maps edge to its weight.
        /// </summary>
        public Func<TEdge, double> EdgeWeights
        {
            get { return mEdgeWeights; }
        }

        /// <summary>
        /// Returns the dictionary which stores vertex centralities.
        /// </summary>
        public IDictionary<TVertex, double> VertexCentralities
        {
            get { return mCentrality; }
        }

        /// <summary>
        /// Returns the computed leading eigenvalue.
        /// </summary>
        public double Lambda
        {
            get { return mLambda; }
        }

        /// <summary>
        /// Returns whether the result is guaranteed to be unique or not.
        /// </summary>
        public bool UniqueSolution
        {
            get { return mUniqueSolution; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an eigenvector centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        public EigenvectorCentralityAlgorithm(TGraph visitedGraph, IDictionary<TVertex, double> centrality)
            : this(visitedGraph, centrality, (Func<TEdge, double>)null, NgCancellationToken.None)
        {
        }

        /// <summary>
        /// Constructs an eigenvector centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        /// <param name="edgeWeight">
        /// Function which maps an edge to its weight.
        /// </param>
        public EigenvectorCentralityAlgorithm(TGraph visitedGraph, IDictionary<TVertex, double> centrality, Func<TEdge, double> edgeWeight)
            : this(visitedGraph, centrality, edgeWeight, NgCancellationToken.None)
        {
        }

        /// <summary>
        /// Constructs an eigenvector centrality algorithm.
        /// </summary>
        /// <param name="visitedGraph">
        /// The vertex-list graph to be visited by the algorithm.
        /// </param>
        /// <param name="centrality">
        /// The dictionary which stores vertex centralities.
        /// </param>
        /// <param name="edgeWeight">
        /// Function which maps an edge to its weight.
        /// </param>
        /// <param name="cancelToken">
        /// The cancellation token.
        /// </param>
        public EigenvectorCentralityAlgorithm(TGraph visitedGraph, IDictionary<TVertex, double> centrality, Func<TEdge, double> edgeWeight, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mEdgeWeights = edgeWeight;
            mCentrality = centrality;
            mLambda = 0.0;
            mUniqueSolution = true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Does the actual job.
        /// </summary>
        protected override void InternalCompute()
        {
            // A graph with no edges has an all-zero adjacency matrix, so ARPACK would have nothing
            // to converge on. Every vertex keeps the score 0 and Lambda keeps its value.
            if (CheckNoEdgesCase())
                return;

            ThrowIfCancellationRequested();
            var helper = new EigenvectorCentralityHelper<TGraph, TVertex, TEdge>(this.VisitedGraph, this.EdgeWeights);
            int n = helper.VertexCount;
            double lambda = 0;
            double[] scores = new double[n];
            var arpackOpShiftA = new ARMatrixOP(helper.OpShiftA);
            // The operator used is the shifted matrix, so ShiftA is taken off lambda when it is saved.
            bool isUnique = SolveArpack(n, arpackOpShiftA, scores, out lambda);
            ThrowIfCancellationRequested();
            if (!isUnique)
            {
                mUniqueSolution = false;
                // When ARPACK cannot confirm a single dominant eigenvector, the power method
                // result is used instead and UniqueSolution is reported as false.
                SolvePowerMethod(n, out lambda, scores, arpackOpShiftA);
                ThrowIfCancellationRequested();
            }
            NormalizeAndSave(n, lambda - helper.ShiftA, scores, helper);
        }

        private bool CheckNoEdgesCase()
        {
            // Every vertex is given the score 0 here, so vertices end with an entry even when the
            // method returns early.
            bool result = true;
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                if (this.VisitedGraph.UDegree(v) != 0)
                    result = false;
                mCentrality[v] = 0.0;
            }
            return result;
        }

        private bool SolveArpack(int n, ARMatrixOP opa, double[] scores, out double lambda)
        {
            bool result = true;

            var arpackSymStdSolver = CreateDsaupd(n, opa);

            // dsaupd requires an initial redisdual/random vector
            // that vector will be overwritten by the final iteration
            GenerateResidual(n, scores);

            bool isConvergenceGood = SolveDsaupd(arpackSymStdSolver, scores, out lambda);
            ThrowIfCancellationRequested();

            const bool HASH_REWORK = true;
            // Because HASH_REWORK is constant true, rework always runs. Convergence only changes
            // how many random restarts are made: 2 when good, 1 otherwise.
            bool needRework = isConvergenceGood ? true : HASH_REWORK;
            int reworkCount = isConvergenceGood ? 2 : 1;
            if (needRework)
            {
                // A fixed seed makes the random restarts, and so the uniqueness check,
                // reproducible from run to run.
                Random rnd = new Random(42);
                double[] rndScores = new double[n];
                for (int i = 0; i < reworkCount; ++i)
                {
                    double lambda2 = 0.0;
                    GenerateResidual(n, rndScores, rnd);
                    SolveDsaupd(arpackSymStdSolver, rndScores, out lambda2);
                    ThrowIfCancellationRequested();
                    // If a random start converges to a different vector, the leading eigenvector
                    // is taken to be not unique.
                    bool isSimilar = CompareScores(n, scores, rndScores);
                    if (!isSimilar)
                    {
                        result = false;
                        break;
                    }
                }
            }

            bool isStd = StandardizeScores(n, scores);
            result &= isStd;

            return result;
        }

        private ARSymStdSolver CreateDsaupd(int n, ARMatrixOP opa)
        {
            // Asks for two eigenvalues when n > 2 so that the gap between the top two can be
            // checked. The Krylov basis size ncv is capped at 10 and at n.
            int maxNev = (n > 2) ? 2 : 1;
            int maxNcv = (n < 10) ? n : 10;
            var result = new ARSymStdSolver(n, maxNev, maxNcv, opa);
            return result;
        }

        private bool SolveDsaupd(ARSymStdSolver dsaupd, double[] scores, out double lambda)
        {
            int n = dsaupd.N;
            int nev = dsaupd.Nev;
            int ncv = dsaupd.Ncv;
            dsaupd.Reset(n, nev, ncv);
            // LM selects the eigenvalues of largest magnitude. The shift keeps the matrix
            // non-negative, so for non-negative weights the largest-magnitude eigenvalue is the
            // dominant positive one.
            dsaupd.Which = "LM";
            dsaupd.Tol = 1e-5;
            dsaupd.Mxiter = 100000;
            dsaupd.SetResid(scores);
            dsaupd.Compute();
            // The largest eigenvalue is read from index nev - 1, which relies on ARPACK returning
            // eigenvalues in ascending order.
            lambda = dsaupd.GetD(nev - 1);
            bool isConvergenceGood = false;
            if (nev > 1)
            {
                double lambda2 = dsaupd.GetD(nev - 2);
                double delta = lambda - lambda2;
                // This flag is true when the top two eigenvalues lie within 1% of the largest. For
                // example, 5.0 and 4.96 give 0.04 < 0.05. The caller uses it to decide the number
                // of restarts.
                isConvergenceGood = (Math.Abs(delta) < 0.01 * lambda);
            }
            dsaupd.GetZ(nev - 1, scores);
            return isConvergenceGood;
        }

        private void SolvePowerMethod(int n, out double lambda, double[] scores, ARMatrixOP opa)
        {
            var arpack = new ARPowerMethod(n, opa);

            arpack.MaxIterations = 100;
            arpack.Tolerance = 0.0001;
            GenerateResidual(n, scores);
            arpack.SetStartVector(scores);
            lambda = 0.0;
            arpack.Compute();
            ThrowIfCancellationRequested();
            lambda = arpack.Lambda;
            for (int i = 0; i < n; ++i)
                scores[i] = arpack.GetEigenvector(i);
        }

        /// <summary>
        /// Uniform start vector. For a connected graph it is not orthogonal to the positive leading
        /// eigenvector.
        /// </summary>
        private void GenerateResidual(int n, double[] v)
        {
            for (int i = 0; i < n; ++i)
            {
                v[i] = 1.0;
            }
            // Normalizing to unit length lets vectors from different runs be compared directly.
            NormalizeScores(n, v);
        }

        private void GenerateResidual(int n, double[] v, Random rnd)
        {
            for (int i = 0; i < n; ++i)
            {
                // Each entry is drawn uniformly from [-1, 1).
                double r = (rnd.NextDouble() * 2.0) - 1.0;
                v[i] = r;
            }
            NormalizeScores(n, v);
        }

        private void AnalyzeScores(int n, double[] scores, out int positives, out int negatives, out int zeros)
        {
            double maxScore = 0.0;
            for (int i = 0; i < n; ++i)
                maxScore = Math.Max(maxScore, Math.Abs(scores[i]));
            double zeroLimit = 1e-5 * maxScore;
            positives = 0;
            negatives = 0;
            zeros = 0;
            for (int i = 0; i < n; ++i)
            {
                double score = scores[i];
                if (score > zeroLimit)
                    ++positives;
                else if (score < -zeroLimit)
                    ++negatives;
                else
                    ++zeros;
            }
        }

        /// <summary>
        /// An eigenvector is defined only up to sign. Entries within 1e-5 of the largest magnitude
        /// are set to zero, and an all-negative vector is flipped so that scores are non-negative.
        /// </summary>
        private bool StandardizeScores(int n, double[] scores)
        {
            NormalizeScores(n, scores);
            double maxScore = 0.0;
            for (int i = 0; i < n; ++i)
                maxScore = Math.Max(maxScore, Math.Abs(scores[i]));
            double zeroLimit = 1e-5 * maxScore;
            int positives = 0;
            int negatives = 0;
            int zeros = 0;
            for (int i = 0; i < n; ++i)
            {
                double score = scores[i];
                if (score > zeroLimit)
                    ++positives;
                else if (score < -zeroLimit)
                    ++negatives;
                else
                {
                    ++zeros;
                    scores[i] = 0.0;
                }
            }
            bool result = true;
            // A vector with entries of both signs cannot be the leading eigenvector of a
            // non-negative matrix, so the result is flagged as not unique.
            if (positives > 0 && negatives > 0)
                result = false;
            else if (negatives > 0)
            {
                for (int i = 0; i < n; ++i)
                    scores[i] = -scores[i];
            }
            NormalizeScores(n, scores);
            return result;
        }

        private bool CompareScores(int n, double[] x, double[] y)
        {
            const double epsilon = 1e-3;
            double dist2 = 0.0;
            double dist3 = 0.0;
            for (int i = 0; i < n; ++i)
            {
                double d = x[i] - y[i];
                dist2 += d * d;

                double s = x[i] + y[i];
                dist3 += s * s;
            }
            dist2 = Math.Sqrt(dist2);
            dist3 = Math.Sqrt(dist3);
            // Vectors x and -y describe the same eigenvector, so a near match in either difference
            // or sum counts as similar.
            bool result = ((dist2 < epsilon) || (dist3 < epsilon));
            return result;
        }

        private void NormalizeScores(int n, double[] scores)
        {
            double sum2 = 0.0;
            for (int i = 0; i < n; ++i)
            {
                double s = scores[i];
                sum2 += s * s;
            }
            // An all-zero vector makes sum2 equal to 0, and k becomes infinity. The scores would
            // then become NaN.
            double k = 1.0 / Math.Sqrt(sum2);
            for (int i = 0; i < n; ++i)
            {
                scores[i] *= k;
            }
        }

        private void NormalizeAndSave(int n, double lambda, double[] scores, EigenvectorCentralityHelper<TGraph, TVertex, TEdge> helper)
        {
            NormalizeScores(n, scores);
            for (int i = 0; i < n; ++i)
            {
                // Score index i maps to helper.Vertices[i], the same order used by the matrix
                // operators.
                TVertex v = helper.Vertices[i];
                double score = scores[i];
                mCentrality[v] = score;
            }
            mLambda = lambda;
        }
        #endregion
    }
}
