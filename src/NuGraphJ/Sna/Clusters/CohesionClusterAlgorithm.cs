using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Sna.Clusters;

namespace i2.Notebook.NuGraphJ.Sna.Clusters
{
    /// <summary>
    /// Locate cohesion-based clusters
    /// </summary>
    /// <typeparam name="TGraph">Interface type of the graph.</typeparam>
    /// <typeparam name="TVertex">Vertex type.</typeparam>
    /// <typeparam name="TEdge">Edge type.</typeparam>
    public class CohesionClusterAlgorithm<TGraph, TVertex, TEdge> : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// When null, every edge weighs 1.0; see GetEdgeWeight.
        /// </summary>
        readonly private Func<TEdge, double> mEdgeWeight;
        private IDictionary<TVertex, double> mVertexCohesions;
        private IDictionary<TEdge, double> mEdgeCohesions;

        private IDictionary<TVertex, int> mVertexCluster;
        private double mMaximumCohesion;
        private int mClusterCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="CohesionClusterAlgorithm{TGraph, TVertex, TEdge}"/> class.
        /// </summary>
        /// <param name="visitedGraph">The visited graph.</param>
        /// <param name="vertexCohesion">The vertex cohesion.</param>
        /// <param name="edgeCohesion">The edge cohesion.</param>
        public CohesionClusterAlgorithm(TGraph visitedGraph, IDictionary<TVertex, double> vertexCohesion, IDictionary<TEdge, double> edgeCohesion)
            : this(visitedGraph, vertexCohesion, edgeCohesion, null, null, NgCancellationToken.None) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CohesionClusterAlgorithm{TGraph, TVertex, TEdge}"/> class.
        /// </summary>
        /// <param name="visitedGraph">The visited graph.</param>
        /// <param name="vertexCohesion">The vertex cohesion.</param>
        /// <param name="edgeCohesion">The edge cohesion.</param>
        /// <param name="vertexCluster">The vertex cluster.</param>
        /// <param name="edgeWeight">The edge weight.</param>
        public CohesionClusterAlgorithm(TGraph visitedGraph,
            IDictionary<TVertex, double> vertexCohesion,
            IDictionary<TEdge, double> edgeCohesion,
            IDictionary<TVertex, int> vertexCluster,
            Func<TEdge, double> edgeWeight)
            : this(visitedGraph, vertexCohesion, edgeCohesion, vertexCluster, edgeWeight, NgCancellationToken.None) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CohesionClusterAlgorithm{TGraph, TVertex, TEdge}"/> class.
        /// </summary>
        /// <param name="visitedGraph">The visited graph.</param>
        /// <param name="vertexCohesion">The vertex cohesion.</param>
        /// <param name="edgeCohesion">The edge cohesion.</param>
        /// <param name="vertexCluster">The vertex cluster.</param>
        /// <param name="edgeWeight">The edge weight.</param>
        /// <param name="cancelToken">The cancel token.</param>
        public CohesionClusterAlgorithm(TGraph visitedGraph,
            IDictionary<TVertex, double> vertexCohesion,
            IDictionary<TEdge, double> edgeCohesion,
            IDictionary<TVertex, int> vertexCluster,
            Func<TEdge, double> edgeWeight,
            NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            // The caller's dictionaries are filled and handed back through the properties, so the
            // caller can read results from its own maps once Compute has run.
            mEdgeWeight = edgeWeight;

            mClusterCount = 0;
            mMaximumCohesion = 0;

            mVertexCohesions = vertexCohesion;
            foreach (TVertex v in visitedGraph.Vertices)
            {
                // Every vertex starts at zero, so later updates can only raise the value with "bt
                // > current".
                mVertexCohesions[v] = 0;
            }
            mEdgeCohesions = edgeCohesion;
            foreach (TEdge e in visitedGraph.Edges)
            {
                mEdgeCohesions[e] = 0;
            }
            mVertexCluster = vertexCluster;
            if (vertexCluster != null)
            {
                foreach (TVertex v in visitedGraph.Vertices)
                {
                    // -1 marks a vertex that ends up in no tight cluster; only tight clusters get
                    // an index from zero up.
                    mVertexCluster[v] = -1;
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="delegate"/> that returns the weight of the specified edge.
        /// </summary>
        public Func<TEdge, double> EdgeWeight
        {
            get { return mEdgeWeight; }
        }

        /// <summary>
        /// <para>Returns a mapping of the vertices in the graph and their cohesions after
        /// this algorithm has completed. The cohesion values reflect the maximum cohesion
        /// of this vertex in all possible clusters of vertices.
        /// </para>
        /// <para>The cohesion values can be used as a degree of association between
        /// a vertex and its cluster.
        /// </para>
        /// </summary>
        public IDictionary<TVertex, double> VertexCohesions
        {
            get { return mVertexCohesions; }
        }

        /// <summary>
        /// <para>Returns a mapping of the edges in the graph and their cohesions
        /// after this algorithm has completed. The cohesion values reflect the maximum
        /// cohesion for this edge that is also an edge of a (vertex) cluster.
        /// </para>
        /// <para>The cohesion values can be used as a degree of association between
        /// a edge and its cluster.
        /// </para>
        /// </summary>
        public IDictionary<TEdge, double> EdgeCohesions
        {
            get { return mEdgeCohesions; }
        }

        /// <summary>
        /// <para>Returns the mapping of vertices to clusters after this algorithm runs.</para>
        /// <para>Returns <b>null</b> if no cluster analysis was requested.</para>
        /// </summary>
        public IDictionary<TVertex, int> VertexCluster
        {
            get { return mVertexCluster; }
        }

        /// <summary>
        /// Returns the maximum cohesion over all identified vertex clusters
        /// </summary>
        public double MaximumCohesion
        {
            get { return mMaximumCohesion; }
        }

        /// <summary>
        /// Returns the number of clusters identified by the algorithm.
        /// </summary>
        public int ClusterCount
        {
            get { return mClusterCount; }
        }

        protected override void InternalCompute()
        {
            ComputeCohesionMaps();
            // Cluster labels are only produced when a cluster map was passed to the constructor;
            // the cohesion maps are always filled.
            if (VertexCluster != null)
            {
                IdentifyCohesionClusters();
            }
        }

        private void ComputeCohesionMaps()
        {

            // find all connected components in the graph
            NgQueue<UGraph<TVertex, TEdge>> subGraphQueue = FindConnectedComponents();

            // One engine is sized for the largest component and reused for every split, which
            // works because each piece of a split is never bigger than the component it came from.
            GlobalMinimumCutEngine gmc = CreateGlobalMinimumCutEngine(subGraphQueue);
            // --------------------------------------------------------
            // the following queue is filled with all subgraphs that
            // have been cut by the minimum cut algorithm. Subgraphs
            // without edges are not queued again.

            while (subGraphQueue.Count > 0)
            {
                UGraph<TVertex, TEdge> comp = subGraphQueue.Dequeue();
                UGraph<TVertex, TEdge> comp1 = null;
                UGraph<TVertex, TEdge> comp2 = null;

                // Each split raises the cohesion of every vertex and edge in comp to at least the
                // cut value. A vertex or edge inside a nested piece is cut again later, so it
                // keeps the highest cut value among all pieces that held it.
                SplitComponent(comp, out comp1, out comp2, gmc);

                // A piece with no edges cannot be cut any further; its vertices keep the cohesion
                // they have so far.
                if (comp1.EdgeCount > 0)
                    subGraphQueue.Enqueue(comp1);
                if (comp2.EdgeCount > 0)
                    subGraphQueue.Enqueue(comp2);
            }
        }

        private GlobalMinimumCutEngine CreateGlobalMinimumCutEngine(NgQueue<UGraph<TVertex, TEdge>> compQueue)
        {
            // --------------------------------------------------------
            // determine the maximum number of nodes and egdes,
            // then preallocate memory for the minimum cut engine.

            int maxNodes = 0;
            int maxEdges = 0;
            foreach (UGraph<TVertex, TEdge> comp in compQueue)
            {
                if (comp.VertexCount > maxNodes)
                    maxNodes = comp.VertexCount;
                if (comp.EdgeCount > maxEdges)
                    maxEdges = comp.EdgeCount;
            }
            GlobalMinimumCutEngine gmc = new GlobalMinimumCutEngine(maxNodes, maxEdges);
            return gmc;
        }

        private void SplitComponent(UGraph<TVertex, TEdge> comp, out UGraph<TVertex, TEdge> comp1, out UGraph<TVertex, TEdge> comp2, GlobalMinimumCutEngine gmc)
        {
            // --------------------------------------------------------
            // Each vertex in the subgraph is given a sequence number 
            // ranging from zero through the number of vertices.
            // The corresponding map is used below when we add your
            // edges to the minimum cut engine.

            gmc.Initialise(comp.VertexCount);

            Dictionary<TVertex, int> indexmap = new Dictionary<TVertex, int>();
            foreach (TVertex v in comp.Vertices)
            {
                // Index equals the count before insertion, so the vertices get 0, 1, 2, ... in
                // enumeration order. This matches the slots the engine set up in Initialise.
                indexmap[v] = indexmap.Count;
            }

            // --------------------------------------------------------
            // The weights are defined by the EdgeWeight member function objet.
            // If no edge weight argument is given in the constructor,
            // the default weight is 1 for each edge.

            foreach (TEdge e in comp.Edges)
            {
                TVertex v1 = e.Vertex1;
                TVertex v2 = e.Vertex2;
                // Parallel edges between the same two indices are merged inside the engine by
                // adding their weights.
                gmc.AddEdge(indexmap[v1], indexmap[v2], this.GetEdgeWeight(e));
            }

            // --------------------------------------------------------
            // store the results of the minimum cut into the
            // newly created subgraphs. The cohesion values for each
            // vertex and edge will be updated in case the corresponding
            // edge/vertex bounds two cohesion clusters.

            int nodecount;
            // bt is the weight of the lightest cut that splits comp in two. For example, a
            // triangle of unit edges gives bt = 2.
            double bt = gmc.MinimumCut(out nodecount);
            if (bt > mMaximumCohesion)
                mMaximumCohesion = bt;
            comp1 = new UGraph<TVertex, TEdge>(this.VisitedGraph.AllowParallelEdges);
            comp2 = new UGraph<TVertex, TEdge>(this.VisitedGraph.AllowParallelEdges);
            foreach (TVertex v in comp.Vertices)
            {
                // A vertex's cohesion is the largest cut value of any piece it belonged to,
                // because each step only raises the value.
                if (bt > mVertexCohesions[v]) mVertexCohesions[v] = bt;
                // gmc.InShore() is a bool determined by the minimum 
                // cut engine above
                if (gmc.InShore(indexmap[v]))
                    comp1.AddVertex(v);
                else
                    comp2.AddVertex(v);
            }

            foreach (TEdge e in comp.Edges)
            {
                TVertex v1 = e.Vertex1;
                TVertex v2 = e.Vertex2;
                // Edges that cross the cut are stored in neither piece. They keep the value of
                // this cut as their final cohesion.
                if (bt > mEdgeCohesions[e]) mEdgeCohesions[e] = bt;
                // gmc.InShore() is a bool determined by the minimum 
                // cut engine above
                if (gmc.InShore(indexmap[v1]) && gmc.InShore(indexmap[v2]))
                    comp1.AddEdge(e);
                else if (!gmc.InShore(indexmap[v1]) && !gmc.InShore(indexmap[v2]))
                    comp2.AddEdge(e);
            }
        }

        #region helper methods

        /// <summary>
        /// Find the set of all connected components in the graph, and return the result
        /// in a queue.
        /// </summary>
        private NgQueue<UGraph<TVertex, TEdge>> FindConnectedComponents()
        {

            // compute connected components
            Dictionary<TVertex, int> components = new Dictionary<TVertex, int>();
            int nComps = AlgorithmUtilities.ConnectedComponents<TGraph, TVertex, TEdge>(VisitedGraph, components);

            // create component graphs for the connected components
            List<UGraph<TVertex, TEdge>> compgraphs = new List<UGraph<TVertex, TEdge>>(nComps);
            for (int i = 0; i < nComps; i++)
            {
                compgraphs.Add(new UGraph<TVertex, TEdge>(this.VisitedGraph.AllowParallelEdges));
            }

            // assign each vertex to the appropriate component graph
            TGraph graph = this.VisitedGraph;
            foreach (TVertex v in graph.Vertices)
            {
                int component = components[v];
                compgraphs[component].AddVertex(v);
            }

            // assign each edge to the appropriate component graph
            foreach (TEdge e in graph.Edges)
            {
                // Both ends of an edge lie in one connected component, so Vertex1 alone decides
                // where the edge goes.
                TVertex v = e.Vertex1;
                int component = components[v];
                compgraphs[component].AddEdge(e);
            }
            return new NgQueue<UGraph<TVertex, TEdge>>(compgraphs);
        }

        /// <summary>
        /// Return the cost of the specified edge.
        /// </summary>
        private double GetEdgeWeight(TEdge e)
        {
            double cost = 1.0;
            if (this.EdgeWeight != null)
                cost = this.EdgeWeight(e);
            return cost;
        }

        private void IdentifyCohesionClusters()
        {
            // create a color map for all vertices
            Dictionary<TVertex, GraphColor> color = new Dictionary<TVertex, GraphColor>();
            TGraph graph = this.VisitedGraph;
            foreach (TVertex v in graph.Vertices)
            {
                color[v] = GraphColor.White;
            }

            graph = this.VisitedGraph;
            foreach (TVertex v in graph.Vertices)
            {
                // ignore vertices that have already been visited
                if (color[v] != GraphColor.White)
                    continue;

                FindClusterFromSeed(v, color);
            }
        }

        private void FindClusterFromSeed(TVertex seedVertex, Dictionary<TVertex, GraphColor> vertexColor)
        {
            // store cohesion of seed vertex
            double seedCohesion = mVertexCohesions[seedVertex];

            // store vertices of the current cluster in the following variable
            NgHashSet<TVertex> currentCluster = new NgHashSet<TVertex>();

            // start traversal from seed vertex
            vertexColor[seedVertex] = GraphColor.Black;
            NgStack<TVertex> vertexStack = new NgStack<TVertex>();
            vertexStack.Push(seedVertex);
            bool isTight = true;
            while (vertexStack.Count > 0)
            {
                TVertex v = vertexStack.Pop();
                // insert vertex only while the cluster is still tight
                if (isTight) currentCluster.Add(v);
                // for all edges incident to v
                TGraph graph = this.VisitedGraph;
                // Only edges whose cohesion equals the seed's are followed, so a cluster is a
                // connected set of equally cohesive vertices.
                foreach (TEdge e in graph.UEdges(v))
                {
                    // ignore edge unless its cohesion equals the cohesion of the seed vertex
                    if (mEdgeCohesions[e] == seedCohesion)
                    {
                        TVertex u = VisitedGraph.Opposite(e, v);
                        // An edge that leads from this level to a vertex of a different cohesion
                        // makes the whole group not tight. Traversal still goes on so those
                        // vertices get marked and are not used as seeds again.
                        if (mVertexCohesions[u] == seedCohesion)
                        {
                            if (vertexColor[u] == GraphColor.White)
                            {
                                vertexStack.Push(u);
                                vertexColor[u] = GraphColor.Black;
                            }
                        }
                        else
                        {
                            isTight = false;
                            // Clearing here and no longer adding vertices leaves currentCluster
                            // empty once isTight is false.
                            currentCluster.Clear();
                        }
                    }
                }
            }
            // store vertex/cluster mapping only when the cluster is tight
            if (isTight)
            {
                foreach (TVertex v in currentCluster)
                {
                    mVertexCluster[v] = mClusterCount;
                }
                // Cluster indices are handed out in a row with no gaps, only for tight groups, and
                // ClusterCount ends up as their number.
                ++mClusterCount;
            }
        }

        #endregion
    }
}
