/*
 * Finds up to ShortestPathCount cheapest paths from a root vertex to a goal vertex, in order of
 * total weight. It first runs a Dijkstra search over the whole graph. Each accepted path is then
 * split at every vertex before the goal, and a fresh Dijkstra search looks for a detour from that
 * vertex. That search runs over a filtered view that hides the earlier part of the path and the
 * out-edges taken there by accepted paths sharing that prefix. Candidate paths wait in a queue
 * keyed by path weight, so the cheapest one is accepted next. The loop ends when the count is
 * reached, the queue empties or, with ShortestPathsOnly, a costlier path appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.ShortestPath;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Paths;
using i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.RankedShortestPath
{
  /// <summary>
  /// Computes ranked shortest paths using Yen's algorithm.
  /// </summary>
  public sealed class YenRankedShortestPathAlgorithm<TGraph, TVertex, TEdge> : RankedShortestPathAlgorithmBase<TGraph, TVertex, TEdge>
    where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
  {
    /// <summary>
    /// Edge cost used to relax distances in DijkstraShortestPath and handed to every Path built
    /// there.
    /// </summary>
    private readonly Func<TEdge, double> edgeWeights;
    private TVertex goalVertex;
    /// <summary>
    /// A separate flag is needed because a default TVertex can be a real vertex, so goalVertex
    /// alone cannot show whether it was set.
    /// </summary>
    private bool goalVertexSet;

    public void SetGoalVertex(TVertex goalVertex)
    {
      this.goalVertex = goalVertex;
      goalVertexSet = true;
    }

    public bool TryGetGoalVertex(out TVertex goalVertex)
    {
      if (goalVertexSet)
      {
        goalVertex = this.goalVertex;
        return true;
      }

      goalVertex = default(TVertex);
      return false;
    }

    public YenRankedShortestPathAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeights) 
      : this(visitedGraph, edgeWeights, DistanceRelaxers.ShortestDistance, NgCancellationToken.None)
    {
      // do nothing
    }

    public YenRankedShortestPathAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeights, IDistanceRelaxer distanceRelaxer, NgCancellationToken cancelToken) 
      : base(visitedGraph, distanceRelaxer, cancelToken)
    {
      this.edgeWeights = edgeWeights;
    }

    /// <summary>
    /// Both ends must be set before Compute runs, or InternalCompute throws
    /// InvalidOperationException.
    /// </summary>
    public void Compute(TVertex rootVertex, TVertex goalVertex)
    {
      SetRootVertex(rootVertex);
      SetGoalVertex(goalVertex);
      Compute();
    }

    protected override void InternalCompute()
    {
      TVertex rootVertex;
      if (!TryGetRootVertex(out rootVertex))
      {
        throw new InvalidOperationException("root vertex not set");
      }

      TVertex goalVertex;
      if (!TryGetGoalVertex(out goalVertex))
      {
        throw new InvalidOperationException("goal vertex not set");
      }

      // Shortest path from root to goal
      var shortestPaths = new NgBinaryQueue<Path<TVertex, TEdge>, double>(path => path.Weight);
      // Empty exclusion sets mean the first search sees the whole graph.
      var shortestPath = DijkstraShortestPath(rootVertex, goalVertex, new NgHashSet<TVertex>(), new NgHashSet<TEdge>());

      // The weight of the first path is the baseline for the ShortestPathsOnly cut-off.
      var shortestWeight = shortestPath.Weight;
      // An empty path means the goal cannot be reached, unless it is the root itself.
      if (shortestPath.EdgeCount > 0 || rootVertex.Equals(goalVertex))
      {
        shortestPaths.Enqueue(shortestPath);
      }

      while (shortestPaths.Count > 0 && ComputedShortestPathCount < ShortestPathCount)
      {
        ThrowIfCancellationRequested();

        // Mark shortest path found as computed
        shortestPath = shortestPaths.Dequeue();

        // Example: the first path has weight 4 and the next dequeued path has weight 5, so the
        // loop stops with only the weight-4 paths accepted.
        if (ShortestPathsOnly && shortestPath.Weight > shortestWeight)
        {
          // stop looking
          break;
        }

        AddComputedShortestPath(shortestPath);

        foreach (var spurNodeVertex in shortestPath.Vertices)
        {
          // Optimisation
          if (spurNodeVertex.Equals(goalVertex))
          {
            // No detour is needed from the goal itself.
            break;
          }

          Path<TVertex, TEdge> rootPath;
          Path<TVertex, TEdge> spurPath;
          shortestPath.Split(spurNodeVertex, out rootPath, out spurPath);

          var removedVertices = new NgHashSet<TVertex>();
          // Only the vertices before the spur vertex are hidden. The spur vertex stays visible so
          // the search can start from it, and the detour cannot loop back through the root part.
          foreach (var rootVertex2 in rootPath.Vertices)
          {
            if (rootVertex2.Equals(spurNodeVertex))
            {
              break;
            }

            removedVertices.Add(rootVertex2);
          }

          var removedEdges = new NgHashSet<TEdge>();
          foreach (var computedPath in ComputedShortestPaths)
          {
            if (computedPath.Edges.Take(rootPath.EdgeCount).SequenceEqual(rootPath.Edges))
            {
              removedEdges.Add(computedPath.Edges.ElementAt(rootPath.EdgeCount));
            }
          }

          // Find the new shortest path (ignoring visited edges and visited nodes)
          var newShortestSpurPath = DijkstraShortestPath(spurNodeVertex, goalVertex, removedVertices, removedEdges);

          ThrowIfCancellationRequested();

          // Only a detour with at least one edge is joined to the root part and queued as a
          // candidate, once, though two accepted paths can yield it.
          if (newShortestSpurPath.EdgeCount > 0)
          {
            rootPath.Add(newShortestSpurPath);
            if (!shortestPaths.ToList().Exists(path => path.Edges.SequenceEqual(rootPath.Edges)))
            {
              shortestPaths.Enqueue(rootPath);
            }
          }
        }
      }
    }

    #region Dijkstra Algorithms

    private Path<TVertex, TEdge> DijkstraShortestPath(TVertex sourceVertex, TVertex sinkVertex, NgHashSet<TVertex> removedVertices, NgHashSet<TEdge> removedEdges)
    {
      Predicate<TVertex> vertexPredicate = delegate(TVertex v)
        {
          // exclude when vertex was removed 
          return !removedVertices.Contains(v);
        };

      Predicate<TEdge> edgePredicate = delegate(TEdge e)
        {
          // exclude when edge was removed (participating in an earlier spur path)
          return !removedEdges.Contains(e);
        };

      // The filtered view applies both predicates, so excluded vertices and edges are never
      // offered by OutEdges.
      var filteredGraph = new FilteredBidirectionalGraph<TGraph, TVertex, TEdge>(VisitedGraph, vertexPredicate, edgePredicate);

      var predecessorDict = new Dictionary<TVertex, TEdge>();
      var vertexDistance = new Dictionary<TVertex, double>();

      Func<TVertex, double> vertexDistanceLookup = v => vertexDistance[v];

      // The priority is read live from vertexDistance. A vertex is enqueued again each time its
      // distance improves.
      var priorityQueue = new NgBinaryQueue<TVertex, double>(vertexDistanceLookup);
      vertexDistance[sourceVertex] = 0;
      priorityQueue.Enqueue(sourceVertex);

      while (priorityQueue.Count > 0)
      {
        var u = priorityQueue.Dequeue();

        // stop when we encounter the sinkVertex
        if (u.Equals(sinkVertex))
        {
          // When the sink is dequeued, its predecessor chain is used as the result and the
          // remaining queued vertices are skipped.
          break;
        }

        foreach (var edge in filteredGraph.OutEdges(u))
        {
          var v = filteredGraph.Opposite(edge, u);
          double tmp;
          if (!vertexDistance.TryGetValue(v, out tmp))
          {
            // A vertex not reached yet counts as infinitely far, so the first edge found to it
            // always improves the distance.
            tmp = double.PositiveInfinity;
          }

          // Example: if u is at distance 2 and the edge weighs 3, then totalDist is 5. This
          // replaces v's stored distance only if it is smaller.
          var totalDist = vertexDistance[u] + edgeWeights(edge);
          if (totalDist < tmp)
          {
            vertexDistance[v] = totalDist;
            priorityQueue.Enqueue(v);
            predecessorDict[v] = edge;
          }
        }
      }

      // The path is built back from the sink using the last improving edge recorded for each
      // vertex.
      var resultPath = new Path<TVertex, TEdge>(sinkVertex, edgeWeights);
      resultPath.InsertPredecessors(predecessorDict);
      return resultPath;
    }
    #endregion
  }
}
