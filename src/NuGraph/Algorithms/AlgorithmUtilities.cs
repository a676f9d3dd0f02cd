/*
 * Static helpers that put the graph algorithm classes behind single calls. Each one builds an
 * algorithm over the given graph, attaches an observer or output map where it needs one, runs
 * Compute and returns the count, map or list it produced. Results go out through dictionaries and
 * lists the caller supplies, and these are cleared or overwritten first. MakeReversalMap works
 * differently: it numbers vertices with CreateVertexIndexer, then merges two sorted copies of the
 * edge list to pair each edge with an edge running the opposite way. ComputePredecessorCost reads
 * a predecessor map of the kind the shortest-path and spanning-tree helpers fill.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Algorithms.Connectivity;
using i2.Notebook.NuGraph.Algorithms.Observers;
using i2.Notebook.NuGraph.Algorithms.Search;
using i2.Notebook.NuGraph.Algorithms.ShortestPath;
using i2.Notebook.NuGraph.Algorithms.TopologicalSort;
using i2.Notebook.NuGraph.Algorithms.MinimumSpanningTree;

namespace i2.Notebook.NuGraph.Algorithms
{
    public static class AlgorithmUtilities
    {
        /// <summary>
        /// Returns a new dictionary that maps every key to the same value. If TValue is a reference
        /// type, all keys share one instance.
        /// </summary>
        public static Dictionary<TKey, TValue> CreateDictionary<TKey, TValue>(IEnumerable<TKey> keys, TValue value)
        {
            Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();
            InitialiseDictionary(dict, keys, value);
            return dict;
        }

        public static void InitialiseDictionary<TKey, TValue>(IDictionary<TKey, TValue> dict, IEnumerable<TKey> keys, TValue value)
        {
            // Clearing first means keys left over from an earlier use do not survive. A key that
            // appears twice in keys is simply written again.
            dict.Clear();
            foreach (TKey key in keys)
                dict[key] = value;
        }

        /// <summary>
        /// Numbers the vertices 0, 1, 2 and so on in the order g.Vertices enumerates them. The
        /// returned delegate closes over this map, so the numbers reflect the graph as it was at
        /// this call.
        /// </summary>
        public static Func<TVertex, int> CreateVertexIndexer<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            PropertyMap<TVertex, int> vertexIndex = new PropertyMap<TVertex, int>(g.VertexCount);
            int i = 0;
            foreach (TVertex v in g.Vertices)
                vertexIndex[v] = i++;
            return delegate(TVertex v) { return vertexIndex[v]; };
        }

        /// <summary>
        /// Pairs each edge with an edge whose source and target are swapped and records both
        /// directions in reversalMap. A self-loop matches itself and is left out of the map. Edges
        /// taken off a list without a match are returned. Example with vertex indices: a 0→1, b
        /// 1→0, c 2→0. The first step pairs a with b. Later c (key 2,0 in the first list) meets c
        /// (key 0,2 in the second list), and since 0 &lt; 2, c is returned unpaired.
        /// </summary>
        public static List<TEdge> MakeReversalMap<TGraph, TVertex, TEdge>(TGraph g, out PropertyMap<TEdge, TEdge> reversalMap)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            reversalMap = new PropertyMap<TEdge, TEdge>(g.EdgeCount);

            // Integer indices give both comparers a total order on vertices, so matching keys sit
            // side by side in the two sorted lists.
            Func<TVertex, int> vertexIndex = CreateVertexIndexer<TGraph, TVertex, TEdge>(g);

            // Orders edges by (source index, target index).
            FunctionalComparer<TEdge> comparer1 = new FunctionalComparer<TEdge>(
                delegate(TEdge e1, TEdge e2)
                {
                    int result = 0;
                    int s1 = vertexIndex(g.Source(e1));
                    int s2 = vertexIndex(g.Source(e2));
                    if (s1 < s2) result = -1;
                    else if (s1 > s2) result = 1;
                    else
                    {
                        int t1 = vertexIndex(g.Target(e1));
                        int t2 = vertexIndex(g.Target(e2));
                        if (t1 < t2) result = -1;
                        else if (t1 > t2) result = 1;
                    }
                    return result;
                });

            List<TEdge> edges1 = new List<TEdge>(g.Edges);
            edges1.Sort(comparer1);

            // Orders edges by (target index, source index). An edge's reverse partner therefore
            // has the same key here as the edge has in the first list.
            FunctionalComparer<TEdge> comparer2 = new FunctionalComparer<TEdge>(
                delegate(TEdge e1, TEdge e2)
                {
                    int result = 0;
                    int t1 = vertexIndex(g.Target(e1));
                    int t2 = vertexIndex(g.Target(e2));
                    if (t1 < t2) result = -1;
                    else if (t1 > t2) result = 1;
                    else
                    {
                        int s1 = vertexIndex(g.Source(e1));
                        int s2 = vertexIndex(g.Source(e2));
                        if (s1 < s2) result = -1;
                        else if (s1 > s2) result = 1;
                    }
                    return result;
                });

            List<TEdge> edges2 = new List<TEdge>(edges1);
            edges2.Reverse();
            edges2.Sort(comparer2);

            // Reversing puts the smallest key at the end, so each step removes from the tail of a
            // List and nothing is shifted.
            edges1.Reverse();
            edges2.Reverse();

            // Collects edges that were removed from either list because they were unmatched at
            // their turn; an edge unmatched in both lists is collected once.
            List<TEdge> selfEdges = new List<TEdge>();
            HashSet<TEdge> unmatchedEdges = new HashSet<TEdge>();

            // Acts as a merge of two ascending sequences and stops as soon as either list is
            // empty.
            while (edges1.Count > 0 && edges2.Count > 0)
            {
                TEdge edge1 = edges1[edges1.Count - 1], edge2 = edges2[edges2.Count - 1];
                // An edge already paired from the other list is skipped when it reaches the head
                // of this list.
                if (reversalMap.ContainsKey(edge1))
                    edges1.RemoveAt(edges1.Count - 1);
                else if (reversalMap.ContainsKey(edge2))
                    edges2.RemoveAt(edges2.Count - 1);
                else
                {
                    // Compares edge2's (target, source) with edge1's (source, target). If the keys
                    // are equal the edges are reverses of each other. Otherwise the smaller key
                    // cannot match anything further along the other list, so that edge is removed
                    // and collected.
                    if (g.Target(edge2).Equals(g.Source(edge1)))
                    {
                        if (g.Source(edge2).Equals(g.Target(edge1)))
                        {
                            edges1.RemoveAt(edges1.Count - 1);
                            edges2.RemoveAt(edges2.Count - 1);

                            // A self-loop compared with itself satisfies both equality tests. It
                            // is consumed from both lists but never mapped to itself.
                            if (!edge1.Equals(edge2))
                            {
                                reversalMap[edge1] = edge2;
                                reversalMap[edge2] = edge1;
                            }
                        }
                        else if (vertexIndex(g.Source(edge2)) < vertexIndex(g.Target(edge1)))
                        {
                            edges2.RemoveAt(edges2.Count - 1);
                            if (unmatchedEdges.Add(edge2))
                                selfEdges.Add(edge2);
                        }
                        else
                        {
                            edges1.RemoveAt(edges1.Count - 1);
                            if (unmatchedEdges.Add(edge1))
                                selfEdges.Add(edge1);
                        }
                    }
                    else if (vertexIndex(g.Target(edge2)) < vertexIndex(g.Source(edge1)))
                    {
                        edges2.RemoveAt(edges2.Count - 1);
                        if (unmatchedEdges.Add(edge2))
                            selfEdges.Add(edge2);
                    }
                    else
                    {
                        edges1.RemoveAt(edges1.Count - 1);
                        if (unmatchedEdges.Add(edge1))
                            selfEdges.Add(edge1);
                    }
                }
            }

            return selfEdges;
        }

        /// <summary>
        /// Detects a cycle in a directed graph by watching for a back edge during one depth-first
        /// search.
        /// </summary>
        private sealed class DagTester
        {
            /// <summary>
            /// Reset before each search. Any back edge sets it to false.
            /// </summary>
            bool isDag = true;

            public bool IsDag<TGraph, TVertex, TEdge>(TGraph g)
                where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
                where TEdge : IEdge<TVertex>
            {
                DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> dfs = new DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(g);
                try
                {
                    // The handler must be attached before Compute, otherwise back edges raised
                    // during the search would not be seen.
                    dfs.BackEdge += dfs_BackEdge<TVertex, TEdge>;
                    this.isDag = true;
                    dfs.Compute();
                    return isDag;
                }
                finally
                {
                    // Detached in finally so the handler is removed even if Compute throws.
                    dfs.BackEdge -= dfs_BackEdge<TVertex, TEdge>;
                }
            }

            void dfs_BackEdge<TVertex, TEdge>(TVertex sourceVertex, TEdge edge)
                where TEdge : IEdge<TVertex>
            {
                isDag = false;
            }
        }

        /// <summary>
        /// A new tester for each call keeps the isDag flag from being shared between calls.
        /// </summary>
        public static bool IsDirectedAcyclicGraph<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            if (g == null)
                throw new ArgumentNullException("g");
            return new DagTester().IsDag<TGraph, TVertex, TEdge>(g);
        }

        public static bool IsConnected<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> cca =
                new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g);
            cca.Compute();
            // True only when the algorithm reports exactly one component.
            return cca.ComponentCount == 1;
        }

        public static int ConnectedComponents<TGraph, TVertex, TEdge>(TGraph g, IDictionary<TVertex, int> components)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> cca =
                new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, components);
            cca.Compute();
            return cca.ComponentCount;
        }

        /// <summary>
        /// Same as the overload above, but the search is run from startVertex through
        /// Compute(startVertex).
        /// </summary>
        public static int ConnectedComponents<TGraph, TVertex, TEdge>(TGraph g, TVertex startVertex, IDictionary<TVertex, int> components)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> cca =
                new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, components);
            cca.Compute(startVertex);
            return cca.ComponentCount;
        }

        /// <summary>
        /// Builds one new graph from componentFactory for each component. It then adds each vertex,
        /// and each edge, to the graph whose list position equals its component number, so the
        /// numbers must run from 0 to componentCount - 1.
        /// </summary>
        public static List<TComponent> ConnectedComponents<TGraph, TVertex, TEdge, TComponent>(TGraph visitedGraph, GraphFactory<TComponent, TVertex, TEdge> componentFactory)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
            where TComponent : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
        {
            Dictionary<TVertex, int> components = new Dictionary<TVertex, int>();

            int componentCount = AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge>(visitedGraph, components);
            List<TComponent> subGraphs = new List<TComponent>(componentCount);
            for (int i = 0; i < componentCount; ++i)
                subGraphs.Add(componentFactory());

            foreach(TVertex vertex in visitedGraph.Vertices)
            {
                int componentIndex = components[vertex];
                TComponent subGraph = subGraphs[componentIndex];
                subGraph.AddVertex(vertex);
            }

            foreach (TEdge edge in GraphUtilities.GetEdges<TGraph, TVertex, TEdge>(visitedGraph))
            {
                // An edge is placed by the component of Vertex1 alone. In an undirected
                // connected-components split, both endpoints carry the same number.
                int componentIndex = components[edge.Vertex1];
                subGraphs[componentIndex].AddEdge(edge);
            }
            return subGraphs;
        }

        public static int BiconnectedComponents<TGraph, TVertex, TEdge>(TGraph g, IDictionary<TEdge, int> edgeComponents, IDictionary<TVertex, int> vertexComponents)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge> bca =
                new BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, edgeComponents, vertexComponents);
            bca.Compute();
            return bca.ComponentCount;
        }

        public static int BiconnectedComponents<TGraph, TVertex, TEdge>(TGraph g, IDictionary<TEdge, int> edgeComponents, IDictionary<TVertex, int> vertexComponents, IList<TVertex> articulationPoints)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            int components = BiconnectedComponents<TGraph, TVertex, TEdge>(g, edgeComponents, vertexComponents);

            // The list is emptied first, so it holds only this run's results. A vertex whose
            // component value is -1 is taken as an articulation point, and every vertex must have
            // an entry in vertexComponents.
            articulationPoints.Clear();
            foreach (TVertex v in g.Vertices)
                if (vertexComponents[v] == -1)
                    articulationPoints.Add(v);

            return components;
        }

        public static int StronglyConnectedComponents<TGraph, TVertex, TEdge>(TGraph g, IDictionary<TVertex, int> components)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            StronglyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> scca =
                new StronglyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, components);
            scca.Compute();
            return scca.ComponentCount;
        }

        public static int WeaklyConnectedComponents<TGraph, TVertex, TEdge>(TGraph g, IDictionary<TVertex, int> components)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            WeaklyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> wcca =
                new WeaklyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, components);
            wcca.Compute();
            return wcca.ComponentCount;
        }

        public static void DijkstraShortestPath<TGraph, TVertex, TEdge>(TGraph g, TVertex startVertex, Func<TEdge, double> weights, Dictionary<TVertex, TEdge> predecessors, IDictionary<TVertex, double> distances)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            DijkstraShortestPathAlgorithm<TGraph, TVertex, TEdge> dijkstra =
                new DijkstraShortestPathAlgorithm<TGraph, TVertex, TEdge>(g, weights);
            VertexPredecessorRecorderObserver<TVertex, TEdge> predecessorObserver =
                new VertexPredecessorRecorderObserver<TVertex, TEdge>(predecessors);
            // The observer writes predecessors while the search runs. Disposing the value returned
            // by Attach ends the recording after Compute.
            using (predecessorObserver.Attach(dijkstra))
                dijkstra.Compute(startVertex);

            // Distances are copied for every vertex of g from the algorithm's own map into the
            // caller's dictionary.
            distances.Clear();
            foreach (TVertex v in g.Vertices)
                distances[v] = dijkstra.Distances[v];
        }

        public static IList<TEdge> PrimMinimumSpanningTree<TGraph, TVertex, TEdge>(TGraph g, Func<TEdge, double> edgeWeights)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Starts the tree from whichever vertex GraphUtilities.FirstVertex returns.
            TVertex startVertex = GraphUtilities.FirstVertex<TVertex, TEdge>(g);
            return PrimMinimumSpanningTree<TGraph, TVertex, TEdge>(g, startVertex, edgeWeights);
        }

        public static IList<TEdge> PrimMinimumSpanningTree<TGraph, TVertex, TEdge>(TGraph g, TVertex startVertex, Func<TEdge, double> edgeWeights)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            PrimMinimumSpanningTreeAlgorithm<TGraph, TVertex, TEdge> pmstAlgo =
                new PrimMinimumSpanningTreeAlgorithm<TGraph, TVertex, TEdge>(g, edgeWeights);
            Dictionary<TVertex, TEdge> predecessorMap = new Dictionary<TVertex, TEdge>(g.VertexCount);
            VertexPredecessorRecorderObserver<TVertex, TEdge> predObserver =
                new VertexPredecessorRecorderObserver<TVertex, TEdge>(predecessorMap);
            // The tree edges are the predecessor edges recorded for the vertices the algorithm
            // reached, one per vertex, with none for startVertex. Dictionary value order is
            // unspecified, so the list has no particular order.
            using (predObserver.Attach(pmstAlgo)) pmstAlgo.Compute(startVertex);

            // Create MST edges.
            List<TEdge> mstEdges = new List<TEdge>(predecessorMap.Values);
            return mstEdges;
        }

        public static IList<TVertex> TopologicalSort<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            List<TVertex> vertices = new List<TVertex>(g.VertexCount);
            TopologicalSort<TGraph, TVertex, TEdge>(g, vertices);
            return vertices;
        }

        /// <summary>
        /// The caller's list receives the order, and the list is filled by
        /// TopologicalSortAlgorithm.Compute.
        /// </summary>
        public static void TopologicalSort<TGraph, TVertex, TEdge>(TGraph g, IList<TVertex> vertices)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            TopologicalSortAlgorithm<TGraph, TVertex, TEdge> tsa =
                new TopologicalSortAlgorithm<TGraph, TVertex, TEdge>(g);
            tsa.Compute(vertices);
        }

        public static IList<TVertex> SourceFirstTopologicalSort<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            List<TVertex> vertices = new List<TVertex>(g.VertexCount);
            SourceFirstTopologicalSort<TGraph, TVertex, TEdge>(g, vertices);
            return vertices;
        }

        /// <summary>
        /// Same shape as TopologicalSort, but it uses SourceFirstTopologicalSortAlgorithm to fill
        /// the list.
        /// </summary>
        public static void SourceFirstTopologicalSort<TGraph, TVertex, TEdge>(TGraph g, IList<TVertex> vertices)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            SourceFirstTopologicalSortAlgorithm<TGraph, TVertex, TEdge> tsa =
                new SourceFirstTopologicalSortAlgorithm<TGraph, TVertex, TEdge>(g);
            tsa.Compute(vertices);
        }

        /// <summary>
        /// Sums edge costs along the predecessor chain that ends at target. Example: predecessors
        /// {C: e2 (B–C), B: e1 (A–B)} with costs e1 = 2 and e2 = 3. Starting from C this gives 3 +
        /// 2 = 5, then stops because A has no entry. A target with no predecessor gives 0.
        /// </summary>
        public static double ComputePredecessorCost<TVertex, TEdge>(IDictionary<TVertex, TEdge> predecessors, IDictionary<TEdge, double> edgeCosts, TVertex target)
            where TEdge : IEdge<TVertex>
        {
            if (predecessors == null)
                throw new ArgumentNullException("predecessors");
            if (edgeCosts == null)
                throw new ArgumentNullException("edgeCosts");

            double result = 0;
            TEdge edge;
            // Each step moves to the other endpoint of the edge just followed. Every edge on the
            // chain must have an entry in edgeCosts.
            for (TVertex current = target; predecessors.TryGetValue(current, out edge); current = GraphUtilities.Opposite<TVertex, TEdge>(edge, current))
                result += edgeCosts[edge];
            return result;
        }
    }
}
