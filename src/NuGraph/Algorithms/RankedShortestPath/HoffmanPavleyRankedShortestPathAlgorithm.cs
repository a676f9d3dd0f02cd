/*
 * Ranks the paths from the root vertex to the goal vertex by weight, by the deviation method of
 * Hoffman and Pavley. A Dijkstra search backwards along in-edges from the goal gives every vertex
 * its distance to the goal and its next edge on a shortest way there; following next edges from
 * the root gives the shortest path. Every path found then yields candidates: at each of its
 * vertices from where it left the tree of next edges up to the goal, it may leave by any other
 * out-edge and then follow next edges to the goal. A candidate's weight is its prefix weight plus
 * the distance to the goal, and the lightest candidate is the next path. Paths may repeat vertices
 * when the edges allow it. Edge weights must not be negative.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Algorithms.ShortestPath;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Paths;

namespace i2.Notebook.NuGraph.Algorithms.RankedShortestPath
{
    public sealed class HoffmanPavleyRankedShortestPathAlgorithm<TGraph, TVertex, TEdge>
        : RankedShortestPathAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// A candidate path: its edges up to and including the edge that leaves the tree, the
        /// weight it will have once completed along next edges, and the first vertex position
        /// from which it may deviate in turn.
        /// </summary>
        private sealed class Deviation
        {
            public Path<TVertex, TEdge> Prefix;
            public double Weight;
            public int DeviationIndex;
        }

        private readonly Func<TEdge, double> mEdgeWeights;
        private TVertex mGoalVertex;
        private bool mGoalVertexSet;

        public HoffmanPavleyRankedShortestPathAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeights)
            : this(null, visitedGraph, edgeWeights, DistanceRelaxers.ShortestDistance)
        {
        }

        public HoffmanPavleyRankedShortestPathAlgorithm(IComputationComponent host, TGraph visitedGraph,
            Func<TEdge, double> edgeWeights, IDistanceRelaxer distanceRelaxer)
            : base(host, visitedGraph, distanceRelaxer)
        {
            if (edgeWeights == null)
                throw new ArgumentNullException("edgeWeights");
            this.mEdgeWeights = edgeWeights;
        }

        public void SetGoalVertex(TVertex goalVertex)
        {
            this.mGoalVertex = goalVertex;
            this.mGoalVertexSet = true;
        }

        public bool TryGetGoalVertex(out TVertex goalVertex)
        {
            goalVertex = this.mGoalVertex;
            return this.mGoalVertexSet;
        }

        public void Compute(TVertex rootVertex, TVertex goalVertex)
        {
            this.SetRootVertex(rootVertex);
            this.SetGoalVertex(goalVertex);
            this.Compute();
        }

        protected override void InternalCompute()
        {
            ICancelManager cancelManager = this.Services.CancelManager;
            TVertex root;
            if (!this.TryGetRootVertex(out root))
                throw new InvalidOperationException("root vertex not set");
            TVertex goal;
            if (!this.TryGetGoalVertex(out goal))
                throw new InvalidOperationException("goal vertex not set");

            Dictionary<TVertex, double> distances;
            Dictionary<TVertex, TEdge> nextEdges;
            this.ComputeDistancesToGoal(goal, out distances, out nextEdges);
            if (cancelManager.IsCanceling || !distances.ContainsKey(root))
                return;

            BinaryQueue<Deviation, double> queue = new BinaryQueue<Deviation, double>(d => d.Weight);
            Deviation first = new Deviation();
            first.Prefix = new Path<TVertex, TEdge>(root, this.mEdgeWeights);
            first.Weight = distances[root];
            first.DeviationIndex = 0;
            queue.Enqueue(first);
            double minWeight = first.Weight;

            while (queue.Count > 0 && this.ComputedShortestPathCount < this.ShortestPathCount)
            {
                if (cancelManager.IsCanceling)
                    return;
                Deviation deviation = queue.Dequeue();
                if (this.ShortestPathsOnly && this.DistanceRelaxer.Compare(deviation.Weight, minWeight) > 0)
                    return;

                Path<TVertex, TEdge> path = this.Copy(deviation.Prefix);
                path.AddSuccessors(nextEdges);
                this.AddComputedShortestPath(path);

                // The path follows next edges from DeviationIndex on; it may leave them at any of
                // those vertices before the goal.
                List<TEdge> edges = new List<TEdge>(path.Edges);
                Path<TVertex, TEdge> prefix = new Path<TVertex, TEdge>(root, this.mEdgeWeights);
                for (int i = 0; i < deviation.DeviationIndex; ++i)
                    prefix.Add(edges[i]);
                for (int i = deviation.DeviationIndex; i < edges.Count; ++i)
                {
                    TVertex u = prefix.Target;
                    foreach (TEdge e in this.VisitedGraph.OutEdges(u))
                    {
                        TVertex v = this.VisitedGraph.Opposite(e, u);
                        if (e.Equals(edges[i]) || !distances.ContainsKey(v))
                            continue;
                        Deviation candidate = new Deviation();
                        candidate.Prefix = this.Copy(prefix);
                        candidate.Prefix.Add(e);
                        candidate.Weight = this.DistanceRelaxer.Combine(candidate.Prefix.Weight, distances[v]);
                        candidate.DeviationIndex = i + 1;
                        queue.Enqueue(candidate);
                    }
                    prefix.Add(edges[i]);
                }
            }
        }

        /// <summary>
        /// A new path with the same edges. Split is not used for this, because it cuts at the
        /// first occurrence of a vertex and a path may pass a vertex twice.
        /// </summary>
        private Path<TVertex, TEdge> Copy(Path<TVertex, TEdge> path)
        {
            Path<TVertex, TEdge> copy = new Path<TVertex, TEdge>(path.Source, this.mEdgeWeights);
            copy.Add(path);
            return copy;
        }

        /// <summary>
        /// Dijkstra backwards from the goal: the distance to the goal of every vertex that reaches
        /// it, and the edge each one takes next on a shortest way there.
        /// </summary>
        private void ComputeDistancesToGoal(TVertex goal, out Dictionary<TVertex, double> distances, out Dictionary<TVertex, TEdge> nextEdges)
        {
            ICancelManager cancelManager = this.Services.CancelManager;
            Dictionary<TVertex, double> d = distances = new Dictionary<TVertex, double>();
            nextEdges = new Dictionary<TVertex, TEdge>();
            HashSet<TVertex> finished = new HashSet<TVertex>();
            BinaryQueue<TVertex, double> queue = new BinaryQueue<TVertex, double>(v => d[v]);
            d[goal] = 0;
            queue.Enqueue(goal);
            while (queue.Count > 0)
            {
                if (cancelManager.IsCanceling)
                    return;
                TVertex v = queue.Dequeue();
                finished.Add(v);
                foreach (TEdge e in this.VisitedGraph.InEdges(v))
                {
                    TVertex u = this.VisitedGraph.Opposite(e, v);
                    if (finished.Contains(u))
                        continue;
                    double distance = this.DistanceRelaxer.Combine(d[v], this.mEdgeWeights(e));
                    double old;
                    if (!d.TryGetValue(u, out old) || this.DistanceRelaxer.Compare(distance, old) < 0)
                    {
                        d[u] = distance;
                        nextEdges[u] = e;
                        queue.Enqueue(u);
                    }
                }
            }
        }
    }
}
