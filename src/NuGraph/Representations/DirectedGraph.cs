/*
 * Stores a directed graph as a list of vertices and, for each vertex, the list of edges leaving
 * it. An edge normally runs from Vertex1 to Vertex2; edges in mReversedEdges run the other way,
 * and Source, Target and ReverseEdge consult that set. A vertex must be added before any edge
 * that touches it. Each add, remove or reverse raises its event after the structure has changed.
 * Adjacency in this graph means the outgoing edges.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;
using i2.Notebook.NuGraph.Exceptions;
using i2.Notebook.NuGraph.Predicates;

namespace i2.Notebook.NuGraph.Representations
{
  /// <summary>
  /// A mutable directed graph that holds the out-edges of each vertex. There can be multiple
  /// edges between two vertices and self-loops, if the graph allows them.
  /// </summary>
  public class DirectedGraph<TVertex, TEdge> :
    IMutableDirectedAdjacencyListGraph<TVertex, TEdge>,
    IMutableVertexListGraph<TVertex, TEdge>,
    IMutableEdgeListGraph<TVertex, TEdge>,
    IMutableGraph<TVertex, TEdge>,
    ISortableDirectedAdjacencyListGraph<TVertex, TEdge>,
    ISortableVertexListGraph<TVertex, TEdge>,
    ISortableEdgeListGraph<TVertex, TEdge>,
    IEdgeReversibleGraph<TVertex, TEdge>,
    IDirectedVertexAndEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    private readonly bool mAllowSelfLoops;
    private readonly bool mAllowParallelEdges;
    private int mEdgeCount;
    /// <summary>
    /// The vertices in insertion order, or in the order set by the last SortVertices.
    /// </summary>
    private readonly SKeyedList<TVertex> mVertices;
    private readonly Dictionary<TVertex, SKeyedList<TEdge>> mOutEdges;
    /// <summary>
    /// The edges currently stored from Vertex2 to Vertex1.
    /// </summary>
    private readonly Dictionary<TEdge, bool> mReversedEdges;

    /// <summary>
    /// Constructs a directed graph with self-loops and parallel edges enabled.
    /// </summary>
    public DirectedGraph()
      : this(true, true)
    {
    }

    /// <summary>
    /// Constructs a directed graph with a choice to enable self-loops and parallel edges.
    /// </summary>
    public DirectedGraph(bool allowSelfLoops, bool allowParallelEdges)
    {
      mAllowSelfLoops = allowSelfLoops;
      mAllowParallelEdges = allowParallelEdges;
      mVertices = new SKeyedList<TVertex>();
      mOutEdges = new Dictionary<TVertex, SKeyedList<TEdge>>();
      mReversedEdges = new Dictionary<TEdge, bool>();
    }

    #region IGraph Members

    public bool IsDirected
    {
      get { return true; }
    }

    public bool AllowSelfLoops
    {
      get { return mAllowSelfLoops; }
    }

    public bool AllowParallelEdges
    {
      get { return mAllowParallelEdges; }
    }

    /// <summary>
    /// Vertex1, or Vertex2 once the edge has been reversed.
    /// </summary>
    public TVertex Source(TEdge e)
    {
      return mReversedEdges.ContainsKey(e) ? e.Vertex2 : e.Vertex1;
    }

    public TVertex Target(TEdge e)
    {
      return mReversedEdges.ContainsKey(e) ? e.Vertex1 : e.Vertex2;
    }

    public TVertex Opposite(TEdge e, TVertex v)
    {
      return GraphUtilities.Opposite(e, v);
    }

    #endregion

    #region IVertexListGraph Members

    public int VertexCount
    {
      get { return mVertices.Count; }
    }

    public bool IsVerticesEmpty
    {
      get { return mVertices.Count == 0; }
    }

    public IEnumerable<TVertex> Vertices
    {
      get { return mVertices; }
    }

    public bool ContainsVertex(TVertex v)
    {
      return mOutEdges.ContainsKey(v);
    }

    #endregion

    #region IEdgeListGraph Members

    public int EdgeCount
    {
      get { return mEdgeCount; }
    }

    public bool IsEdgesEmpty
    {
      get { return mEdgeCount == 0; }
    }

    /// <summary>
    /// Each edge is listed once, from its source, grouped by source in vertex order.
    /// </summary>
    public IEnumerable<TEdge> Edges
    {
      get
      {
        foreach (TVertex v in mVertices)
          foreach (TEdge e in mOutEdges[v])
            yield return e;
      }
    }

    /// <summary>
    /// Looks in the out-edges of the edge's current source; a missing source gives false.
    /// </summary>
    public bool ContainsEdge(TEdge e)
    {
      SKeyedList<TEdge> outEdges;
      if (!mOutEdges.TryGetValue(Source(e), out outEdges))
        return false;
      return outEdges.Contains(e);
    }

    #endregion

    #region IAdjacencyListGraph Members

    public int AdjDegree(TVertex v)
    {
      return OutDegree(v);
    }

    public bool IsAdjEdgesEmpty(TVertex v)
    {
      return IsOutEdgesEmpty(v);
    }

    public IEnumerable<TEdge> AdjEdges(TVertex v)
    {
      return OutEdges(v);
    }

    public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
    {
      return OutEdges(u, v);
    }

    #endregion

    #region IDirectedAdjacencyListGraph Members

    public int OutDegree(TVertex v)
    {
      return GetOutEdges(v).Count;
    }

    public bool IsOutEdgesEmpty(TVertex v)
    {
      return OutDegree(v) == 0;
    }

    /// <summary>
    /// Returns the stored list, so it reflects later changes.
    /// </summary>
    public IEnumerable<TEdge> OutEdges(TVertex v)
    {
      return GetOutEdges(v);
    }

    /// <summary>
    /// The out-edges of u whose target is v.
    /// </summary>
    public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
    {
      return OutEdges(u).FindWhere(new ConnectsEdgePredicate<TVertex, TEdge>(u, v, this));
    }

    #endregion

    #region IVertexMutableGraph Members

    public event VertexAction<TVertex> VertexAdded;

    public event VertexAction<TVertex> VertexRemoved;

    /// <summary>
    /// Adds a vertex; returns false and changes nothing if it is already in the graph.
    /// </summary>
    public virtual bool AddVertex(TVertex v)
    {
      if (mOutEdges.ContainsKey(v))
        return false;
      mOutEdges.Add(v, new SKeyedList<TEdge>());
      mVertices.AddLast(v);
      OnVertexAdded(v);
      return true;
    }

    public int AddVertices(IEnumerable<TVertex> vertices)
    {
      int n = 0;
      foreach (TVertex v in vertices)
        if (AddVertex(v))
          n++;
      return n;
    }

    /// <summary>
    /// Removes the vertex and every edge into or out of it, each through RemoveEdge. Returns
    /// false for an absent vertex.
    /// </summary>
    public virtual bool RemoveVertex(TVertex v)
    {
      if (!mOutEdges.ContainsKey(v))
        return false;
      // Edges into v sit in the lists of their sources, so every list is searched.
      List<TEdge> incident = new List<TEdge>();
      foreach (TEdge e in Edges)
        if (Source(e).Equals(v) || Target(e).Equals(v))
          incident.Add(e);
      RemoveEdges(incident);
      mOutEdges.Remove(v);
      mVertices.Remove(v);
      OnVertexRemoved(v);
      return true;
    }

    public int RemoveVertices(IEnumerable<TVertex> vertices)
    {
      int n = 0;
      foreach (TVertex v in vertices)
        if (RemoveVertex(v))
          n++;
      return n;
    }

    public int RemoveVertexIf(IVertexPredicate<TVertex> pred)
    {
      if (pred == null)
        throw new ArgumentNullException("predicate");
      List<TVertex> matches = new List<TVertex>(mVertices.FindWhere(pred));
      RemoveVertices(matches);
      return matches.Count;
    }

    protected virtual void OnVertexAdded(TVertex v)
    {
      VertexAction<TVertex> del = VertexAdded;
      if (del != null)
        del(v);
    }

    protected virtual void OnVertexRemoved(TVertex v)
    {
      VertexAction<TVertex> del = VertexRemoved;
      if (del != null)
        del(v);
    }

    #endregion

    #region IEdgeMutableGraph Members

    public event EdgeAction<TVertex, TEdge> EdgeAdded;

    public event EdgeAction<TVertex, TEdge> EdgeRemoved;

    public virtual bool AddEdge(TEdge e)
    {
      return AddEdge(e, false);
    }

    /// <summary>
    /// Adds an edge from Vertex1 to Vertex2, or from Vertex2 to Vertex1 if reversed. Both
    /// vertices must be in the graph. Returns false if the edge is already there; throws if it
    /// would be a parallel edge or self-loop the graph does not allow.
    /// </summary>
    public virtual bool AddEdge(TEdge e, bool reversed)
    {
      if (e == null)
        throw new ArgumentNullException("edge");
      TVertex s = reversed ? e.Vertex2 : e.Vertex1;
      TVertex t = reversed ? e.Vertex1 : e.Vertex2;
      SKeyedList<TEdge> outEdges;
      if (!mOutEdges.TryGetValue(s, out outEdges))
        throw new VertexNotFoundException("Source vertex not in graph");
      if (!mOutEdges.ContainsKey(t))
        throw new VertexNotFoundException("Target vertex not in graph");
      // An edge already stored in the other direction is in the other source's list.
      if (reversed != mReversedEdges.ContainsKey(e) && ContainsEdge(e))
        return false;
      bool parallelEdge = false;
      foreach (TEdge x in outEdges)
      {
        if (x.Equals(e))
          return false;
        if (Target(x).Equals(t))
          parallelEdge = true;
      }
      if (parallelEdge && !mAllowParallelEdges)
        throw new ParallelEdgeNotAllowedException("Parallel edge not allowed");
      if (!mAllowSelfLoops && s.Equals(t))
        throw new SelfLoopsNotAllowedException("Self loops not allowed");
      outEdges.AddLast(e);
      if (reversed)
        mReversedEdges[e] = true;
      mEdgeCount++;
      OnEdgeAdded(e);
      return true;
    }

    public int AddEdges(IEnumerable<TEdge> edges)
    {
      int n = 0;
      foreach (TEdge e in edges)
        if (AddEdge(e))
          n++;
      return n;
    }

    /// <summary>
    /// Returns false if the edge is not in the graph.
    /// </summary>
    public virtual bool RemoveEdge(TEdge e)
    {
      SKeyedList<TEdge> outEdges;
      if (!mOutEdges.TryGetValue(Source(e), out outEdges) || !outEdges.Remove(e))
        return false;
      mReversedEdges.Remove(e);
      mEdgeCount--;
      OnEdgeRemoved(e);
      return true;
    }

    public int RemoveEdges(IEnumerable<TEdge> edges)
    {
      int n = 0;
      foreach (TEdge e in edges)
        if (RemoveEdge(e))
          n++;
      return n;
    }

    public int RemoveEdgeIf(IEdgePredicate<TVertex, TEdge> pred)
    {
      if (pred == null)
        throw new ArgumentNullException("predicate");
      List<TEdge> matches = new List<TEdge>(Edges.FindWhere(pred));
      RemoveEdges(matches);
      return matches.Count;
    }

    protected virtual void OnEdgeAdded(TEdge e)
    {
      EdgeAction<TVertex, TEdge> del = EdgeAdded;
      if (del != null)
        del(e);
    }

    protected virtual void OnEdgeRemoved(TEdge e)
    {
      EdgeAction<TVertex, TEdge> del = EdgeRemoved;
      if (del != null)
        del(e);
    }

    /// <summary>
    /// Removes all vertices and edges without raising events.
    /// </summary>
    public virtual void Clear()
    {
      mVertices.Clear();
      mOutEdges.Clear();
      mReversedEdges.Clear();
      mEdgeCount = 0;
    }

    #endregion

    #region IMutableDirectedAdjacencyListGraph Members

    public void ClearAdjEdges(TVertex v)
    {
      ClearOutEdges(v);
    }

    public int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
    {
      return RemoveOutEdgeIf(v, pred);
    }

    public void ClearOutEdges(TVertex v)
    {
      RemoveEdges(new List<TEdge>(GetOutEdges(v)));
    }

    public int RemoveOutEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
    {
      if (pred == null)
        throw new ArgumentNullException("predicate");
      List<TEdge> matches = new List<TEdge>(GetOutEdges(v).FindWhere(pred));
      RemoveEdges(matches);
      return matches.Count;
    }

    #endregion

    #region IEdgeReversibleGraph Members

    public event EdgeAction<TVertex, TEdge> EdgeReversed;

    /// <summary>
    /// Makes the edge run the other way. A self-loop is left as it is and raises no event.
    /// </summary>
    public virtual void ReverseEdge(TEdge e)
    {
      if (e == null)
        throw new ArgumentNullException("edge");
      TVertex s = Source(e);
      TVertex t = Target(e);
      SKeyedList<TEdge> sourceEdges;
      if (!mOutEdges.TryGetValue(s, out sourceEdges) || !sourceEdges.Contains(e))
        throw new EdgeNotFoundException("e");
      if (s.Equals(t))
        return;
      SKeyedList<TEdge> targetEdges = mOutEdges[t];
      if (!mAllowParallelEdges)
        foreach (TEdge x in targetEdges)
          if (Target(x).Equals(s))
            throw new ParallelEdgeNotAllowedException("Parallel edge not allowed");
      sourceEdges.Remove(e);
      targetEdges.AddLast(e);
      if (!mReversedEdges.Remove(e))
        mReversedEdges.Add(e, true);
      OnEdgeReversed(e);
    }

    protected virtual void OnEdgeReversed(TEdge e)
    {
      EdgeAction<TVertex, TEdge> del = EdgeReversed;
      if (del != null)
        del(e);
    }

    #endregion

    #region ISortable Members

    /// <summary>
    /// Sorts the stored vertex order in place and returns the vertices.
    /// </summary>
    public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
    {
      mVertices.Sort(comp);
      return mVertices;
    }

    /// <summary>
    /// Edges are stored per source vertex, so the sorted order is returned as a new list and the
    /// order of Edges is not changed.
    /// </summary>
    public IEnumerable<TEdge> SortEdges(IComparer<TEdge> comp)
    {
      List<TEdge> edges = new List<TEdge>(Edges);
      edges.Sort(comp);
      return edges;
    }

    public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
    {
      return SortOutEdges(v, comp);
    }

    /// <summary>
    /// Sorts the stored out-edges of v in place and returns them.
    /// </summary>
    public IEnumerable<TEdge> SortOutEdges(TVertex v, IComparer<TEdge> comp)
    {
      SKeyedList<TEdge> outEdges = GetOutEdges(v);
      outEdges.Sort(comp);
      return outEdges;
    }

    #endregion

    private SKeyedList<TEdge> GetOutEdges(TVertex v)
    {
      SKeyedList<TEdge> outEdges;
      if (!mOutEdges.TryGetValue(v, out outEdges))
        throw new VertexNotFoundException(v.ToString());
      return outEdges;
    }
  }
}
