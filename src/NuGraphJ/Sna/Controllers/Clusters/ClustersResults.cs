/*
 * Holds the per-vertex and per-edge result dictionaries for a clusters run, creating only those
 * the given settings call for, each presized to the vertex or edge count. Properties for measures
 * not requested return null, so readers must check the same flags first.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Clusters {
    public class ClustersResults<TVertex, TEdge> : SnaResults where TEdge : IEdge<TVertex> {
        #region Constructor

        public ClustersResults(ClustersSettings settings, int vertexCount, int edgeCount) :
            base("CLUSTERS-RESULTS-TAG") {
            // For example, DoKCores, DirectedEdges and DoCohesion all true gives Coreness and
            // InCoreness but no cohesion dictionaries, because cohesion is allocated only for
            // undirected runs.
            if (settings.DoKCores) {
                mCoreness = new Dictionary<TVertex, double>(vertexCount);
                if (settings.DirectedEdges) {
                    mInCoreness = new Dictionary<TVertex, double>(vertexCount);
                } 
            }
            if (settings.DoCohesion && !settings.DirectedEdges) {
                mVertexCohesion = new Dictionary<TVertex, double>(vertexCount);
                mEdgeCohesion = new Dictionary<TEdge, double>(edgeCount);

                // CohesionCluster exists only when cohesion is computed on an undirected run and
                // CohesionClusters is on.
                if (settings.CohesionClusters) {
                    mCohesionCluster = new Dictionary<TVertex, int>(vertexCount);
                }
            }
        }

        #endregion

        #region Public properties

        public Dictionary<TVertex, double> Coreness {
            get { return mCoreness; }
        }

        public Dictionary<TVertex, double> InCoreness {
            get { return mInCoreness; }
        }

        public Dictionary<TVertex, double> VertexCohesion {
            get { return mVertexCohesion; }
        }

        public Dictionary<TEdge, double> EdgeCohesion {
            get { return mEdgeCohesion; }
        }

        public Dictionary<TVertex, int> CohesionCluster {
            get { return mCohesionCluster; }
        }

        #endregion

        #region Private variables

        private Dictionary<TVertex, double> mCoreness;
        private Dictionary<TVertex, double> mInCoreness;
        private Dictionary<TVertex, double> mVertexCohesion;
        private Dictionary<TEdge, double> mEdgeCohesion;
        private Dictionary<TVertex, int> mCohesionCluster;

        #endregion
    }
}
