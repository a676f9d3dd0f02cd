/*
 * Stores an undirected graph as a list of vertices and, for each vertex, the list of its incident
 * edges. An edge between two vertices is stored in both endpoints' lists; a self-loop is stored
 * once and counted in the vertex's self-loop count, so UDegree counts it twice while UEdges and
 * Edges list it once. Each add and remove raises its event after the structure has changed.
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
  /// A mutable undirected graph.
  /// </summary>
  /// <typeparam name="TVertex">Vertex type</typeparam>
  /// <typeparam name="TEdge">Edge type</typeparam>
  public class UGraph<TVertex, TEdge> :
    IMutableUndirectedAdjacencyListGraph<TVertex, TEdge>,
    IMutableVertexListGraph<TVertex, TEdge>,
    IMutableEdgeListGraph<TVertex, TEdge>,
    IMutableGraph<TVertex, TEdge>,
    ISortableUndirectedAdjacencyListGraph<TVertex, TEdge>,
    ISortableVertexListGraph<TVertex, TEdge>,
    ISortableEdgeListGraph<TVertex, TEdge>,
    IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    private class VertexRecord
    {
      public readonly List<TEdge> UEdges = new List<TEdge>();
      public int SelfLoopCount;
    }

    private readonly bool mAllowSelfLoops;
    private readonly bool mAllowParallelEdges;
    private int mEdgeCount;
    /// <summary>
    /// The vertices in insertion order, or in the order set by the last SortVertices.
    /// </summary>
    private readonly SKeyedList<TVertex> mVertices;
    private readonly Dictionary<TVertex, VertexRecord> mVertexRecords;

    /// <summary>
    /// No self-loops, parallel edges allowed.
    /// </summary>
    public UGraph()
      : this(false, true, 0)
    {
    }

    public UGraph(bool allowParallelEdges)
      : this(false, allowParallelEdges, 0)
    {
    }

    public UGraph(bool allowSelfLoops, bool allowParallelEdges)
      : this(allowSelfLoops, allowParallelEdges, 0)
    {
    }

    /// <summary>
    /// vertexCapacity only presizes the vertex dictionary.
    /// </summary>
    public UGraph(bool allowSelfLoops, bool allowParallelEdges, int vertexCapacity)
    {
      mAllowSelfLoops = allowSelfLoops;
      mAllowParallelEdges = allowParallelEdges;
      mVertices = new SKeyedList<TVertex>();
      mVertexRecords = new Dictionary<TVertex, VertexRecord>(vertexCapacity);
    }

    #region IGraph Members

    public bool IsDirected
    {
      get { return false; }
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
    /// Vertex1 is reported as the source, although the graph is undirected.
    /// </summary>
    public TVertex Source(TEdge e)
    {
      return e.Vertex1;
    }

    public TVertex Target(TEdge e)
    {
      return e.Vertex2;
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
      return mVertexRecords.ContainsKey(v);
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
    /// Each edge is listed once, from its Vertex1.
    /// </summary>
    public IEnumerable<TEdge> Edges
    {
      get
      {
        foreach (TVertex v in mVertices)
          foreach (TEdge e in mVertexRecords[v].UEdges)
            if (e.Vertex1.Equals(v))
              yield return e;
      }
    }

    public bool ContainsEdge(TEdge e)
    {
      VertexRecord vr1, vr2;
      if (!mVertexRecords.TryGetValue(e.Vertex1, out vr1) || !mVertexRecords.TryGetValue(e.Vertex2, out vr2))
        return false;
      // The edge is in both lists, so the shorter one is searched.
      return vr1.UEdges.Count < vr2.UEdges.Count ? vr1.UEdges.Contains(e) : vr2.UEdges.Contains(e);
    }

    #endregion

    #region IAdjacencyListGraph Members

    public int AdjDegree(TVertex v)
    {
      return UDegree(v);
    }

    public bool IsAdjEdgesEmpty(TVertex v)
    {
      return IsUEdgesEmpty(v);
    }

    public IEnumerable<TEdge> AdjEdges(TVertex v)
    {
      return UEdges(v);
    }

    public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
    {
      return UEdges(u, v);
    }

    #endregion

    #region IUndirectedAdjacencyListGraph Members

    /// <summary>
    /// A self-loop counts twice.
    /// </summary>
    public int UDegree(TVertex v)
    {
      VertexRecord vr = GetRecord(v);
      return vr.UEdges.Count + vr.SelfLoopCount;
    }

    public bool IsUEdgesEmpty(TVertex v)
    {
      return GetRecord(v).UEdges.Count == 0;
    }

    /// <summary>
    /// Returns the stored list, so it reflects later changes. A self-loop is listed once.
    /// </summary>
    public IEnumerable<TEdge> UEdges(TVertex v)
    {
      return GetRecord(v).UEdges;
    }

    /// <summary>
    /// The edges joining u and v.
    /// </summary>
    public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
    {
      return UEdges(u).FindWhere(new ConnectsEdgePredicate<TVertex, TEdge>(u, v, this));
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
      if (mVertexRecords.ContainsKey(v))
        return false;
      mVertexRecords.Add(v, new VertexRecord());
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
    /// Removes the vertex and its edges, each through RemoveEdge. Returns false for an absent
    /// vertex.
    /// </summary>
    public virtual bool RemoveVertex(TVertex v)
    {
      if (!mVertexRecords.ContainsKey(v))
        return false;
      ClearUEdges(v);
      mVertexRecords.Remove(v);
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

    /// <summary>
    /// Adds an edge; both vertices must be in the graph. Returns false if the edge is already
    /// there; throws if it would be a parallel edge or self-loop the graph does not allow.
    /// </summary>
    public virtual bool AddEdge(TEdge e)
    {
      if (e == null)
        throw new ArgumentNullException("edge");
      TVertex v1 = e.Vertex1;
      TVertex v2 = e.Vertex2;
      VertexRecord vr1, vr2;
      if (!mVertexRecords.TryGetValue(v1, out vr1))
        throw new VertexNotFoundException("Vertex1 not in graph");
      if (!mVertexRecords.TryGetValue(v2, out vr2))
        throw new VertexNotFoundException("Vertex2 not in graph");
      bool parallelEdge = false;
      foreach (TEdge x in vr1.UEdges)
      {
        if (x.Equals(e))
          return false;
        if (GraphUtilities.Opposite(x, v1).Equals(v2))
          parallelEdge = true;
      }
      if (parallelEdge && !mAllowParallelEdges)
        throw new ParallelEdgeNotAllowedException("Parallel edge not allowed");
      bool selfLoop = v1.Equals(v2);
      if (selfLoop && !mAllowSelfLoops)
        throw new SelfLoopsNotAllowedException("Self loops not allowed");
      vr1.UEdges.Add(e);
      if (selfLoop)
        vr1.SelfLoopCount++;
      else
        vr2.UEdges.Add(e);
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
      VertexRecord vr1, vr2;
      if (!mVertexRecords.TryGetValue(e.Vertex1, out vr1) || !mVertexRecords.TryGetValue(e.Vertex2, out vr2))
        return false;
      if (!vr1.UEdges.Remove(e))
        return false;
      if (e.Vertex1.Equals(e.Vertex2))
        vr1.SelfLoopCount--;
      else
        vr2.UEdges.Remove(e);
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
      mVertexRecords.Clear();
      mEdgeCount = 0;
    }

    #endregion

    #region IMutableUndirectedAdjacencyListGraph Members

    public void ClearAdjEdges(TVertex v)
    {
      ClearUEdges(v);
    }

    public int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
    {
      return RemoveUEdgeIf(v, pred);
    }

    public void ClearUEdges(TVertex v)
    {
      RemoveEdges(new List<TEdge>(GetRecord(v).UEdges));
    }

    public int RemoveUEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
    {
      if (pred == null)
        throw new ArgumentNullException("predicate");
      List<TEdge> matches = new List<TEdge>(GetRecord(v).UEdges.FindWhere(pred));
      RemoveEdges(matches);
      return matches.Count;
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
    /// Edges are stored per vertex, so the sorted order is returned as a new list and the order
    /// of Edges is not changed.
    /// </summary>
    public IEnumerable<TEdge> SortEdges(IComparer<TEdge> comp)
    {
      List<TEdge> edges = new List<TEdge>(Edges);
      edges.Sort(comp);
      return edges;
    }

    public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
    {
      return SortUEdges(v, comp);
    }

    /// <summary>
    /// Sorts the stored edges of v in place and returns them; the lists of the other endpoints
    /// keep their order.
    /// </summary>
    public IEnumerable<TEdge> SortUEdges(TVertex v, IComparer<TEdge> comp)
    {
      List<TEdge> edges = GetRecord(v).UEdges;
      edges.Sort(comp);
      return edges;
    }

    #endregion

    private VertexRecord GetRecord(TVertex v)
    {
      VertexRecord vr;
      if (!mVertexRecords.TryGetValue(v, out vr))
        throw new VertexNotFoundException(v.ToString());
      return vr;
    }
  }

  /// <summary>
  /// The same graph as <see cref="UGraph{TVertex, TEdge}"/> under another name.
  /// </summary>
  public class UndirectedGraph<TVertex, TEdge> : UGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    public UndirectedGraph(bool allowParallelEdges)
      : base(allowParallelEdges)
    {
    }
  }
}
