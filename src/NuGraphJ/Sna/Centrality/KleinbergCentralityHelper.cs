using System;
using System.Collections;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
  /// <summary>
  /// Helper class to be used by the KleinbergCentralityAlgorithm class.
  /// </summary>
  public class KleinbergCentralityHelper<TGraph, TVertex, TEdge> 
    where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    private TGraph mVisitedGraph;
    private Func<TEdge, double> mEdgeWeights;
    private List<TVertex> mVertices;
    private Dictionary<TVertex, int> mVertexIds;
    private double[] mTemp;
    private double mShiftA;

    /// <summary>
    /// Creates an instance of the class.
    /// </summary>
    /// <param name="visitedGraph">the visited graph</param>
    /// <param name="edgeWeights">edge weights, or null in case of uniform edge weights</param>
    public KleinbergCentralityHelper(TGraph visitedGraph, Func<TEdge, double> edgeWeights)
    {
      mVisitedGraph = visitedGraph;
      mEdgeWeights = edgeWeights;
      mVertices = new List<TVertex>(mVisitedGraph.VertexCount);
      mVertexIds = new Dictionary<TVertex, int>(mVisitedGraph.VertexCount);
      foreach (TVertex v in mVisitedGraph.Vertices)
      {
        mVertices.Add(v);
        // Ids are dense, 0..n-1 in enumeration order; a duplicate vertex would throw here.
        mVertexIds.Add(v, mVertexIds.Count);
      }
      // This is the scratch space for OpATA and OpAAT. It is shared, so those operators must not
      // run concurrently on the same helper.
      mTemp = new double[mVisitedGraph.VertexCount];
      // The shift depends on the edge weights at construction time; later changes to the weights
      // are not reflected in it.
      mShiftA = GetGershgorinShiftA();
    }

    /// <summary>
    /// Gets the visited graph.
    /// </summary>
    public TGraph VisitedGraph
    { get { return mVisitedGraph; } }

    /// <summary>
    /// Gets the vertex count n.
    /// </summary>
    public int VertexCount
    { get { return mVisitedGraph.VertexCount; } }

    /// <summary>
    /// Gets the enumeration of vertices corresponding to the operator indices.
    /// </summary>
    public List<TVertex> Vertices
    { get { return mVertices; } }

    /// <summary>
    /// Gets the operator ids corresponding to the vertices.
    /// </summary>
    public Dictionary<TVertex, int> VertexIds
    { get { return mVertexIds; } }

    /// <summary>
    /// Gets the shift s*I to be applied to A, with M = A + s*I chosen such
    /// that M'*M has 1 zero-energy modes corresponding to its zero eigenvectors.
    /// 
    /// The shift is obtained using the Gershgorin theorem, which associates a circular
    /// disc Di = { x in C : |x - Mii| <= Ri } with M whose unique union is a superset
    /// of the eigenvalues of M. Proper selection of the shift ensures that -s does not
    /// belong to this superset.
    /// </summary>
    public double ShiftA
    { get { return mShiftA; } }

    /// <summary>
    /// Computes y = A*x. Do not multiply by zero edge weight here - they may return true
    /// for !VisitedGraph.IsEdge, and the definitions of IsEdge are inconsistent with respect
    /// to parallel edges!
    /// </summary>
    public void OpA(int n, double[] x, double[] y)
    {
      for (int i = 0; i < n; i++)
        y[i] = 0;

      for (int i = 0; i < n; i++)
      {
        TVertex vs = mVertices[i];
        foreach (TEdge e in mVisitedGraph.OutEdges(vs))
        {
          // Row i of A holds the weights of the out-edges of vertex i. Parallel edges add up, and
          // self-loops land on the diagonal.
          TVertex vt = mVisitedGraph.Opposite(e, vs);
          int j = mVertexIds[vt];
          double w = GetEdgeWeight(e);
          y[i] += w * x[j];
        }
      }
    }

    /// <summary>
    /// Computes y = A^T*x. Do not multiply by zero edge weight here - they may return true
    /// for !VisitedGraph.IsEdge, and the definitions of IsEdge are inconsistent with respect
    /// to parallel edges!
    /// </summary>
    public void OpAT(int n, double[] x, double[] y)
    {
      for (int i = 0; i < n; i++)
        y[i] = 0;

      for (int i = 0; i < n; i++)
      {
        TVertex vs = mVertices[i];
        foreach (TEdge e in mVisitedGraph.OutEdges(vs))
        {
          TVertex vt = mVisitedGraph.Opposite(e, vs);
          int j = mVertexIds[vt];
          double w = GetEdgeWeight(e);
          // This is the same edge walk as OpA with the roles of source and target swapped, which
          // multiplies by A^T without building it.
          y[j] += w * x[i];
        }
      }
    }
    
    /// <summary>
    /// Computes y = (A + s*I)*x, with s the computed shift.
    /// </summary>
    public void OpShiftA(int n, double[] x, double[] y)
    {
      OpShiftA(n, mShiftA, x, y);
    }

    /// <summary>
    /// Computes y = (A + s*I)*x.
    /// </summary>
    public void OpShiftA(int n, double s, double[] x, double[] y)
    {
      for (int i = 0; i < n; i++)
        y[i] = s * x[i];

      for (int i = 0; i < n; i++)
      {
        TVertex vs = mVertices[i];
        foreach (TEdge e in mVisitedGraph.OutEdges(vs))
        {
          TVertex vt = mVisitedGraph.Opposite(e, vs);
          int j = mVertexIds[vt];
          double w = GetEdgeWeight(e);
          y[i] += w * x[j];
        }
      }
    }

    /// <summary>
    /// Computes y = A^T*A*x.
    /// </summary>
    public void OpATA(int n, double[] x, double[] y)
    {
      OpA(n, x, mTemp);
      OpAT(n, mTemp, y);
    }

    /// <summary>
    /// Computes y = A*A^T*x.
    /// </summary>
    public void OpAAT(int n, double[] x, double[] y)
    {
      OpAT(n, x, mTemp);
      OpA(n, mTemp, y);
    }

    /// <summary>
    /// Returns the edge weight of the given edge, returning 1 if the <c>EdgeWeights</c>
    /// function is null.
    /// </summary>
    public double GetEdgeWeight(TEdge e)
    {
      double we = 1;
      if (mEdgeWeights != null)
        we = mEdgeWeights.Invoke(e);
      return we;
    }

    /// <summary>
    /// Returns true if the reduced adjacency matrix A is symmetric.
    /// </summary>
    public bool IsSymmetric()
    {
      List<TEdge> sortedEdges = new List<TEdge>();
      foreach (TVertex vs in mVertices)
      {
        foreach (TEdge e in mVisitedGraph.OutEdges(vs))
          sortedEdges.Add(e);
      }
      // The sort puts all edges joining the same unordered pair next to each other, so each run
      // can be scanned in a single pass.
      NgList.Sort(sortedEdges, new ParallelEdgeComparer(mVertexIds));

      bool symmetric = true;

      int k = 0;
      while (k < sortedEdges.Count)
      {
        TEdge e = sortedEdges[k];
        double we = GetEdgeWeight(e);
        double wo = 0;
        ++k;
        for (; k < sortedEdges.Count; ++k)
        {
          TEdge f = sortedEdges[k];
          int config = GetEdgeConfig(e, f);
          if (config == 0)
            break;
          double wf = GetEdgeWeight(f);
          if (config == 1)
            we += wf;
          else
            wo += wf;
        }
        // The forward weight total must match the reverse one within a relative 1e-4. For a run
        // with no reverse edge, wo = 0 and delta is 1, so the graph is not symmetric. A self-loop
        // lies on the diagonal and never breaks symmetry, so its run is skipped.
        double delta = Math.Abs(we - wo) / Math.Abs(we + wo);
        if (delta > 1e-4 && !e.Vertex1.Equals(e.Vertex2))
        {
          symmetric = false;
          break;
        }
      }
      return symmetric;
    }

    private int CompareEdgesByEndIds(TEdge e1, TEdge e2)
    {
      TVertex v1i = e1.Vertex1;
      int i1 = mVertexIds[v1i];
      TVertex v1j = e1.Vertex2;
      int j1 = mVertexIds[v1j];
      if (i1 > j1) { int k = i1; i1 = j1; j1 = k; }

      TVertex v2i = e2.Vertex1;
      int i2 = mVertexIds[v2i];
      TVertex v2j = e2.Vertex2;
      int j2 = mVertexIds[v2j];
      if (i2 > j2) { int k = i2; i2 = j2; j2 = k; }

      int d = i1 - i2;
      if (d == 0)
        d = j1 - j2;
      return d;
    }

    private int GetEdgeConfig(TEdge e1, TEdge e2)
    {
      // Get edge 1
      TVertex v1i = mVisitedGraph.Source(e1);
      // Sources are taken from the graph; the comparer used for sorting reads Vertex1 and Vertex2
      // directly, so both rely on the same endpoints.
      TVertex v1j = GraphUtilities.Opposite<TVertex, TEdge>(e1, v1i);

      // Get edge 2
      TVertex v2i = mVisitedGraph.Source(e2);
      TVertex v2j = GraphUtilities.Opposite<TVertex, TEdge>(e2, v2i);

      int config = 0; // edges are neither parallel nor anti-parallel
      if (v1i.Equals(v2i) && v1j.Equals(v2j))
        config = 1; // edges are parallel
      else if (v1i.Equals(v2j) && v1j.Equals(v2i))
        config = -1; // edges are anti-parallel

      return config;
    }

    /// <summary>
    /// Each row gives the Gershgorin interval [c - sum, c + sum] of the real eigenvalues. The shift
    /// lifts the lowest bound to 0. For a row with no self-loop and total weight 3 the bound is -3,
    /// which gives a shift of 3.
    /// </summary>
    private double GetGershgorinShiftA()
    {
      // Compute a Gershgorin circle for each row in A, and take the union
      // of circles to find a safe shift for A
      double r1 = double.PositiveInfinity;
      double r2 = double.NegativeInfinity;
      for (int i = 0; i < mVertices.Count; i++)
      {
        TVertex vs = mVertices[i];

        // Accumlate edge weights of row in A, excluding the center edge
        double c = 0;
        double sum = 0;
        foreach (TEdge e in mVisitedGraph.OutEdges(vs))
        {
          TVertex vt = mVisitedGraph.Opposite(e, vs);
          int j = mVertexIds[vt];
          double w = GetEdgeWeight(e);
          if (i == j)
            c += w; // center edge
          else
            sum += w;
        }

        // Update union
        r1 = Math.Min(r1, c - sum);
        r2 = Math.Max(r2, c + sum);
      }

      // Return the (non-negative) shift
      double shift = (r1 >= 0) ? 0 : -r1;
      return shift;
    }

    private class ParallelEdgeComparer : IComparer<TEdge>
    {
      Dictionary<TVertex, int> mVertexIds;

      public ParallelEdgeComparer(Dictionary<TVertex, int> vertexIds)
      {
        this.mVertexIds = vertexIds;
      }

      public int Compare(TEdge e1, TEdge e2)
      {
        int d = 0;

        // Any exception while comparing, such as a vertex id that is not found, makes the edges
        // compare as equal instead of stopping the sort.
        try
        {
          // works with digraphs (parallel not anti-parallel edges) and multigraphs
          d = CompareEdgesByEndIds(e1, e2);
        }
        catch (Exception ex)
        {
          string msg = ex.Message;
          d = 0;
        }

        return d;
      }

      private int CompareEdgesByEndIds(TEdge e1, TEdge e2)
      {
        TVertex v1i = e1.Vertex1;
        int i1 = mVertexIds[v1i];
        TVertex v1j = e1.Vertex2;
        int j1 = mVertexIds[v1j];
        if (i1 > j1) { int k = i1; i1 = j1; j1 = k; }

        TVertex v2i = e2.Vertex1;
        int i2 = mVertexIds[v2i];
        TVertex v2j = e2.Vertex2;
        int j2 = mVertexIds[v2j];
        if (i2 > j2) { int k = i2; i2 = j2; j2 = k; }

        int d = i1 - i2;
        if (d == 0)
          d = j1 - j2;
        return d;
      }

    }

  }

}
