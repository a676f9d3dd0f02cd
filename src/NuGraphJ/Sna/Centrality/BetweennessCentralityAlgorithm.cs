using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
    /// <summary>
    /// Brandes, Ulrik. (2001). A Faster Algorithm for Betweenness Centrality. Journal of Mathematical Sociology. vol. 25 (no. 2). 163-177.
    /// Brandes, Ulrik. (2008). On Variants of Shortest-Path Betweenness Centrality and their Generic Computation. Social Networks. vol. 30 (no. 2). 136-145.
    /// </summary>
    public partial class BetweennessCentralityAlgorithm<TGraph,TVertex,TEdge> : GraphAlgorithmBase<TGraph,TVertex,TEdge> 
        where TGraph : IVertexListGraph<TVertex,TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        // note: Different implementations can have different vertex types. (I.E. Not TVertex)
        // Used in DoBrandesAlgorithm10, similar to a boost predecessor_map.
        private class VertexRecord
        {
            /// <summary>
            /// Per-vertex state for one source: distances, shortest-path counts (Sigma), dependency
            /// (Delta) and the incoming edges on shortest paths (Pred).
            /// </summary>
            private TVertex mVertex;
            public int IntDist;
            public double Dist;
            public double Sigma;
            public double Delta;
            public List<TEdge> Pred;

            public TVertex Vertex
            {
                get
                {
                    return mVertex;
                }
            }

            public VertexRecord(TVertex v)
            {
                mVertex = v;
                Pred = new List<TEdge>();
                Initialize();
            }

            public void Initialize()
            {
                // Max values stand for "not yet reached", so any real distance compares lower.
                IntDist = int.MaxValue;
                Dist = double.MaxValue;
                Sigma = 0;
                Delta = 0;
                Pred.Clear();
            }
        }

        /// <summary>
        /// When null, InternalCompute picks the unweighted algorithm, and EdgeLength treats every
        /// edge as length 1.
        /// </summary>
        private Func<TEdge, double> mEdgeLength;
        private Func<TEdge, double> mEdgeWeight;
        private IDictionary<TVertex, double> mCentrality;

        private IDictionary<TEdge, double> mEdgeCentrality;
        private bool mDistanceScaling;
        private bool mBoundedDistance;
        /// <summary>
        /// Default of 5.0 is set in the constructor.
        /// </summary>
        private double mMaxDistance;

        public bool DistanceScaling
        {
            get
            {
                return mDistanceScaling;
            }
            set
            {
                mDistanceScaling = value;
            }
        }

        public bool BoundedDistance
        {
            get
            {
                return mBoundedDistance;
            }
            set
            {
                mBoundedDistance = value;
            }
        }

        public double MaxDistance
        {
            get
            {
                return mMaxDistance;
            }
            set
            {
                mMaxDistance = value;
            }
        }

        public Func<TEdge, double> EdgeLengths
        {
            get
            {
                return mEdgeLength;
            }
        }

        public Func<TEdge, double> EdgeWeights
        {
            get
            {
                return mEdgeWeight;
            }
        }

        public IDictionary<TVertex, double> VertexCentralities
        {
            get
            {
                return mCentrality;
            }
        }

        public IDictionary<TEdge, double> EdgeCentralities
        {
            get
            {
                return mEdgeCentrality;
            }
        }

        /**
        * \brief Initialisation constructor - hash_maps.
        *
        * It is ESSENTIAL that the mappings in the centrality parameters
        * support the notion of uninitialised values that CAN be detected.
        * Eg - SUse stl::map[nonexistentkey] = 0.0; if that returns 0.0.
         * @param visitedGraph The graph.
         * @param centrality The map (dictionary) of vertices and centrality measure.
        */
        public BetweennessCentralityAlgorithm(TGraph visitedGraph,
                                IDictionary<TVertex, double> centrality)
            :
            this(visitedGraph, centrality, null, null, null)
        {

        }

        /**
         * \brief Initialisation constructor - hash_maps.
         *
         * It is ESSENTIAL that the mappings in the centrality parameters
         * support the notion of uninitialised values that CAN be detected.
         * Eg - SUse stl::map[nonexistentkey] = 0.0; if that returns 0.0.
         * @param visitedGraph The graph.
         * @param centrality The map (dictionary) of vertices and centrality measure.
         * @param edge_centrality Map (dictionary) of edges and centrality measure.
         */
        public BetweennessCentralityAlgorithm(TGraph visitedGraph,
                                IDictionary<TVertex, double> centrality,
                                IDictionary<TEdge, double> edgeCentrality)
            :
            this(visitedGraph, centrality, edgeCentrality, null, null)
        {
        }

        /**
         * \brief Initialisation constructor - hash_maps.
         *
         * Note that the edge length map may be NULL (when the graph edges
         * act as their own length) however the edge weight MUST exist.
         * NB - You MUST ensure that the model is symmetric in the sense that
         * d(s,t) == d(t,s) for all pairs of vertices s and t in G. If the model
         * is not symmetric, results DO NOT correspond to betweenness centrality.
         * Also, setting the relevant option member to true when using unweighted
         * shortest paths will result in no sensible centrality values, though there
         * may change the ordering of values of vertex scores to an acceptable
         * degree.
         * @param visitedGraph The graph.
         * @param centrality The map (dictionary) of vertices and centrality measure.
         * @param edge_length The functor supporting a call operator that converts an output edge to its' length.
         * @param edge_weight The functor supporting a call operator that converts an output edge to its' weight.
         */
        public BetweennessCentralityAlgorithm(TGraph visitedGraph,
                                IDictionary<TVertex, double> centrality,
                                Func<TEdge, double> edgeLength,
                                Func<TEdge, double> edgeWeight)
                                :
                    this(visitedGraph, centrality, null, edgeLength, edgeWeight)
        {
        }

        /**
         * \brief Initialisation constructor - hash_maps.
         *
         * Note that the edge length map may be NULL (when the graph edges
         * act as their own length) however the edge weight MUST exist.
         * NB - You MUST ensure that the model is symmetric in the sense that
         * d(s,t) == d(t,s) for all pairs of vertices s and t in G. If the model
         * is not symmetric, results DO NOT correspond to betweenness centrality.
         * Also, setting the relevant option member to true when using unweighted
         * shortest paths will result in no sensible centrality values, though there
         * may change the ordering of values of vertex scores to an acceptable
         * degree.
         * @param visitedGraph The graph.
         * @param centrality The map (dictionary) of vertices and centrality measure.
         * @param edge_centrality The map (dictionary) of edges and centrality measure.
         * @param edge_length The functor supporting a call operator that converts an output edge to its' length.
         * @param edge_weight The functor supporting a call operator that converts an output edge to its' weight.
         */
        public BetweennessCentralityAlgorithm(TGraph visitedGraph,
                                IDictionary<TVertex, double> centrality,
                                IDictionary<TEdge, double> edgeCentrality,
                                Func<TEdge, double> edgeLength,
                                Func<TEdge, double> edgeWeight)
                                : 
                      this(visitedGraph, centrality, edgeCentrality,  edgeLength, edgeWeight, NgCancellationToken.None)
        {                          
        }

        public BetweennessCentralityAlgorithm(TGraph visitedGraph,
                                  IDictionary<TVertex, double> centrality,
                                  IDictionary<TEdge, double> edgeCentrality,
                                  Func<TEdge, double> edgeLength,
                                  Func<TEdge, double> edgeWeight,
                                  NgCancellationToken cancelToken)
            :
            base(visitedGraph, cancelToken)
        {
            mEdgeLength = edgeLength;
            mEdgeWeight = edgeWeight;

            // Checked after the length and weight functions are stored but before
            // SetZeroCentralities, which writes into this map.
            if(centrality==null)
            {
                throw new ArgumentNullException(nameof(centrality));
            }

            mCentrality = centrality;
            mEdgeCentrality = edgeCentrality;

            // The constructor fills every vertex, and every edge when an edge map is given, with
            // 0.0, so the maps' previous contents are overwritten.
            SetZeroCentralities();

            mDistanceScaling = false;
            mBoundedDistance = false;
            mMaxDistance = 5.0;
        }

        protected override void InternalCompute()
        {
            // Compare mEdgeLength to null.
            if (mEdgeLength == (null))
            {
                // Unweighted Betweenness Centrality Algorithm.
                DoBrandesAlgorithm1();
            }
            else
            {
                // Weighted Betweenness Centrality Algorithm.
                DoBrandesAlgorithm10();
            }
        }

        private double EdgeLength(TEdge e)
        {
            if (mEdgeLength != null)
            {
                return mEdgeLength(e);
            }

            return 1.0;
        }

        private double EdgeWeight(TEdge e)
        {
            if (mEdgeWeight != null)
            {
                return mEdgeWeight(e);
            }

            // A missing weight function means every edge counts with weight 1.
            return 1.0;
        }

        private void SetZeroCentralities()
        {
            // Initialize all centralities to 0.

            if (mEdgeCentrality == null)
            {
                foreach (TVertex v in VisitedGraph.Vertices)
                {
                    mCentrality[v] = 0.0;
                }
            }
            else
            {
                foreach (TVertex v in VisitedGraph.Vertices)
                {
                    mCentrality[v] = 0.0;

                    // Edges are reached through AdjEdges of each vertex, so an edge seen from both
                    // ends is simply set to zero twice.
                    foreach (TEdge e in VisitedGraph.AdjEdges(v))
                    {
                        mEdgeCentrality[e] = 0.0;
                    }
                }
            }
        }

        private static double GetVertexDistance(VertexRecord vr)
        {
            return vr.Dist;
        }
    }
}
