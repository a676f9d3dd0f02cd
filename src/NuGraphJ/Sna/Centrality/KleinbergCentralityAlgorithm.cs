using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Numerics.Netlib.Arpack;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Search;

namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
  /// <summary>
  /// A centrality algorithm that measures the hubness and authority of
  /// each vertex in a directed graph. Any connected cluster of vertices
  /// will receive a unique iteration-independent hub and authority vector,
  /// 
  /// The implementation is based on the well-known HITS algorithm, and
  /// uses the ARPACK Numerical Library to solve for the leading
  /// eigenvalue and corresponding eigenvector of the symmetric matrices 
  /// ATA and AAT. Here, A is the adjacency matrix of the visited graph.
  /// Given the unit-length eigenvectors x1 and y1 of ATA and AAT, we set
  /// authority = x1 and hub = Ax1, or, alternatively, hub = y1 and
  /// authority = ATy1. The standard HITS algorithm would iterate, i.e. 
  /// set hub = Ax1 and authority = ATx2, normalize the two vectors,
  /// and repeat until convergence. By comparison, the eigenvector solution
  /// required by this algorithm gives to the same result as the completely
  /// converged standard HITS algorithm.
  /// 
  /// Kleinberg, Jon: Authoritative sources in a hyperlinked environment, 
  /// Journal of the ACM (JACM), 1999
  /// </summary>
  ///
  public class KleinbergCentralityAlgorithm<TGraph, TVertex, TEdge> : GraphAlgorithmBase<TGraph, TVertex, TEdge>
    where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    private Func<TEdge, double> mEdgeWeights;
    private IDictionary<TVertex, double> mHubScores;
    private IDictionary<TVertex, double> mAuthorityScores;
    private double mLambda;
    bool mUniqueSolution;

    /// <summary>
    /// Gets the edge weight function. May return null in case of uniform
    /// edge weights.
    /// </summary>
    public Func<TEdge, double> EdgeWeights
    { get { return mEdgeWeights; } }

    /// <summary>
    /// Gets the computed hub scores.
    /// </summary>
    public IDictionary<TVertex, double> HubScores
    { get { return mHubScores; } }

    /// <summary>
    /// Gets the computed authority scores.
    /// </summary>
    public IDictionary<TVertex, double> AuthorityScores
    { get { return mAuthorityScores; } }

    /// <summary>
    /// Gets the eigenvalue lambda = sqrt(lambda1) of A^T*A or A*A^T,
    /// or 0 if the graph contains no edges.
    /// </summary>
    public double Lambda
    { get { return mLambda; } }

    /// <summary>
    /// Gets whether the computed solution is unique, i.e. 
    /// the eigenvalue corresponding to the computed hub and authority vectors
    /// is not degenerate. The solution contains 1 or more singleton clusters if
    /// UniqueSolution = false.
    /// </summary>
    public bool UniqueSolution
    { get { return mUniqueSolution; } }

    /// <summary>
    /// Creates an instance of the class.
    /// </summary>
    /// <param name="visitedGraph">the graph to visit</param>
    /// <param name="hubScores">the hub dictionary to be filled with unspecified contents</param>
    /// <param name="authorityScores">the authority dictionary to be filled with unspecified contents</param>
    public KleinbergCentralityAlgorithm(TGraph visitedGraph, IDictionary<TVertex, double> hubScores, IDictionary<TVertex, double> authorityScores)
      : this(visitedGraph, hubScores, authorityScores, null, NgCancellationToken.None)
    {
    }

    /// <summary>
    /// Creates an instance of the class.
    /// </summary>
    /// <param name="visitedGraph">the graph to visit</param>
    /// <param name="hubScores">the hub dictionary to be filled with unspecified contents</param>
    /// <param name="authorityScores">the authority dictionary to be filled with unspecified contents</param>
    /// <param name="edgeWeight">edge weights, or null in case of uniform edge weights</param>
    public KleinbergCentralityAlgorithm(TGraph visitedGraph, 
      IDictionary<TVertex, double> hubScores, IDictionary<TVertex, double> authorityScores,
      Func<TEdge, double> edgeWeight) : this(visitedGraph, hubScores, authorityScores, edgeWeight, NgCancellationToken.None)
    {
    }

    /// <summary>
    /// Creates an instance of the class.
    /// </summary>
    /// <param name="visitedGraph">the graph to visit</param>
    /// <param name="hubScores">the hub dictionary to be filled with unspecified contents</param>
    /// <param name="authorityScores">the authority dictionary to be filled with unspecified contents</param>
    /// <param name="edgeWeight">edge weights, or null in case of uniform edge weights</param>
    /// <param name="cancelToken">the cancel token associated with this computation</param>
    public KleinbergCentralityAlgorithm(TGraph visitedGraph, 
      IDictionary<TVertex, double> hubScores, IDictionary<TVertex, double> authorityScores,
      Func<TEdge, double> edgeWeight, NgCancellationToken cancelToken)
      : base(visitedGraph, cancelToken)
    {
      this.mEdgeWeights = edgeWeight;
      this.mHubScores = hubScores;
      this.mAuthorityScores = authorityScores;
      this.mLambda = 0;
      this.mUniqueSolution = true;
    }

    /// <summary>
    /// Computes the hub and authorities of the graph.
    /// </summary>
    protected override void InternalCompute()
    {
      // Every vertex gets a score of 0 first, so when there are no out-edges the dictionaries are
      // complete and the solver is never run; an empty graph also returns here.
      if (CheckNoEdgesCase())
        return;
      ThrowIfCancellationRequested();

      // The helper fixes the vertex order once; every array index below refers to helper.Vertices,
      // so the arrays and the dictionaries only line up through it.
      KleinbergCentralityHelper<TGraph, TVertex, TEdge> helper =
        new KleinbergCentralityHelper<TGraph, TVertex, TEdge>(VisitedGraph, EdgeWeights);
      ThrowIfCancellationRequested();

      // Only the A*A^T route is taken: hubs come from the eigenvector and authorities are derived
      // as A^T*hub. The A^T*A and symmetric routes are not called from here.
      SolveOperatorAAT(helper);
    }

    /// <summary>
    /// Has a side effect as well as a test: it zeroes both score dictionaries for every vertex,
    /// even when edges exist, before any solver writes them.
    /// </summary>
    private bool CheckNoEdgesCase()
    {
      // Check if no out-edges exist
      bool noEdges = true;
      foreach (TVertex v in VisitedGraph.Vertices)
      {
        if (VisitedGraph.OutDegree(v) != 0)
          noEdges = false;
        mHubScores[v] = 0;
        mAuthorityScores[v] = 0;
      }
      return noEdges;
    }

    /// <summary>
    /// For a symmetric A, hub and authority coincide, so one eigenvector of the shifted A serves
    /// for both.
    /// </summary>
    private bool CheckSymmetricCase(KleinbergCentralityHelper<TGraph, TVertex, TEdge> helper)
    {
      if (!helper.IsSymmetric())
        return false;

      // Execute ARPACK
      KleinbergCentralityHelper<TGraph, TVertex, TEdge> op = helper;
      ARMatrixOP opa = new ARMatrixOP(op.OpShiftA);
      int n = helper.VertexCount;
      double lambda = 0;
      double[] hubScores = new double[n];
      double[] authScores = new double[n];
      bool converged = SolveArpack(n, opa, hubScores, authScores, out lambda);
      ThrowIfCancellationRequested();

      if (!converged)
        SolvePowerMethod(n, out lambda, hubScores, opa);

      // Undo shift
      lambda -= helper.ShiftA;
      // Authority is copied from hub because A equals A^T in this case.
      for (int i = 0; i < n; i++)
        authScores[i] = hubScores[i];

      NormalizeAndSave(n, lambda, hubScores, authScores, helper);
      return true;
    }

    private void SolveOperatorATA(KleinbergCentralityHelper<TGraph, TVertex, TEdge> helper)
    {
      // Set up ARPACK with symmetric matrix A^T * A
      KleinbergCentralityHelper<TGraph, TVertex, TEdge> op = helper;
      ARMatrixOP opa = new ARMatrixOP(op.OpATA);
      int n = helper.VertexCount;
      double lambda = 0;
      double[] hubScores = new double[n];
      double[] authScores = new double[n];
      // The eigenvector of A^T*A is the authority vector; the hub array serves only as scratch for
      // the perturbed runs.
      bool converged = SolveArpack(n, opa, authScores, hubScores, out lambda);
      ThrowIfCancellationRequested();

      if (!converged)
      {
        // Falling back to the power method marks the result as not unique, because ARPACK reported
        // a degenerate or sign-mixed leading vector.
        mUniqueSolution = false;
        SolvePowerMethod(n, out lambda, authScores, opa);
        ThrowIfCancellationRequested();
      }

      // Hubs are derived as A*authority; NormalizeAndSave rescales both to unit length afterwards.
      helper.OpA(n, authScores, hubScores);
      ThrowIfCancellationRequested();
      NormalizeAndSave(n, Math.Sqrt(lambda), hubScores, authScores, helper);
    }

    private void SolveOperatorAAT(KleinbergCentralityHelper<TGraph, TVertex, TEdge> helper)
    {
      // Set up ARPACK with symmetric matrix A * A^T
      KleinbergCentralityHelper<TGraph, TVertex, TEdge> op = helper;
      ARMatrixOP opa = new ARMatrixOP(op.OpAAT);
      int n = helper.VertexCount;
      double lambda = 0;
      double[] hubScores = new double[n];
      double[] authScores = new double[n];
      // The hub array receives the eigenvector of A*A^T and the authority array is used as
      // scratch; it is overwritten by OpAT on the next step.
      bool converged = SolveArpack(n, opa, hubScores, authScores, out lambda);
      ThrowIfCancellationRequested();

      if (!converged)
      {
        mUniqueSolution = false;
        SolvePowerMethod(n, out lambda, hubScores, opa);
        ThrowIfCancellationRequested();
      }

      helper.OpAT(n, hubScores, authScores);
      ThrowIfCancellationRequested();
      NormalizeAndSave(n, Math.Sqrt(lambda), hubScores, authScores, helper);
    }

    /// <summary>
    /// Returns true only when restarts from random starting vectors reproduce the same eigenvector
    /// up to sign, and the result is sign-definite. The scores array is overwritten with the
    /// standardized unit eigenvector and temp is clobbered.
    /// </summary>
    private bool SolveArpack(int n, ARMatrixOP opa, double[] scores, double[] temp, out double lambda)
    {
      bool uniqueSolution = true;
      ARSymStdSolver dsaupd = CreateDsaupd(n, opa);
      GenerateResidual(n, scores);
      bool exactConv = SolveDsaupd(dsaupd, scores, out lambda);
      ThrowIfCancellationRequested();

      // If the dsaupd leading eigenvalue was degenerate, solve the system with
      // a few random, right-handed residuals
      bool perturbed = !exactConv || true;
      int perturbCount = exactConv ? 2 : 1;
      if (perturbed)
      {
        // The fixed seed keeps the uniqueness verdict repeatable from run to run.
        Random rnd = new Random(42);
        for (int i = 0; i < perturbCount; i++)
        {
          double ll = 0;
          GenerateResidual(n, temp, rnd);
          SolveDsaupd(dsaupd, temp, out ll);
          ThrowIfCancellationRequested();
          // A different eigenvector from another start means the leading eigenspace has more than
          // one dimension.
          bool converged = CompareScores(n, scores, temp);
          if (!converged)
          {
            uniqueSolution = false;
            break;
          }
        }
      }

      bool signDefinite = StandardizeScores(n, scores);
      uniqueSolution &= signDefinite;

      return uniqueSolution;
    }

    private ARSymStdSolver CreateDsaupd(int n, ARMatrixOP opa)
    {
      // ARPACK needs nev < n, so one eigenvalue is requested for n <= 2. Two are requested
      // otherwise, so the gap to the second can be tested.
      int nev = n > 2 ? 2 : 1; // number of eigenvalues to  compute
      // ncv must exceed nev and not exceed n; for n = 2 this gives nev 1 and ncv 2.
      int ncv = (n < 10) ? n : 10; // number of lanczos vectors
      ARSymStdSolver dsaupd = new ARSymStdSolver(n, nev, ncv, opa);
      return dsaupd;
    }

    /// <summary>
    /// Returns true when the two leading eigenvalues agree to within 1% of lambda. For example, 5.0
    /// and 4.96 differ by 0.04 &lt; 0.05, so they are treated as degenerate. The scores array is
    /// both the start vector and the output vector.
    /// </summary>
    private bool SolveDsaupd(ARSymStdSolver dsaupd, double[] scores, out double lambda)
    {
      // Set input parameters
      int n = dsaupd.N;
      int nev = dsaupd.Nev;
      int ncv = dsaupd.Ncv;
      dsaupd.Reset(n, nev, ncv);
      dsaupd.Which = "LM"; // compute only the extreme (Largest Magnitude) eigenvalue
      dsaupd.Tol = 1e-5;
      dsaupd.Mxiter = 100000;
      dsaupd.SetResid(scores);
      dsaupd.Compute();
      // With "LM", ARPACK orders the converged values in ascending order, so index nev-1 holds the
      // largest.
      lambda = dsaupd.GetD(nev - 1);

      // If the two leading eigenvalues are degenerate, return true
      bool exactConv = false;
      if (nev > 1)
      {
        // Check convergence
        double l2 = dsaupd.GetD(nev - 2);
        double diff = lambda - l2;
        exactConv = Math.Abs(diff) < 1e-2 * lambda;
      }

      // Copy eigenvector
      dsaupd.GetZ(nev - 1, scores);

      return exactConv;
    }

    private void SolvePowerMethod(int n, out double lambda, double[] scores, ARMatrixOP opa)
    {
      ARPowerMethod power = new ARPowerMethod(n, opa);
      // This is a capped fallback: after 100 iterations the current estimate is used whether or
      // not it has converged.
      power.MaxIterations = 100;
      power.Tolerance = 1e-4;
      GenerateResidual(n, scores);
      power.SetStartVector(scores);
      lambda = 0;
      power.Compute();
      ThrowIfCancellationRequested();
      lambda = power.Lambda;

      // Store eigenvector
      for (int i = 0; i < n; i++)
        scores[i] = power.GetEigenvector(i);
    }

    private void GenerateResidual(int n, double[] v)
    {
      for (int i = 0; i < n; i++)
        v[i] = 1;
      NormalizeScores(n, v);
    }

    private void GenerateResidual(int n, double[] v, Random rnd)
    {
      for (int i = 0; i < n; i++)
      {
        // The entries are uniform in [-1, 1), so the start is unlikely to be orthogonal to any
        // eigenvector.
        double s = 2 * rnd.NextDouble() - 1;
        v[i] = s;
      }
      NormalizeScores(n, v);
    }

    private void AnalyzeScores(int n, double[] scores, out int positives, out int negatives, out int zeros)
    {
      // Compute maximum magnitude of elements
      double smax = 0;
      for (int i = 0; i < n; i++)
        smax = Math.Max(smax, Math.Abs(scores[i]));
      double eps = 1e-5 * smax;

      // Get the number of positives and negatives
      positives = 0;
      negatives = 0;
      zeros = 0;
      for (int i = 0; i < n; i++)
      {
        double val = scores[i];
        if (val > +eps)
          positives++;
        else if (val < -eps)
          negatives++;
        else
          zeros++;
      }
    }

    /// <summary>
    /// Entries below 1e-5 of the largest magnitude are set to exactly 0. A vector that is all
    /// negative is flipped, so a sign-definite result is always non-negative. Returns false when
    /// both signs remain.
    /// </summary>
    private bool StandardizeScores(int n, double[] scores)
    {
      // Normalize the scores
      NormalizeScores(n, scores);

      // Compute maximum magnitude of elements
      double smax = 0;
      for (int i = 0; i < n; i++)
        smax = Math.Max(smax, Math.Abs(scores[i]));
      double eps = 1e-5 * smax;

      // Get the number of positives and negatives
      int positives = 0;
      int negatives = 0;
      int zeros = 0;
      for (int i = 0; i < n; i++)
      {
        double val = scores[i];
        if (val > +eps)
          positives++;
        else if (val < -eps)
          negatives++;
        else
        {
          zeros++;
          scores[i] = 0;
        }
      }
      bool signDefinite = true;

      // If both positive and negative scores exists, scores will not be signdefinite
      if (positives > 0 && negatives > 0)
        signDefinite = false;
      else
      {
        // Standardize scores according to sign-definite convention
        if (negatives > 0)
        {
          for (int i = 0; i < n; i++)
            scores[i] = -scores[i];
        }
      }
      // Renormalized because the entries zeroed above change the length slightly.
      NormalizeScores(n, scores);

      return signDefinite;
    }

    /// <summary>
    /// Eigenvectors are only defined up to sign, so vectors that are equal or opposite both count
    /// as a match: ||x-y|| &lt; 1e-3 or ||x+y|| &lt; 1e-3.
    /// </summary>
    private bool CompareScores(int n, double[] x, double[] y)
    {
      double eps = 1e-3;
      double dmin = 0;
      double dmax = 0;
      for (int i = 0; i < n; i++)
      {
        double diff = x[i] - y[i];
        dmin += diff * diff;
        double sum = x[i] + y[i];
        dmax += sum * sum;
      }
      dmin = Math.Sqrt(dmin);
      dmax = Math.Sqrt(dmax);
      bool converged = dmin < eps || dmax < eps;
      return converged;
    }

    /// <summary>
    /// An all-zero vector gives mag = 0 and fills the array with NaN.
    /// </summary>
    private void NormalizeScores(int n, double[] scores)
    {
      // Compute magnitude
      double mag = 0;
      for (int i = 0; i < n; i++)
      {
        double x = scores[i];
        mag += x * x;
      }

      // Normalize the scores
      double hfactor = 1 / Math.Sqrt(mag);
      for (int i = 0; i < n; i++)
        scores[i] *= hfactor;
    }

    /// <summary>
    /// Both vectors are scaled to unit Euclidean length and written by helper index. Lambda is
    /// stored as given; the A^T*A and A*A^T routes pass the square root of their eigenvalue.
    /// </summary>
    private void NormalizeAndSave(int n, double lambda,
      double[] hubs, double[] auths, KleinbergCentralityHelper<TGraph, TVertex, TEdge> helper)
    {
      // Normalize the scores
      double hmag = 0;
      double amag = 0;
      for (int i = 0; i < n; i++)
      {
        double h = hubs[i];
        hmag += h * h;
        double a = auths[i];
        amag += a * a;
      }
      double hfactor = 1 / Math.Sqrt(hmag);
      double afactor = 1 / Math.Sqrt(amag);

      // Save scores
      for (int i = 0; i < n; i++)
      {
        TVertex v = helper.Vertices[i];
        double hub = hfactor * hubs[i];
        mHubScores[v] = hub;
        double auth = afactor * auths[i];
        mAuthorityScores[v] = auth;
      }

      // Save lambda
      mLambda = lambda;
    }
  }
}
