/*
 * Ranks loopless routes from a root vertex to a goal vertex by total edge weight, in the manner of
 * Yen's method. InternalCompute first finds the cheapest route with Dijkstra. It then repeatedly
 * takes the cheapest candidate from a priority queue and records it. For each vertex on that route
 * it searches for a detour that leaves the route there, and queues the prefix plus the detour as a
 * new candidate. Every search runs on a filtered view of the graph that hides the given vertices
 * and edges. Root and goal must both be set before Compute runs, and the cancel manager is polled
 * so a run can stop early, keeping the routes found so far.
 */
using System;
using System.Linq;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Algorithms.ShortestPath;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Paths;
using i2.Notebook.NuGraph.Representations.Adaptors;

namespace i2.Notebook.NuGraph.Algorithms.RankedShortestPath
{
    public sealed class YenRankedShortestPathAlgorithm<TGraph, TVertex, TEdge>
        : RankedShortestPathAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Cost of each edge, used both to relax distances and to weigh finished paths; Dijkstra's
        /// early stop at the sink is only correct when these weights are non-negative.
        /// </summary>
        private readonly Func<TEdge, double> edgeWeights;

        private TVertex goalVertex;
        /// <summary>
        /// Separate flag so that a goal equal to default(TVertex), such as 0 for int vertices,
        /// still counts as set.
        /// </summary>
        private bool goalVertexSet;

        public void SetGoalVertex(TVertex goalVertex)
        {
            this.goalVertex = goalVertex;
            this.goalVertexSet = true;
        }

        /// <returns><see langword="false" /> if the goal vertex was not set, <see langword="true" /> otherwise.</returns>
        public bool TryGetGoalVertex(out TVertex goalVertex)
        {
            if (goalVertexSet)
            {
                goalVertex = this.goalVertex;
                return true;
            }
            else
            {
                goalVertex = default(TVertex);
                return false;
            }
        }

        /// <summary>
        /// Runs with no host and the ShortestDistance relaxer.
        /// </summary>
        public YenRankedShortestPathAlgorithm(
            TGraph visitedGraph,
            Func<TEdge, double> edgeWeights)
            : this(null, visitedGraph, edgeWeights, DistanceRelaxers.ShortestDistance) { }

        public YenRankedShortestPathAlgorithm(
            IComputationComponent host,
            TGraph visitedGraph,
            Func<TEdge, double> edgeWeights,
            IDistanceRelaxer distanceRelaxer)
            : base(host, visitedGraph, distanceRelaxer)
        {
            this.edgeWeights = edgeWeights;
        }

        /// <summary>
        /// Both endpoints stay stored, so a later parameterless Compute reuses them.
        /// </summary>
        public void Compute(TVertex rootVertex, TVertex goalVertex)
        {
            SetRootVertex(rootVertex);
            SetGoalVertex(goalVertex);
            Compute();
        }

        protected override void InternalCompute()
        {
            var cancelManager = Services.CancelManager;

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

            // Empty sets, so the first search sees the whole graph.
            var firstPath = DijkstraShortestPath(
                rootVertex,
                goalVertex,
                new SimpleSet<TVertex>(),
                new SimpleSet<TEdge>());
            // Cheapest possible weight, used as the bound when ShortestPathsOnly is set.
            var minDistance = firstPath.Weight;

            // Candidates are ordered by total weight, so the cheapest route not yet reported comes
            // out next.
            var queue = new BinaryQueue<Path<TVertex, TEdge>, double>(p => p.Weight);
            // An empty path means the goal cannot be reached, unless it is the root itself.
            if (firstPath.EdgeCount > 0 || rootVertex.Equals(goalVertex))
                queue.Enqueue(firstPath);

            // Ends when no candidates remain or ShortestPathCount routes have been added.
            while (queue.Count > 0 && ComputedShortestPathCount < ShortestPathCount)
            {
                // Returning here keeps every route already added.
                if (cancelManager.IsCanceling)
                {
                    return;
                }

                var path = queue.Dequeue();
                // Candidates leave in weight order, so the first one heavier than the first route
                // means no equally short route remains; for weights 5, 5, 7 only the two routes of
                // weight 5 are kept.
                if (ShortestPathsOnly && path.Weight > minDistance)
                {
                    return;
                }

                AddComputedShortestPath(path);

                // Each vertex before the goal acts once as the spur vertex; the goal itself can
                // start no detour, hence the break.
                foreach (var spurVertex in path.Vertices)
                {
                    if (spurVertex.Equals(goalVertex))
                    {
                        break;
                    }

                    // Item1 is used as the part of the route ending at the spur vertex, as the
                    // loop below relies on by stopping there.
                    var rootPath = path.Split(spurVertex).Item1;

                    // Hides the prefix vertices before the spur vertex, so the detour cannot loop
                    // back; for route A-B-C-D with spur C, A and B are hidden.
                    var removedVertices = new SimpleSet<TVertex>();
                    foreach (var rootPathVertex in rootPath.Vertices)
                    {
                        if (rootPathVertex.Equals(spurVertex))
                        {
                            break;
                        }
                        removedVertices.Add(rootPathVertex);
                    }

                    // Hides the edge leaving the spur vertex on every reported route that starts
                    // with this prefix; with spur C and reported route A-B-C-D, edge C-D is hidden,
                    // forcing the detour to leave C another way and so differ from that route.
                    var removedEdges_ = new SimpleSet<TEdge>();
                    foreach (var reported in ComputedShortestPaths)
                    {
                        if (reported.Edges.Take(rootPath.EdgeCount).SequenceEqual(rootPath.Edges))
                        {
                            removedEdges_.Add(reported.Edges.ElementAt(rootPath.EdgeCount));
                        }
                    }
                    var spurPath = DijkstraShortestPath(
                        spurVertex,
                        goalVertex,
                        removedVertices,
                        removedEdges_);

                    // A search can take long, so this is checked again before anything is queued.
                    if (cancelManager.IsCanceling)
                    {
                        return;
                    }

                    // No edges means the goal was not reached on the filtered graph, so this spur
                    // vertex yields no candidate.
                    if (spurPath.EdgeCount > 0)
                    {
                        // Appends the detour to the prefix, and the combined weight becomes the
                        // candidate's queue priority.
                        rootPath.Add(spurPath);
                        // Two reported routes can yield the same candidate; it is queued once.
                        if (!queue.ToArray().Any(p => p.Edges.SequenceEqual(rootPath.Edges)))
                        {
                            queue.Enqueue(rootPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dijkstra最短経路を生成する。
        /// </summary>
        /// <param name="sourceVertex">始点</param>
        /// <param name="sinkVertex">終点</param>
        /// <param name="removedVertices">経路探索から除かれるべき中継点</param>
        /// <param name="removedEdges">経路探索から除かれるべき枝</param>
        /// <returns>Dijkstra最短経路。</returns>
        private Path<TVertex, TEdge> DijkstraShortestPath(
            TVertex sourceVertex,
            TVertex sinkVertex,
            SimpleSet<TVertex> removedVertices,
            SimpleSet<TEdge> removedEdges)
        {
            // Vertices in removedVertices and edges in removedEdges are invisible to this search.
            var filteredGraph = new FilteredBidirectionalGraph<TGraph, TVertex, TEdge>(
                VisitedGraph,
                v => !removedVertices.Contains(v),
                e => !removedEdges.Contains(e));

            var predecessors = new PropertyMap<TVertex, TEdge>();
            var vertexDistance = new PropertyMap<TVertex, double>();
            // Priority is the distance recorded for the vertex in vertexDistance.
            var queue = new BinaryQueue<TVertex, double>(v => vertexDistance[v]);

            // Only the source has a distance; any vertex without an entry counts as infinitely
            // far.
            vertexDistance[sourceVertex] = 0.0;
            queue.Enqueue(sourceVertex);
            while (queue.Count > 0)
            {
                var u = queue.Dequeue();
                // Once the sink is dequeued its distance is final for non-negative weights, so the
                // rest of the graph is not explored.
                if (u.Equals(sinkVertex))
                {
                    break;
                }
                foreach (var edge in filteredGraph.OutEdges(u))
                {
                    var v = filteredGraph.Opposite(edge, u);
                    double vdist;
                    if (!vertexDistance.TryGetValue(v, out vdist))
                    {
                        vdist = double.PositiveInfinity;
                    }

                    // Example: u at distance 3 and an edge of weight 2 give 5; if v had 6 or no
                    // entry, v drops to 5, is queued again and gets this edge as its predecessor.
                    var altDist = vertexDistance[u] + (edgeWeights(edge));
                    if (altDist < vdist)
                    {
                        vertexDistance[v] = altDist;
                        queue.Enqueue(v);
                        // "update queue"
                        predecessors[v] = edge;
                    }
                }
            }

            // The route is rebuilt backwards from the sink through the predecessor edges; an
            // unreached sink has no predecessor, which the caller sees as an edge count of zero.
            var path = new Path<TVertex, TEdge>(sinkVertex, edgeWeights);
            path.InsertPredecessors(predecessors);
            return path;
        }

        /// <summary>
        /// Dijkstra最短経路を生成する。
        /// </summary>
        /// <param name="sourceVertex">始点</param>
        /// <param name="sinkVertex">終点</param>
        /// <param name="removedVertices">経路探索から除かれるべき中継点</param>
        /// <param name="removedEdges">経路探索から除かれるべき枝</param>
        /// <returns>Dijkstra最短経路。</returns>
        private Path<TVertex, TEdge> BidirectionalDijkstraShortestPath(
            TVertex sourceVertex,
            TVertex sinkVertex,
            SimpleSet<TVertex> removedVertices,
            SimpleSet<TEdge> removedEdges)
        {
            var filteredGraph = new FilteredBidirectionalGraph<TGraph, TVertex, TEdge>(
                VisitedGraph,
                v => !removedVertices.Contains(v),
                e => !removedEdges.Contains(e));

            var predecessors = new PropertyMap<TVertex, TEdge>();
            var vertexDistance = new PropertyMap<TVertex, double>();
            var queue = new BinaryQueue<TVertex, double>(v => vertexDistance[v]);

            vertexDistance[sourceVertex] = 0;
            queue.Enqueue(sourceVertex);
            while (queue.Count > 0)
            {
                var u = queue.Dequeue();
                if (u.Equals(sinkVertex))
                {
                    break;
                }
                foreach (var edge in filteredGraph.OutEdges(u))
                {
                    var v = VisitedGraph.Opposite(edge, u);
                    double vdist;
                    if (!vertexDistance.TryGetValue(v, out vdist))
                    {
                        vdist = double.PositiveInfinity;
                    }

                    double altDist = vertexDistance[u] + (edgeWeights(edge));
                    if (altDist < vdist)
                    {
                        vertexDistance[v] = altDist;
                        queue.Enqueue(v);
                        // "update queue"
                        predecessors[v] = edge;
                    }
                }
            }

            var path = new Path<TVertex, TEdge>(sinkVertex, edgeWeights);
            path.InsertPredecessors(predecessors);
            return path;
        }
    }
}
