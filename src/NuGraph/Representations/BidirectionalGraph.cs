using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Exceptions;
using i2.Notebook.NuGraph.Predicates;

namespace i2.Notebook.NuGraph.Representations
{
  /// <summary>
  /// Represents a graph, which can be traversed in both directions. There
  /// can be multiple edges between no more than 2 vertices. Edges can also
  /// connect a single vertex, e.g. a self-loop. 
  /// </summary>
  public class BidirectionalGraph<TVertex, TEdge>
    : DirectedGraph<TVertex,TEdge>,
    IMutableBidirectionalAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Maps each vertex to the edges whose target it is, kept in step with the base class's
    /// out-edge lists so incoming edges can be walked without scanning every vertex.
    /// </summary>
    Dictionary<TVertex, SKeyedList<TEdge>> mInEdges;

    /// <summary>
    /// Constructs a bidirectional graph with self-loops and parallel edges 
    /// enabled.
    /// </summary>
    public BidirectionalGraph()
      : this(true, true)
    {
    }

    /// <summary>
    /// Constructs a bidirectional graph with a choice to enable self-loops 
    /// and parallel edges.
    /// </summary>
    public BidirectionalGraph(bool allowSelfLoops, bool allowParallelEdges)
      : base(allowSelfLoops, allowParallelEdges)
    {
      mInEdges = new Dictionary<TVertex, SKeyedList<TEdge>>();
    }

    /// <summary>
    /// Adds a vertex to the graph.
    /// </summary>
    /// <param name="v">Vertex to add.</param>
    /// <returns>Always true.</returns>
    public override bool AddVertex(TVertex v)
    {
      // An in-edge list is only created for a vertex that has none, so adding an existing vertex
      // again keeps its recorded in-edges.
      if (!mInEdges.ContainsKey(v))
        mInEdges[v] = new SKeyedList<TEdge>();
      base.AddVertex(v);
      return true;
    }

    /// <summary>
    /// Removes the vertex from the graph.
    /// </summary>
    /// <param name="v">Vertex to remove.</param>
    /// <returns>Always true.</returns>
    public override bool RemoveVertex(TVertex v)
    {
      // The base removes the vertex's edges through RemoveEdge, which needs the in-edge list.
      base.RemoveVertex(v);
      mInEdges.Remove(v);
      return true;
    }

    /// <summary>
    /// Adds an edge to the graph and handles the in-edges for the bidirectional graph.
    /// </summary>
    /// <param name="e">The edge to add in</param>
    public override bool AddEdge(TEdge e)
    {
      return AddEdge(e, false);
    }

    /// <summary>
    /// Removes an edge from the graph and handles the in-edges for the
    /// bidirectional graph.
    /// </summary>
    /// <param name="e">The edge to remove.</param>
    public override bool RemoveEdge(TEdge e)
    {
      if (e == null)
        throw new ArgumentNullException("edge");
      if (!ContainsEdge(e))
        throw new EdgeNotFoundException("e");
      // The in-edge list must be updated before the base call, because Target depends on the
      // edge's direction as stored in the base graph.
      TVertex v = Target( e );
      ((SLinkedList<TEdge>)mInEdges[v]).Remove(e);
      base.RemoveEdge(e);
      return true;
    }

    /// <summary>
    /// Removes all vertices and edges from the graph.
    /// </summary>
    public override void Clear()
    {
      mInEdges.Clear();
      base.Clear();
    }

    /// <summary>
    /// Reverses an edge within the graph.
    /// </summary>
    /// <param name="e">An edge in the graph to reverse.</param>
    public override void ReverseEdge(TEdge e)
    {
      if (e == null)
        throw new ArgumentNullException("edge");
      if (!ContainsEdge(e))
        throw new EdgeNotFoundException("e");
      // Before the base reverses the edge, Source is the old source v and u the old target;
      // afterwards v becomes the target, so the edge moves from u's in-edges to v's.
      TVertex v = Source(e);
      TVertex u = Opposite(e, v);
      // The base runs first, so a reversal it refuses leaves the in-edge lists unchanged.
      base.ReverseEdge(e);
      ((SLinkedList<TEdge>)mInEdges[u]).Remove(e);
      mInEdges[v].AddLast(e);
    }

    /// <summary>
    /// Adds an edge to the graph, taking its direction into account.
    /// </summary>
    /// <param name="e">The edge to add.</param>
    /// <param name="reversed">True if the source and target of the edge are
    /// reversed.</param>
    public override bool AddEdge(TEdge e, bool reversed)
    {
      // The base call runs first so an edge it throws on or refuses is never put in the in-edge
      // lists.
      if (!base.AddEdge(e, reversed))
        return false;
      // Vertex1 counts as the source unless reversed is set, so a reversed edge runs from Vertex2
      // to Vertex1; the in-edge goes on the list of the vertex opposite that source.
      TVertex t = reversed ? e.Vertex2 : e.Vertex1;
      TVertex mate = Opposite(e, t);
      mInEdges[mate].AddLast(e);
      return true;
    }

    /// <summary>
    /// Returns the degree of the specified vertex (number of in- and out-edges).
    /// </summary>
    public int Degree(TVertex v)
    {
      SKeyedList<TEdge> inEdges;
      if (!mInEdges.TryGetValue(v, out inEdges))
        throw new VertexNotFoundException(v.ToString());
      // Degree counts a self-loop twice, once as an in-edge and once as an out-edge.
      return inEdges.Count + AdjDegree(v);
    }

    /// <summary>
    /// Returns the in-degree of the specified vertex, not incuding out-degrees.
    /// </summary>
    public int InDegree(TVertex v)
    {
      SKeyedList<TEdge> inEdges;
      if (!mInEdges.TryGetValue(v, out inEdges))
        throw new VertexNotFoundException(v.ToString());
      return inEdges.Count;
    }

    /// <summary>
    /// Returns true if the in-degree of the vertex is 0.
    /// </summary>
    public bool IsInEdgesEmpty(TVertex v)
    {
      return (InDegree(v) == 0);
    }

    /// <summary>
    /// Gets the in-edges of a vertex. 
    /// </summary>
    /// <param name="v">Target vertex of the edges to iterate over.</param>
    public IEnumerable<TEdge> InEdges(TVertex v)
    {
      SKeyedList<TEdge> inEdges;
      if (!mInEdges.TryGetValue(v, out inEdges))
        throw new VertexNotFoundException(v.ToString());
      return inEdges;
    }

    /// <summary>
    /// Returns the in-edges between the two specified vertices.
    /// </summary>
    public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
    {
      // The predicate takes the vertices as (v, u), so this yields the edges into u that connect
      // it with v.
      return InEdges(u).FindWhere(new ConnectsEdgePredicate<TVertex, TEdge>(v, u, this));
    }

    /// <summary>
    /// Removes all of the in- and out-edges of the specified vertex.
    /// </summary>
    public void ClearEdges(TVertex v)
    {
      // Out-edges go first; a self-loop is then already gone from the in-edge list, so it is not
      // removed twice.
      ClearOutEdges(v);
      ClearInEdges(v);
    }

    /// <summary>
    /// Removes the in-edges of the specified vertex.
    /// </summary>
    public void ClearInEdges(TVertex v)
    {
      if (v == null)
        throw new ArgumentNullException("vertex");
      SKeyedList<TEdge> inEdges = mInEdges[v];
      // RemoveEdge takes the edge out of this same list, so the loop always removes the current
      // first edge and ends when the list is empty.
      while (inEdges.Count > 0)
      {
        RemoveEdge(inEdges.First);
      }
    }

    /// <summary>
    /// Removes the in-edges of the specified vertex that match certain criteria defined
    /// by the predicate.
    /// </summary>
    public int RemoveInEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
    {
      if (v == null )
        throw new ArgumentNullException("vertex");
      if (!ContainsVertex(v))
        throw new VertexNotFoundException("v");
      if (pred == null)
        throw new ArgumentNullException("predicate");
      // The matches are copied into a new list before removal so that mInEdges[v] is not changed
      // while FindWhere is still reading it.
      SKeyedList<TEdge> matches = 
        new SKeyedList<TEdge>(mInEdges[v].FindWhere(pred));
      RemoveEdges(matches);
      return matches.Count;
    }

    /// <summary>
    /// Sorts the in-edges of a vertex and returns them.
    /// </summary>
    /// <param name="v">Vertex to sort in-edges of.</param>
    /// <param name="comp">Comparer used for sorting.</param>
    public IEnumerable<TEdge> SortInEdges(TVertex v, IComparer<TEdge> comp)
    {
      if (v == null)
        throw new ArgumentNullException("vertex");
      if (!ContainsVertex(v))
        throw new VertexNotFoundException("v");
      SKeyedList<TEdge> list = mInEdges[v];
      // This sorts the stored list in place, so later in-edge enumeration for the vertex follows
      // the comparer's order.
      list.Sort(comp);
      return list;
    }
  }
}
