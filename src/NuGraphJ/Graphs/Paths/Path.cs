using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Paths
{
 // A path in a graph is a sequence of vertices connected by edges.
 //
 // This class represents a path by keeping updated the following data:
 // - path weight: the sum of the weights of all edges in the path
 // - list of path vertices
 // - list of path edges
 //
 // Example:
 // v0 ->1 v1 ->4 v2 ->5 v3
 // path weight = 1 + 4 + 5 = 10
 // path vertices = [v0 v1 v2 v3]
 // path edges = [ v0~>v1 v1~>v2 v2~>v3 ]
 //
 // Invariants:
 // - weight >= 0
 // - first vertex: source >= 0
 // - last vertex: target >= 0
 // - edges count >= 0
 //
 // Negative weights in edges or in updates will generate undefined results.

 /// <summary>
 /// Represents a path in a graph.
 /// <para>
 /// The path keeps track of its total weight, its source and target vertices, its edges and its vertices.
 /// </para>
 /// </summary>
 /// <typeparam name="TVertex">type of the graph's vertices</typeparam>
 /// <typeparam name="TEdge">type of the graph's edges</typeparam>
 public partial class Path<TVertex, TEdge> where TEdge : IEdge<TVertex>
 {
  /// <summary>
  /// Sum of the weights of the edges added so far; starts at 0 and is printed by ToString.
  /// </summary>
  private double mWeight;

  private TVertex mSource;
  private TVertex mTarget;

  private readonly List<TEdge> mPathEdges;
  private readonly Func<TEdge, double> mEdgeWeightFunc;

  #region Properties

  public double Weight
  {
   get
   {
    return mWeight;
   }
  }

  public TVertex Source
  {
   get
   {
    return mSource;
   }
  }

  public TVertex Target
  {
   get
   {
    return mTarget;
   }
  }

  public int EdgeCount
  {
   get
   {
    return mPathEdges.Count;
   }
  }

  public int VertexCount
  {
   get
   {
    // A path always holds at least its source vertex, so an empty path still counts one vertex.
    return 1 + mPathEdges.Count;
   }
  }

  #endregion

  #region Constructors

  /// <summary>
  /// Base constructor
  /// </summary>
  /// <param name="v">start vertex</param>
  public Path(TVertex v)
   : this(v, null, 0)
  { }

  public Path(TVertex v, Func<TEdge, double> edgeWeightFunc)
   : this(v, edgeWeightFunc, 0)
  { }

  /// <summary>
  /// Source and target start as the same vertex, so a new path has no edges and weight 0. Capacity
  /// only presizes the edge list.
  /// </summary>
  public Path(TVertex v, Func<TEdge, double> edgeWeightFunc, int capacity)
  {
   mWeight = 0;
   mSource = v;
   mTarget = v;

   mPathEdges = new List<TEdge>(capacity);
   mEdgeWeightFunc = edgeWeightFunc;
  }
  #endregion

  /// <summary>
  /// Enumerates the edges of the path.
  /// </summary>
  public IEnumerable<TEdge> Edges
  {
   get
   {
    return mPathEdges;
   }
  }

  public IEnumerable<TVertex> Vertices
  {
   get
   {
    // Vertices are rebuilt by walking each edge from the previous vertex, so the edge order must
    // stay consistent with the source.
    yield return mSource;
    TVertex v = mSource;
    foreach (TEdge e in mPathEdges)
    {
     v = GraphUtilities.Opposite(e, v);
     yield return v;
    }
   }
  }

  /// <summary>
  /// Gets the edge at the given position in the path.
  /// </summary>
  /// <param name="index">position of the edge to retrieve</param>
  /// <returns>edge at the given position</returns>
  public TEdge this[int index]
  {
   get
   {
    return mPathEdges[index];
   }
  }

  /// <summary>
  /// Gets the edge at the given position in the path. Equivalent to
  /// the indexer.
  /// </summary>
  /// <param name="index">position of the edge to retireve</param>
  /// <returns>edge at the given position</returns>
  public TEdge EdgeAt(int index)
  {
   return mPathEdges[index];
  }

  public int IndexOf(TEdge e)
  {
   for (int i = 0; i < mPathEdges.Count; i++)
    if (mPathEdges[i].Equals(e))
     return i;
   return -1;
  }

  /// <summary>
  /// Index runs from 0 to EdgeCount; inner vertices are found as the vertex shared by edges index-1
  /// and index.
  /// </summary>
  public TVertex VertexAt(int index)
  {
   if (index == 0)
    return mSource;
   if (index == EdgeCount)
    return mTarget;
   // Index 0 and EdgeCount were handled above, so both neighbouring edges exist here.
   TEdge e0 = mPathEdges[index - 1];
   TEdge e1 = mPathEdges[index];

   TVertex commonVertex = e0.Vertex2;
   if (commonVertex.Equals(e1.Vertex1) || e0.Vertex2.Equals(e1.Vertex2))
    return e0.Vertex2;
   return e0.Vertex1;
  }

  /// <summary>
  /// Returns the position of the first match; a vertex that repeats on the path is only reported
  /// once.
  /// </summary>
  public int IndexOf(TVertex v)
  {
   int index = -1;
   foreach (TVertex vp in Vertices)
   {
    index++;
    if (vp.Equals(v))
     return index;
   }
   return -1;
  }

  /// <summary>
  /// Follows the map from the current target and appends each edge, stopping at the first vertex
  /// without an entry; a cycle in the map keeps this loop running.
  /// </summary>
  public void AddSuccessors(IDictionary<TVertex, TEdge> successors)
  {
   TVertex c = mTarget;
   TEdge e;
   while (successors.TryGetValue(c, out e))
   {
    Add(e);
    c = GraphUtilities.Opposite(e, c);
   }
  }

  /// <summary>
  /// Mirror of AddSuccessors, growing the path backwards from the source.
  /// </summary>
  public void InsertPredecessors(IDictionary<TVertex, TEdge> predecessors)
  {
   TVertex c = mSource;
   TEdge e;
   while (predecessors.TryGetValue(c, out e))
   {
    Insert(e);
    c = GraphUtilities.Opposite(e, c);
   }
  }

  public void Split(TVertex v, out Path<TVertex, TEdge> leftPath, out Path<TVertex, TEdge> rightPath)
  {
   int index = IndexOf(v);
   if (index == -1)
    throw new VertexNotFoundException("Split vertex is not on path.");

   // The split vertex becomes the target of the left path and the source of the right one, so both
   // paths contain it.
   leftPath = new Path<TVertex, TEdge>(mSource, mEdgeWeightFunc, index);
   for (int i = 0; i < index; i++)
    leftPath.Add(mPathEdges[i]);

   rightPath = new Path<TVertex, TEdge>(v, mEdgeWeightFunc, mPathEdges.Count - index);
   for (int i = index; i < mPathEdges.Count; i++)
    rightPath.Add(mPathEdges[i]);
  }

  /// <summary>
  /// Reverses the path by swapping its source and target, and updating the
  /// edge list accordingly. The path is reversed in place.
  /// </summary>
  public void Reverse()
  {
   TVertex aux = mSource;
   mSource = mTarget;
   mTarget = aux;
   // Only the edge order is flipped, not the edges; Vertices still walks them correctly from the
   // new source.
   NgList.Reverse(mPathEdges);
  }

  /// <summary>
  /// Returns an array of all path edges.
  /// </summary>
  /// <returns>edge array</returns>
  public TEdge[] ToArray()
  {
   return mPathEdges.ToArray();
  }

  /// <summary>
  /// Determines if the path has cycles.
  /// </summary>
  /// <returns>true if the path contains cycles</returns>
  public bool HasCycles()
  {
   // The source is marked first, so a path that returns to its start is reported as a cycle.
   Dictionary<TVertex, int> markers = new Dictionary<TVertex, int>(mPathEdges.Count + 1);
   markers.Add(mSource, 0);
   TVertex current = mSource;
   foreach (TEdge edge in mPathEdges)
   {
    current = GraphUtilities.Opposite(edge, current);
    if (markers.ContainsKey(current))
     return true;
    markers.Add(current, 0);
   }
   return false;
  }

  public override string ToString()
  {
   string s = "Path =";
   foreach (TVertex v in Vertices)
    s += " " + v.ToString();
   return s + " : " + mWeight;
  }

  private double GetEdgeWeight(TEdge edge)
  {
   // Without a weight function every edge weighs 1, so the weight equals the edge count.
   if (mEdgeWeightFunc != null)
    return mEdgeWeightFunc(edge);
   return 1;
  }
 }
}
