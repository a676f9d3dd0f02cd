/*
 * Provides static entry points for common graph algorithms, mostly thin wrappers that build the
 * matching algorithm object, run Compute and copy its results into caller-supplied dictionaries or
 * lists. Several methods share a result through a caller-owned map: predecessor maps filled during
 * Dijkstra or Prim runs can later be summed by ComputePredecessorCost, and component maps from the
 * connected-components overloads feed the overload that splits a graph into subgraphs.
 * MakeReversalMap is the one method with real logic of its own. It sorts the edge list two ways
 * using CreateVertexIndexer and then merges the two sorted lists to pair each edge with its exact
 * reverse.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.MinimumSpanningTree;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Observers;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Search;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.ShortestPath;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.TopologicalSort;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms
{
    /// <summary>
    /// Static class with methods that represent common algorithms on
    /// directed and undirected graphs.
    /// </summary>
    public static class AlgorithmUtilities
    {
        /// <summary>
        /// Create a new dictionary, initializing it with a set of keys and
        /// using a single value for all values.
        /// </summary>
        /// <typeparam name="TKey">Type of keys in dictionary.</typeparam>
        /// <typeparam name="TValue">Type of values stored in dictionary.</typeparam>
        /// <param name="keys">Set of keys.</param>
        /// <param name="value">Value to store in dictionary for each key.</param>
        /// <returns>New dictionary.</returns>
        public static Dictionary<TKey, TValue> CreateDictionary<TKey, TValue>(IEnumerable<TKey> keys, TValue value)
        {
            // Filling goes through InitialiseDictionary, so duplicate keys in the sequence
            // collapse to a single entry.
            Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
            InitialiseDictionary(dictionary, keys, value);
            return dictionary;
        }

        /// <summary>
        /// Initialize a dictionary object, using all keys in a sequence
        /// and setting all values to a single constant.
        /// All existing elements in the dictionary are removed.
        /// </summary>
        /// <param name="dict">Dictionary to initialize.</param>
        /// <param name="keys">Set of keys.</param>
        /// <param name="value">Value to store in dictionary for each key.</param>
        public static void InitialiseDictionary<TKey, TValue>(
            IDictionary<TKey, TValue> dict, IEnumerable<TKey> keys, TValue value)
        {
            // The dictionary is cleared before filling, so entries left from an earlier use never
            // survive. An empty key sequence leaves it empty.
            dict.Clear();
            foreach (TKey key in keys)
            {
                // Update the value if the key already exists, otherwise adds the key
                dict[key] = value;
            }
        }

        /// <summary>
        /// Create a new vertex indexer based on a dictionary that stores each vertex's sequence position.
        /// Provided that the sequence of vertices will not be changed, this method allows
        /// for faster lookup of the index of each vertex.
        /// </summary>
        /// <typeparam name="TGraph">The type of graph</typeparam>
        /// <typeparam name="TVertex">The vertex type</typeparam>
        /// <typeparam name="TEdge">The edge type</typeparam>
        /// <param name="g">The graph whose vertices to index</param>
        /// <returns>A vertex-to-index function</returns>
        public static Func<TVertex, int> CreateVertexIndexer<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // The capacity is presized to the vertex count so that filling the map does not
            // trigger a rehash.
            Dictionary<TVertex, int> vertexIndex = new Dictionary<TVertex, int>(g.VertexCount);
            // Indexes follow the enumeration order of g.Vertices, starting at 0. If a vertex is
            // enumerated twice, its later position overwrites the earlier one.
            int index = 0;
            foreach (TVertex v in g.Vertices)
                vertexIndex[v] = index++;
            // The delegate captures the dictionary, so vertices added to the graph later have no
            // index and throw KeyNotFoundException when looked up.
            return delegate(TVertex v) { return vertexIndex[v]; };
        }

        /// <summary>
        /// Analyzes a graph's edge list to detect pairs of parallel edges that point in opposite
        /// directions.  Such pairs are generally found in graphs that conceptually represent bidirectional
        /// paths, so graphs that have been created by mirroring an undirected graph will exhibit
        /// many such pairs.  This method makes a map that associates each edge with its reversed counterpart,
        /// if there is one, and returns the remaining edges.
        /// </summary>
        /// <typeparam name="TGraph">The type of the graph being examined.</typeparam>
        /// <typeparam name="TVertex">The graph's vertex type.</typeparam>
        /// <typeparam name="TEdge">The graph's edge type.</typeparam>
        /// <param name="g">The graph whose edges are being paired.</param>
        /// <param name="reversalMap">On output, maps each of the edges that pointed in
        /// opposite directions to its reversed counterpart.</param>
        /// <returns>A list of the edges that do not directly oppose any other edge.</returns>
        public static List<TEdge> MakeReversalMap<TGraph, TVertex, TEdge>(TGraph g, out Dictionary<TEdge, TEdge> reversalMap)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Each pair is stored in both directions, so the map holds two entries per matched
            // pair and EdgeCount entries at most.
            reversalMap = new Dictionary<TEdge, TEdge>(g.EdgeCount);
            // Both comparers and the tie-breaking branches below rank vertices by this enumeration
            // index rather than by vertex equality.
            Func<TVertex, int> vertexIndex = CreateVertexIndexer<TGraph, TVertex, TEdge>(g);
            // Despite its name, this comparer orders edges by source index first and then by
            // target index.
            NgFunctionalComparer<TEdge> lessThanTargetThenSource =
                new NgFunctionalComparer<TEdge>(delegate(TEdge e1, TEdge e2)
                {
                    int rval = 0;
                    int v1 = vertexIndex(g.Source(e1));
                    int v2 = vertexIndex(g.Source(e2));
                    if (v1 < v2)
                        rval = -1;
                    else if (v1 > v2)
                        rval = 1;
                    else
                    {
                        int v3 = vertexIndex(g.Target(e1));
                        int v4 = vertexIndex(g.Target(e2));
                        if (v3 < v4)
                            rval = -1;
                        else if (v3 > v4)
                            rval = 1;
                    }
                    return rval;
                });
            // After this sort, sourceEdges is ascending by (source, target). For example, with
            // A=0, B=1, C=2 and edges e1 A->B, e2 B->A, e3 B->C, the order is e1, e2, e3.
            var sourceEdges = new List<TEdge>(g.Edges);
            sourceEdges.Sort(lessThanTargetThenSource);
            // Despite its name, this comparer orders edges by target index first and then by
            // source index. That key is the one the reverse of an edge from sourceEdges would
            // have.
            NgFunctionalComparer<TEdge> lessThanSourceThenTarget =
                new NgFunctionalComparer<TEdge>(delegate(TEdge e1, TEdge e2)
                {
                    int rval = 0;
                    int v1 = vertexIndex(g.Target(e1));
                    int v2 = vertexIndex(g.Target(e2));
                    if (v1 < v2)
                        rval = -1;
                    else if (v1 > v2)
                        rval = 1;
                    else
                    {
                        int v3 = vertexIndex(g.Source(e1));
                        int v4 = vertexIndex(g.Source(e2));
                        if (v3 < v4)
                            rval = -1;
                        else if (v3 > v4)
                            rval = 1;
                    }
                    return rval;
                });
            // targetEdges starts from the same edges and is then sorted by (target, source). With
            // the example edges, the order is e2 (0,1), e1 (1,0), e3 (2,1).
            var targetEdges = new List<TEdge>(sourceEdges);
            targetEdges.Reverse();
            targetEdges.Sort(lessThanSourceThenTarget);
            // Both lists are reversed so that their smallest key sits at the end. RemoveAt on the
            // last element avoids shifting the list on every step.
            sourceEdges.Reverse();
            targetEdges.Reverse();
            // Walk both lists in parallel until either is exhausted.
            // If a current element matches, record the correspondence and remove both,
            // otherwise update whichever one is 'behind'.
            var nonReversedEdges = new List<TEdge>();
            var unmatchedEdges = new HashSet<TEdge>();
            // Each step removes one edge from at least one list, so the loop ends. It stops as
            // soon as either list runs out, and edges still left in the other list are not
            // examined.
            while (sourceEdges.Count > 0 && targetEdges.Count > 0)
            {
                // sourceEdge is the smallest remaining edge by (source, target), and targetEdge is
                // the smallest remaining edge by (target, source).
                TEdge sourceEdge = sourceEdges[sourceEdges.Count - 1];
                TEdge targetEdge = targetEdges[targetEdges.Count - 1];
                // Every paired edge also sits in the other list. Once it is in the map, that
                // second copy is discarded here instead of being matched again.
                if (reversalMap.ContainsKey(sourceEdge))
                {
                    sourceEdges.RemoveAt(sourceEdges.Count - 1);
                }
                else if (reversalMap.ContainsKey(targetEdge))
                {
                    targetEdges.RemoveAt(targetEdges.Count - 1);
                }
                else
                {
                    // Equal keys mean targetEdge ends where sourceEdge starts, so targetEdge could
                    // be the reverse of sourceEdge.
                    TVertex sourceTarget = g.Target(targetEdge);
                    // With the example, the first step has sourceEdge e1 A->B and targetEdge e2
                    // B->A. Target(e2)=A equals Source(e1)=A, and Source(e2)=B equals
                    // Target(e1)=B, so e1 and e2 are paired.
                    if (sourceTarget.Equals(g.Source(sourceEdge)))
                    {
                        // The source edge points opposite to the target edge.
                        if (g.Source(targetEdge).Equals(g.Target(sourceEdge)))
                        {
                            // ... and in fact the target edge is precisely the reverse of the source edge.
                            sourceEdges.RemoveAt(sourceEdges.Count - 1);
                            // Both edges are removed even for a self-loop that matched itself.
                            // That edge then ends up neither in the map nor in the returned list.
                            targetEdges.RemoveAt(targetEdges.Count - 1);
                            // Self edge will result in source and target edge being the same instance.
                            // The self-edge should not be added to the reversal map to prevent a corrupted cycle.
                            if (!sourceEdge.Equals(targetEdge))
                            {
                                // After this, the copies of e1 and e2 left in the other list are
                                // dropped by the ContainsKey checks. The example then reaches e3
                                // against e3: Target C (2) is not less than Source B (1), so e3 is
                                // returned as non-reversed.
                                reversalMap[sourceEdge] = targetEdge;
                                reversalMap[targetEdge] = sourceEdge;
                            }
                        }
                        else if (vertexIndex(g.Source(targetEdge)) < vertexIndex(g.Target(sourceEdge)))
                        {
                            // ... but the target edge's target lies before the source edge's source; 
                            // the source edge has no opposing partner.  Update the target edge.
                            targetEdges.RemoveAt(targetEdges.Count - 1);
                            // With targetEdge p->x and sourceEdge x->q where p is before q, a
                            // partner x->p would have sorted ahead of x->q in sourceEdges. Because
                            // no such edge remains there, targetEdge is unmatched.
                            if (unmatchedEdges.Add(targetEdge))
                                nonReversedEdges.Add(targetEdge);
                        }
                        else
                        {
                            // ... and neither one has a reverse because the target edge's target lies after
                            // the source edge's source.  Update the source edge.
                            sourceEdges.RemoveAt(sourceEdges.Count - 1);
                            // Here q is before p, so a partner q->x would have sorted ahead of
                            // p->x in targetEdges. Because no such edge remains there, sourceEdge
                            // is unmatched.
                            if (unmatchedEdges.Add(sourceEdge))
                                nonReversedEdges.Add(sourceEdge);
                        }
                    }
                    else if (vertexIndex(g.Target(targetEdge)) < vertexIndex(g.Source(sourceEdge)))
                    {
                        // The source edge does not point opposite to the target edge;
                        // ... and the target edge has no opposing partner because its target lies before
                        // the source edge's source.  Update the target edge.
                        targetEdges.RemoveAt(targetEdges.Count - 1);
                        // A source edge starting at this edge's target would have a source index
                        // no larger than the current sourceEdge's, and none remains.
                        if (unmatchedEdges.Add(targetEdge))
                            nonReversedEdges.Add(targetEdge);
                    }
                    else
                    {
                        // ... and the source edge has no opposing partner because its target lies
                        // after the target edge's source.  Update the source edge.
                        sourceEdges.RemoveAt(sourceEdges.Count - 1);
                        // By the same ordering argument, no remaining target edge ends at this
                        // edge's source.
                        if (unmatchedEdges.Add(sourceEdge))
                            nonReversedEdges.Add(sourceEdge);
                    }
                }
            }
            // Only edges dropped as unmatched are collected here. Paired edges appear only in
            // reversalMap.
            return nonReversedEdges;
        }

        /// <summary>
        /// Test whether a directed graph is a DAG (directed, acyclic graph).
        /// </summary>
        /// <typeparam name="TGraph">The type of graph to test.</typeparam>
        /// <typeparam name="TVertex">The type of this graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
        /// <param name="g">The directed graph to test.</param>
        /// <returns>true if the graph is a DAG; false otherwise.</returns>
        public static bool IsDirectedAcyclicGraph<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // The null check happens before any algorithm object is built, so a null graph fails
            // with the parameter name "g".
            if (g == null)
                throw new ArgumentNullException("g");

            // A fresh tester is created for each call because the isDag flag it holds is shared by
            // IsDag and the observer.
            DagTester tester = new DagTester();

            return tester.IsDag<TGraph, TVertex, TEdge>(g);
        }

        /// <summary>
        /// Implements a simple DAG tester that uses DFS to determine
        /// whether a graph is a DAG.
        /// </summary>
        private sealed class DagTester
        {
            /// <summary>
            /// Determine whether a directed graph is a DAG.
            /// </summary>
            /// <typeparam name="TGraph">The graph type to test.</typeparam>
            /// <typeparam name="TVertex">The type of the graph's vertices.</typeparam>
            /// <typeparam name="TEdge">The type of the graph's edges.</typeparam>
            /// <param name="g">The graph to test.</param>
            /// <returns>true if the graph is a DAG; false otherwise.</returns>
            public bool IsDag<TGraph, TVertex, TEdge>(TGraph g)
                where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
                where TEdge : IEdge<TVertex>
            {
                // The delegate is kept in a local so that the same instance can be both added and
                // removed. Type arguments for the generic method are inferred from the delegate
                // type.
                VertexEdgeAction<TVertex, TEdge> findBackEdge = this.dfs_BackEdge;
                DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge> algo =
                    new DepthFirstSearchAlgorithm<TGraph, TVertex, TEdge>(g);
                try
                {
                    // A DFS back edge points to a vertex still on the search stack. That closes a
                    // directed cycle, so any back edge clears the flag.
                    algo.AddBackEdgeObserver(findBackEdge);
                    this.isDag = true;
                    // The flag is reset before Compute, so the result depends only on whether this
                    // run reported a back edge.
                    algo.Compute();
                    return this.isDag;
                }
                finally
                {
                    // The observer is detached in finally so the algorithm object drops its
                    // reference to this tester even if Compute throws.
                    algo.RemoveBackEdgeObserver(findBackEdge);
                }
            }

            /// <summary>
            /// An edge-visiting algorithm delegate method that looks for a back edge.
            /// </summary>
            /// <typeparam name="TVertex">The vertex type of the graph being acted upon.</typeparam>
            /// <typeparam name="TEdge">The edge type of the graph being acted upon.</typeparam>
            /// <param name="sourceVertex">The currently visited vertex in the search.</param>
            /// <param name="edge">The candidate back-edge from the source vertex.</param>
            private void dfs_BackEdge<TVertex, TEdge>(TVertex sourceVertex, TEdge edge)
                where TEdge : IEdge<TVertex>
            {
                // This observer method's registration with the DFS algorithm's BackEdgeEvent
                // indicates that the visited graph contains a back edge and therefore is not a DAG:
                this.isDag = false;
            }

            /// <summary>
            /// This flag starts true and is set false only by dfs_BackEdge during a run.
            /// </summary>
            private bool isDag = true;
        }

        /// <summary>
        /// Determine whether an undirected graph is connected.
        /// </summary>
        /// <typeparam name="TGraph">The type of graph to test.</typeparam>
        /// <typeparam name="TVertex">The type of this graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
        /// <param name="g">The directed or undirected graph to test.</param>
        /// <returns>true if the graph is connected; false otherwise.</returns>
        /// <remarks>
        /// For directed graph, this method only determines whether it is "weakly" connected.
        /// </remarks>
        public static bool IsConnected<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // The component map is not requested here, because only ComponentCount is read after
            // Compute.
            ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> cca =
                new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g);
            cca.Compute();
            // The method returns true only when the algorithm reports exactly one component.
            return cca.ComponentCount == 1;
        }

        /// <summary>
        /// Per-vertex component numbers are written into the caller's dictionary, and the component
        /// count is returned.
        /// </summary>
        public static int ConnectedComponents<TGraph, TVertex, TEdge>(
            TGraph g, IDictionary<TVertex, int> components)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> cca =
                new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, components);
            cca.Compute();
            return cca.ComponentCount;
        }

        /// <summary>
        /// This overload starts the computation at startVertex and reports ComponentCount from that
        /// run.
        /// </summary>
        public static int ConnectedComponents<TGraph, TVertex, TEdge>(
            TGraph g, TVertex startVertex, IDictionary<TVertex, int> components)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> cca =
                new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, components);
            cca.Compute(startVertex);
            return cca.ComponentCount;
        }

        /// <summary>
        /// This method splits visitedGraph into one new graph per component number in componentMap.
        /// Every vertex of the graph must have an entry in the map, or the lookups throw
        /// KeyNotFoundException.
        /// </summary>
        public static List<TComponent> ConnectedComponents<TGraph, TVertex, TEdge, TComponent>(
            TGraph visitedGraph, IDictionary<TVertex, int> componentMap,
            IGraphFactory<TComponent, TVertex, TEdge> componentFactory)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
            where TComponent : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
        {
            // The number of components is taken as the largest component number plus one, so the
            // numbers must be non-negative. For example, the values {0, 2, 1} give 3 components.
            // An empty map still gives 1.
            int nComponents = 0;
            foreach (KeyValuePair<TVertex, int> mapping in componentMap)
            {
                int component = mapping.Value;
                nComponents = Math.Max(nComponents, component);
            }
            ++nComponents;

            // Precompute component size for faster creation of each component
            int[] vertexCount = new int[nComponents];
            int[] edgeCount = new int[nComponents];

            for (int i = 0; i < nComponents; ++i)
            {
                vertexCount[i] = 0;
                edgeCount[i] = 0;
            }

            // A first pass counts vertices and edges per component, so the factory can presize
            // each subgraph before anything is added.
            foreach (TVertex v in visitedGraph.Vertices)
            {
                int component = componentMap[v];
                ++vertexCount[component];
            }

            // An edge is counted under the component of its Vertex1 only. Both endpoints are
            // therefore expected to share a component.
            foreach (TEdge e in visitedGraph.Edges)
            {
                TVertex v1 = e.Vertex1;
                int component = componentMap[v1];
                ++edgeCount[component];
            }

            List<TComponent> components = new List<TComponent>(nComponents);
            for (int i = 0; i < nComponents; ++i)
            {
                // Component numbers with no vertices still get a graph, created with zero
                // capacity, so list positions match component numbers.
                var component = componentFactory.CreateGraph(vertexCount[i], edgeCount[i]);
                components.Add(component);
            }

            // All vertices are added before any edge, so each subgraph already holds its vertices
            // when its edges are added.
            foreach (TVertex v in visitedGraph.Vertices)
            {
                int component = componentMap[v];
                TComponent subgraph = components[component];
                subgraph.AddVertex(v);
            }

            foreach (TEdge e in visitedGraph.Edges)
            {
                // The same Vertex1 rule as in the counting pass picks the subgraph, so edge counts
                // and added edges agree.
                TVertex v1 = e.Vertex1;
                int component = componentMap[v1];
                components[component].AddEdge(e);
            }

            return components;
        }

        /// <summary>
        /// Component numbers are written per edge and per vertex into the two caller-supplied
        /// dictionaries, and the component count is returned.
        /// </summary>
        public static int BiconnectedComponents<TGraph, TVertex, TEdge>(
            TGraph g, IDictionary<TEdge, int> edgeComponents, IDictionary<TVertex, int> vertexComponents)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge> bca =
                new BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, edgeComponents, vertexComponents);
            bca.Compute();
            return bca.ComponentCount;
        }

        public static int BiconnectedComponents<TGraph, TVertex, TEdge>(
            TGraph g, IDictionary<TEdge, int> edgeComponents, IDictionary<TVertex, int> vertexComponents,
            IList<TVertex> articulationPoints)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // The component computation runs first, because the articulation points are read from
            // the vertexComponents map it fills.
            int count = BiconnectedComponents(g, edgeComponents, vertexComponents);
            // The caller's list is cleared first, so it holds only the articulation points from
            // this run.
            articulationPoints.Clear();
            foreach (TVertex u in g.Vertices)
            {
                // A vertex mapped to -1 is taken as an articulation point. Every vertex of g must
                // have an entry, or the lookup throws.
                if (vertexComponents[u] == -1)
                    articulationPoints.Add(u);
            }
            return count;
        }

        /// <summary>
        /// The caller's dictionary receives each vertex's component number, and the count comes
        /// from the algorithm after Compute.
        /// </summary>
        public static int StronglyConnectedComponents<TGraph, TVertex, TEdge>(
            TGraph g, IDictionary<TVertex, int> components)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            StronglyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> scca =
                new StronglyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, components);
            scca.Compute();
            return scca.ComponentCount;
        }

        /// <summary>
        /// This wraps the weakly connected components algorithm. The local is named scca, but it
        /// holds the weak algorithm.
        /// </summary>
        public static int WeaklyConnectedComponents<TGraph, TVertex, TEdge>(
            TGraph g, IDictionary<TVertex, int> components)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            WeaklyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> scca =
                new WeaklyConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(g, components);
            scca.Compute();
            return scca.ComponentCount;
        }

        /// <summary>
        /// Solve the single-source shortest path problem for a graph with
        /// non-negative cost edges using Dijkstra's algorithm.
        /// </summary>
        /// <typeparam name="TGraph">The type of the input graph.</typeparam>
        /// <typeparam name="TVertex">The type of the graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The type of the graph's edges.</typeparam>
        /// <param name="g">The graph whose shortest paths are desired.</param>
        /// <param name="startVertex">The vertex from which path lengths are to be computed.</param>
        /// <param name="weights">The cost of each edge in the graph.</param>
        /// <param name="predecessors">On return, a map from each downstream visited vertex 
        /// to its predecessor edge on the shortest path to from startVertex.</param>
        /// <param name="distances">On return, the computed path cost of the shortest path
        /// to each downstream vertex from the starting vertex.</param>
        public static void DijkstraShortestPath<TGraph, TVertex, TEdge>(
            TGraph g, TVertex startVertex, Func<TEdge, double> weights,
            Dictionary<TVertex, TEdge> predecessors, IDictionary<TVertex, double> distances)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Construct the computational algorithm:
            DijkstraShortestPathAlgorithm<TGraph, TVertex, TEdge> alg =
                new DijkstraShortestPathAlgorithm<TGraph, TVertex, TEdge>(g, weights);

            // Attach a predecessor recorder observer:
            VertexPredecessorRecorderObserver<TVertex, TEdge> observer =
                new VertexPredecessorRecorderObserver<TVertex, TEdge>(predecessors);
            // Attach returns an IDisposable, and disposing it at the end of the using block
            // detaches the recorder. The predecessors dictionary keeps what was recorded during
            // Compute.
            using (observer.Attach(alg))
            {
                // Compute!
                alg.Compute(startVertex);
            }

            // Convert the given distances dictionary to match the computed results dictionary:
            distances.Clear();
            // Entries in distances are cleared and then copied for every vertex in g, so
            // alg.Distances must hold an entry for each vertex, including those not reached from
            // startVertex.
            foreach (TVertex v in g.Vertices)
            {
                distances[v] = alg.Distances[v];
            }
        }

        /// <summary>
        /// Solve the minimum spanning tree problem for an undirected graph with
        /// a connected component with non-negative cost edges using Prim's algorithm.
        /// The edge costs would typically be represented by the length of each edge
        /// in its spatial geometry, or possibily by a generic cost function associated
        /// with the edge but yet to be computed.
        /// </summary>
        /// <typeparam name="TGraph">The type of the input graph.</typeparam>
        /// <typeparam name="TVertex">The type of the graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
        /// <param name="g">The weighted, undirected graph to be analyzed.</param>
        /// <param name="edgeWeights">A user-defined delegate or functor that evaluates
        /// each edge and returns its scalar cost.  This value is used to minimize
        /// the computed tree's overall weight.</param>
        /// <returns>The minimum spanning tree, represented as a list of graph edges
        /// comprising the tree.</returns>
        public static IList<TEdge> PrimMinimumSpanningTree<TGraph, TVertex, TEdge>(
            TGraph g, Func<TEdge, double> edgeWeights)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Choose one of the graph's vertices arbitrarily as the MST root:
            TVertex root = GraphUtilities.FirstVertex<TVertex, TEdge>(g);

            // The root is whichever vertex GraphUtilities.FirstVertex returns, so the chosen tree
            // can change with vertex order when edge weights tie.
            return PrimMinimumSpanningTree(g, root, edgeWeights);
        }

        /// <summary>
        /// Solve the minimum spanning tree problem for an undirected graph with
        /// a connected component with non-negative cost edges using Prim's algorithm.
        /// The edge costs would typically be represented by the length of each edge
        /// in its spatial geometry, or possibily by a generic cost function associated
        /// with the edge but yet to be computed.
        /// </summary>
        /// <typeparam name="TGraph">The type of the input graph.</typeparam>
        /// <typeparam name="TVertex">The type of the graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
        /// <param name="g">The weighted, undirected graph to be analyzed.</param>
        /// <param name="startVertex">The user-selected starting (root) vertex for the MST.</param>
        /// <param name="edgeWeights">A user-defined delegate or functor that evaluates
        /// each edge and returns its scalar cost.  This value is used to minimize
        /// the computed tree's overall weight.</param>
        /// <returns>The minimum spanning tree, represented as a list of graph edges
        /// comprising the tree.</returns>
        public static IList<TEdge> PrimMinimumSpanningTree<TGraph, TVertex, TEdge>(
            TGraph g, TVertex startVertex, Func<TEdge, double> edgeWeights)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Construct the algorithm object:
            PrimMinimumSpanningTreeAlgorithm<TGraph, TVertex, TEdge> alg =
                new PrimMinimumSpanningTreeAlgorithm<TGraph, TVertex, TEdge>(g, edgeWeights);

            // Construct a predecessor recorder to which the algorithm object can write:
            Dictionary<TVertex, TEdge> predecessors = new Dictionary<TVertex, TEdge>(g.VertexCount);
            // The predecessor map is local and presized to the vertex count. Each vertex's
            // recorded predecessor edge becomes one tree edge.
            VertexPredecessorRecorderObserver<TVertex, TEdge> vpo =
                new VertexPredecessorRecorderObserver<TVertex, TEdge>(predecessors);

            // Use the recorder to track the algorithm's discoveries:
            using (vpo.Attach(alg))
            {
                // The recorder is detached when the using block ends, so the algorithm keeps no
                // reference to the local map.
                alg.Compute(startVertex);
            }

            // Create a list of edges corresponding to the discovered predecessors' edges.
            List<TEdge> mst = new List<TEdge>(predecessors.Values);

            // Return the minimum spanning tree.
            return mst;
        }

        /// <summary>
        /// Perform a topological sort of a directed graph.
        /// </summary>
        /// <typeparam name="TGraph">The type of the graph to be sorted.</typeparam>
        /// <typeparam name="TVertex">The type of the graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
        /// <param name="g">The directed graph to be sorted.</param>
        /// <returns>A sequential list of the graph's vertices, ordered topologically.</returns>
        public static IList<TVertex> TopologicalSort<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // The list is presized to the vertex count, and the list-filling overload writes the
            // ordering into it.
            List<TVertex> vertices = new List<TVertex>(g.VertexCount);
            TopologicalSort<TGraph, TVertex, TEdge>(g, vertices);
            return vertices;
        }

        /// <summary>
        /// Perform a topological sort of a directed graph.
        /// </summary>
        /// <typeparam name="TGraph">The type of the graph to be sorted.</typeparam>
        /// <typeparam name="TVertex">The type of the graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
        /// <param name="g">The directed graph to be sorted.</param>
        /// <param name="vertices">On return, contains the topologically sorted sequence
        /// of graph vertices.</param>
        public static void TopologicalSort<TGraph, TVertex, TEdge>(
            TGraph g, IList<TVertex> vertices)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Object that performs the topological sort algorithm:
            TopologicalSortAlgorithm<TGraph, TVertex, TEdge> algorithm =
                new TopologicalSortAlgorithm<TGraph, TVertex, TEdge>(g);
            // The sorted vertex sequence is written into the caller's list by the algorithm.
            algorithm.Compute(vertices);
        }

        /// <summary>
        /// Perform a topological sort of a directed graph with all source
        /// vertices preceding their corresponding targets.
        /// </summary>
        /// <typeparam name="TGraph">The type of the graph to be sorted.</typeparam>
        /// <typeparam name="TVertex">The type of the graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
        /// <param name="g">The directed graph to be sorted.</param>
        /// <returns>A sequential list of the graph's vertices, ordered with all source
        /// vertices preceding their corresponding targets.</returns>
        public static IList<TVertex> SourceFirstTopologicalSort<TGraph, TVertex, TEdge>(TGraph g)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // This returns a new list that the list-filling overload below populates.
            List<TVertex> vertices = new List<TVertex>(g.VertexCount);
            SourceFirstTopologicalSort<TGraph, TVertex, TEdge>(g, vertices);
            return vertices;
        }

        /// <summary>
        /// Perform a topological sort of a directed graph with all source
        /// vertices preceding their corresponding targets.
        /// </summary>
        /// <typeparam name="TGraph">The type of the graph to be sorted.</typeparam>
        /// <typeparam name="TVertex">The type of the graph's vertices.</typeparam>
        /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
        /// <param name="g">The directed graph to be sorted.</param>
        /// <param name="vertices">On return, contains the topologically sorted sequence
        /// of graph vertices.</param>
        public static void SourceFirstTopologicalSort<TGraph, TVertex, TEdge>(
            TGraph g, IList<TVertex> vertices)
            where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Object that performs the topological sort algorithm:
            SourceFirstTopologicalSortAlgorithm<TGraph, TVertex, TEdge> algorithm =
                new SourceFirstTopologicalSortAlgorithm<TGraph, TVertex, TEdge>(g);
            // The source-first algorithm fills the caller's list so that each edge's source comes
            // before its target.
            algorithm.Compute(vertices);
        }

        /// <summary>
        /// Assuming that a dictionary of edge costs has been computed and
        /// that a shortest-paths predecessor dictionary has been computed,
        /// this method determines the cumulative cost to reach any vertex
        /// along the independently computed shortest path.
        /// </summary>
        /// <typeparam name="TVertex">The generic graph's vertex type.</typeparam>
        /// <typeparam name="TEdge">The generic graph's edge type.</typeparam>
        /// <param name="predecessors">The predecessors dictionary be read.</param>
        /// <param name="edgeCosts">The edge costs in a dictionary be read.</param>
        /// <param name="target">The vertex at which the target arrival should
        /// be predicted.</param>
        /// <returns>The cumulative predecessor cost to the target.</returns>
        public static double ComputePredecessorCost<TVertex, TEdge>(
            IDictionary<TVertex, TEdge> predecessors,
            IDictionary<TEdge, double> edgeCosts,
            TVertex target)
            where TEdge : IEdge<TVertex>
        {
            // Both dictionaries are checked up front, so a null argument fails before the walk
            // starts.
            if (predecessors == null)
                throw new ArgumentNullException("predecessors");
            if (edgeCosts == null)
                throw new ArgumentNullException("edgeCosts");
            // If target has no predecessor entry, no costs are added and the result is 0.0.
            double totalCost = 0.0;
            TVertex current = target;
            TEdge pred;
            // The walk steps backwards edge by edge until it reaches a vertex with no predecessor
            // entry, which is the search root. The chain must end there, or the loop would not
            // finish.
            while (predecessors.TryGetValue(current, out pred))
            {
                // Every edge on the chain needs a cost entry, or this lookup throws
                // KeyNotFoundException. For example, with C reached by e2 (cost 1.0) and B reached
                // by e1 (cost 2.5), the result for target C is 3.5.
                totalCost += edgeCosts[pred];
                // Taking the endpoint opposite current lets the walk follow undirected predecessor
                // edges, whose Vertex1 and Vertex2 order is arbitrary.
                current = GraphUtilities.Opposite<TVertex, TEdge>(pred, current);
            }
            return totalCost;
        }
    }
}
