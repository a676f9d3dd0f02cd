/*
 * Holds the clusters options (k-cores, cohesion, edge direction, edge weights and cohesion
 * clusters) and converts them to and from a Name=value string. ToString writes five pairs
 * separated by ';', and TryParse reads the same five names. TryParse parses into locals and
 * applies them only after every pair succeeds. ClustersController checks DirectedEdges against the
 * graph, and ClustersResults reads the flags to choose which dictionaries to allocate.
 */
#region

using System.Text;
using i2.Notebook.NuGraphJ.Graphs.Serialization;

#endregion

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Clusters {
    public class ClustersSettings : SnaSettings {
        /// <summary>
        /// Every option starts off except CohesionClusters. That flag affects ClustersResults only
        /// once DoCohesion is on for an undirected run.
        /// </summary>
        public ClustersSettings() : base("Clusters", "clusters") {
            mDoKCores = false;
            mDoCohesion = false;

            mDirectedEdges = false;
            mEdgeWeights = false;

            mCohesionClusters = true;
        }

        public ClustersSettings(ClustersSettings settings)
            : base(settings) {
            mDoKCores = settings.DoKCores;
            mDoCohesion = settings.DoCohesion;

            mDirectedEdges = settings.DirectedEdges;
            mEdgeWeights = settings.EdgeWeights;

            mCohesionClusters = settings.CohesionClusters;
        }

        public bool DoKCores {
            get { return mDoKCores; }
            set { mDoKCores = value; }
        }

        public bool DoCohesion {
            get { return mDoCohesion; }
            set { mDoCohesion = value; }
        }

        public bool DirectedEdges {
            get { return mDirectedEdges; }
            set { mDirectedEdges = value; }
        }

        public bool EdgeWeights {
            get { return mEdgeWeights; }
            set { mEdgeWeights = value; }
        }

        public bool CohesionClusters {
            get { return mCohesionClusters; }
            set { mCohesionClusters = value; }
        }

        /// <summary>
        /// With defaults the output is
        /// KCores=False;Cohesion=False;Directed=False;Weights=False;CohesionClusters=True, which
        /// splits into ten tokens.
        /// </summary>
        public override string ToString() {
            var builder = new StringBuilder();
            builder.Append("KCores=");
            builder.Append(mDoKCores);
            builder.Append(";Cohesion=");
            builder.Append(mDoCohesion);
            builder.Append(";Directed=");
            builder.Append(mDirectedEdges);
            builder.Append(";Weights=");
            builder.Append(mEdgeWeights);
            builder.Append(";CohesionClusters=");
            builder.Append(mCohesionClusters);
            return builder.ToString();
        }


        /// <summary>
        /// Follows the same rules as the centrality parser: an even token count, known
        /// case-sensitive names and bool values, stopping at the first failure and leaving the
        /// default instance untouched when it returns false. For example, KCores=True;Directed=True
        /// yields k-cores on a directed run, with the other three options at their defaults.
        /// </summary>
        public static bool TryParse(string settingsString, out ClustersSettings settings) {
            settings = new ClustersSettings();
            var doKCores = settings.DoKCores;
            var doCohesion = settings.DoCohesion;
        
            var directedEdges = settings.DirectedEdges;
            var edgeWeights = settings.EdgeWeights;

            var cohesionClusters = settings.CohesionClusters;

            char[] delim = { '=', ';' };
            var tokens = TextUtilities.Split(settingsString, delim);
            if ((tokens.Length % 2) != 0) {
                return false;
            }
            var parsed = true;
            for (var i = 0; i < (tokens.Length - 1); i += 2) {
                var varName = tokens[i];
                var varValue = tokens[i + 1];
                if (varName.Equals("KCores")) {
                    parsed &= bool.TryParse(varValue, out doKCores);
                } else if (varName.Equals("Cohesion")) {
                    parsed &= bool.TryParse(varValue, out doCohesion);
                } else if (varName.Equals("Directed")) {
                    parsed &= bool.TryParse(varValue, out directedEdges);
                } else if (varName.Equals("Weights")) {
                    parsed &= bool.TryParse(varValue, out edgeWeights);
                } else if (varName.Equals("CohesionClusters")) {
                    parsed &= bool.TryParse(varValue, out cohesionClusters);
                } else {
                    // Unknown names fail the parse, including names that belong only to the
                    // centrality string, such as Degree.
                    parsed = false;
                }
                if (!parsed) {
                    break;
                }
            }

            // Assigning only here keeps the parse all-or-nothing.
            if (parsed) {
                settings.DoKCores = doKCores;
                settings.mDoCohesion = doCohesion;

                settings.DirectedEdges = directedEdges;
                settings.EdgeWeights = edgeWeights;

                settings.CohesionClusters = cohesionClusters;
            }

            return parsed;
        }

        #region Private fields

        private bool mDoKCores;
        private bool mDoCohesion;
        private bool mDirectedEdges;
        private bool mEdgeWeights;
        private bool mCohesionClusters;

        #endregion
    }
}
