using System;

using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Paths
{
 // The half of Path that grows a path at either end.
 public partial class Path<TVertex, TEdge>
 {
  /// <summary>
  /// Appends an edge at the target end; the edge must touch the current target.
  /// </summary>
  public void Add(TEdge e)
  {
   mPathEdges.Add(e);
   mTarget = GraphUtilities.Opposite(e, mTarget);
   mWeight += GetEdgeWeight(e);
  }

  /// <summary>
  /// Appends the edges of another path that starts at this path's target.
  /// </summary>
  public void Add(Path<TVertex, TEdge> path)
  {
   foreach (TEdge e in path.Edges)
    Add(e);
  }

  /// <summary>
  /// Prepends an edge at the source end; the edge must touch the current source.
  /// </summary>
  public void Insert(TEdge e)
  {
   mPathEdges.Insert(0, e);
   mSource = GraphUtilities.Opposite(e, mSource);
   mWeight += GetEdgeWeight(e);
  }
 }
}
