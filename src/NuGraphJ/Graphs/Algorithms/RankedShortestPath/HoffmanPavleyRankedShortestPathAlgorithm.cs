/*
 * Ranks the paths from a root vertex to a goal vertex by length, after Hoffman and Pavley: a
 * backward Dijkstra search from the goal over in-edges gives every vertex its distance to the
 * goal and its next edge on a shortest path there. The shortest path follows those edges from the
 * root. Every other path leaves that tree by a sequence of "sidetrack" edges; a path's children
 * add one more sidetrack at or after its last one, and each child's length is known at once from
 * the tree distances, so a queue of candidates yields the paths in order of length. Children whose
 * part up to their new sidetrack already repeats a vertex are dropped, since all their own
 * children would repeat it too; other paths that repeat a vertex are skipped but still expanded.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.ShortestPath;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Paths;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.RankedShortestPath
{
    /// <summary>
    /// Computes the shortest loopless paths from the root vertex to the goal vertex, shortest
    /// first, by deviation from a shortest-path tree.
    /// </summary>
    public sealed class HoffmanPavleyRankedShortestPathAlgorithm<TGraph, TVertex, TEdge> :
        RankedShortestPathAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// A queued path, with the position of its last sidetrack edge (-1 for the tree path).
        /// </summary>
        private sealed class Candidate
        {
            public Path<TVertex, TEdge> Path;
            public int SidetrackIndex;
        }

        private readonly Func<TEdge, double> edgeWeights;
        private TVertex goalVertex;
        private bool goalVertexSet;

        public HoffmanPavleyRankedShortestPathAlgorithm(TGraph visitedGraph, Func<TEdge, double> edgeWeights,
                                                         IDistanceRelaxer distanceRelaxer, NgCancellationToken cancelToken)
            : base(visitedGraph, distanceRelaxer, cancelToken)
        {
            if (edgeWeights == null)
                throw new ArgumentNullException("edgeWeights");
            this.edgeWeights = edgeWeights;
        }

        public void SetGoalVertex(TVertex goalVertex)
        {
            this.goalVertex = goalVertex;
            goalVertexSet = true;
        }

        protected override void InternalCompute()
        {
            TVertex root;
            if (!TryGetRootVertex(out root))
                throw new InvalidOperationException("root vertex not set");
            if (!goalVertexSet)
                throw new InvalidOperationException("goal vertex not set");
            TVertex goal = goalVertex;

            IComparer<double> comparer = Comparer<double>.Create(DistanceRelaxer.Compare);

            // Backward search: distance to the goal and the next edge towards it.
            Dictionary<TVertex, double> distances = new Dictionary<TVertex, double>(VisitedGraph.VertexCount);
            Dictionary<TVertex, TEdge> successors = new Dictionary<TVertex, TEdge>(VisitedGraph.VertexCount);
            HashSet<TVertex> settled = new HashSet<TVertex>();
            foreach (TVertex v in VisitedGraph.Vertices)
                distances[v] = DistanceRelaxer.InitialDistance;
            PriorityQueue<TVertex, double> vertexQueue = new PriorityQueue<TVertex, double>(comparer);
            distances[goal] = 0;
            vertexQueue.Enqueue(goal, 0);
            TVertex u;
            double d;
            while (vertexQueue.TryDequeue(out u, out d))
            {
                if (!settled.Add(u))
                    continue;
                ThrowIfCancellationRequested();
                foreach (TEdge e in VisitedGraph.InEdges(u))
                {
                    TVertex v = VisitedGraph.Opposite(e, u);
                    double nd = DistanceRelaxer.Combine(distances[u], edgeWeights(e));
                    if (!settled.Contains(v) && DistanceRelaxer.Compare(nd, distances[v]) < 0)
                    {
                        distances[v] = nd;
                        successors[v] = e;
                        vertexQueue.Enqueue(v, nd);
                    }
                }
            }
            if (!settled.Contains(root))
                return;

            PriorityQueue<Candidate, double> candidates = new PriorityQueue<Candidate, double>(comparer);
            Candidate first = new Candidate();
            first.Path = BuildPath(root, goal, null, 0, default(TEdge), successors);
            first.SidetrackIndex = -1;
            double shortestWeight = first.Path.Weight;
            candidates.Enqueue(first, first.Path.Weight);

            Candidate candidate;
            double weight;
            while (ComputedShortestPathCount < ShortestPathCount && candidates.TryDequeue(out candidate, out weight))
            {
                ThrowIfCancellationRequested();
                if (ShortestPathsOnly && DistanceRelaxer.Compare(weight, shortestWeight) > 0)
                    break;
                if (!candidate.Path.HasCycles())
                    AddComputedShortestPath(candidate.Path);

                List<TVertex> vertices = new List<TVertex>(candidate.Path.Vertices);
                for (int k = candidate.SidetrackIndex + 1; k < vertices.Count - 1; ++k)
                {
                    TVertex v = vertices[k];
                    TEdge treeEdge;
                    bool hasTreeEdge = successors.TryGetValue(v, out treeEdge);
                    foreach (TEdge e in VisitedGraph.OutEdges(v))
                    {
                        if (hasTreeEdge && e.Equals(treeEdge))
                            continue;
                        TVertex w = VisitedGraph.Opposite(e, v);
                        // w must reach the goal, and must not close a loop in the kept part.
                        int at = vertices.IndexOf(w);
                        if (!settled.Contains(w) || (at >= 0 && at <= k))
                            continue;
                        Candidate child = new Candidate();
                        child.Path = BuildPath(root, goal, candidate.Path, k, e, successors);
                        child.SidetrackIndex = k;
                        candidates.Enqueue(child, child.Path.Weight);
                    }
                }
            }
        }

        /// <summary>
        /// The first count edges of parent, then the sidetrack edge (unless parent is null), then
        /// the tree edges on to the goal.
        /// </summary>
        private Path<TVertex, TEdge> BuildPath(TVertex root, TVertex goal, Path<TVertex, TEdge> parent,
                                               int count, TEdge sidetrack, Dictionary<TVertex, TEdge> successors)
        {
            Path<TVertex, TEdge> path = new Path<TVertex, TEdge>(root, edgeWeights);
            if (parent != null)
            {
                for (int i = 0; i < count; ++i)
                    path.Add(parent[i]);
                path.Add(sidetrack);
            }
            TVertex v = path.Target;
            TEdge e;
            while (!v.Equals(goal) && successors.TryGetValue(v, out e))
            {
                path.Add(e);
                v = path.Target;
            }
            return path;
        }
    }
}
