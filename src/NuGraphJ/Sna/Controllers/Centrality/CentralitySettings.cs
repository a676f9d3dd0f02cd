/*
 * Holds the options for a centrality run: which measures to compute, how edges are read,
 * normalization, distance bounds and closeness handling. It also turns those options into, and
 * back from, a "Name=value;Name=value" string. The default constructor sets every option, and the
 * copy constructor copies each one through its property. ToString writes fifteen names and
 * TryParse reads the same fifteen. TryParse starts from a default instance and parses into locals,
 * copying them into that instance only when every pair was read, so a failed parse hands back
 * untouched defaults along with false.
 */
#region

using System;
using System.Text;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Sna.Centrality;

#endregion

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Centrality {
    public class CentralitySettings : SnaSettings {
        #region Constructor

        /// <summary>
        /// Starts with all four measures off and edges read as undirected, unweighted and without
        /// lengths. BlockStructure and ReportHitsErrors are the only flags that start on. TryParse
        /// falls back on these values for any name missing from its input.
        /// </summary>
        public CentralitySettings() : base("Centrality", "centrality") {
            mDoDegreeCentrality = false;
            mDoClosenessCentrality = false;
            mDoBetweennessCentrality = false;
            mDoEigenvectorCentrality = false;

            mDirectedEdges = false;
            mEdgeLengths = false;
            mEdgeWeights = false;

            mNormalization = CentralityNormalization.Standard;

            mBlockStructure = true;
            mEdgeCentralities = false;

            mDistanceScaling = false;

            mBoundedDistance = false;
            // MaxDistance gets 5 even though BoundedDistance starts off, so switching the bound on
            // without setting a distance leaves it at 5.
            mMaxDistance = 5;

            mClosenessUnreachability = ClosenessUnreachability.Standard;

            mReportHitsErrors = true;
        }

        /// <summary>
        /// Copies every option from another instance after the base constructor takes its part;
        /// settings must not be null, since its properties are read directly.
        /// </summary>
        public CentralitySettings(CentralitySettings settings)
            : base(settings) {
            mDoDegreeCentrality = settings.DoDegreeCentrality;
            mDoClosenessCentrality = settings.DoClosenessCentrality;
            mDoBetweennessCentrality = settings.DoBetweennessCentrality;
            mDoEigenvectorCentrality = settings.DoEigenvectorCentrality;

            mDirectedEdges = settings.DirectedEdges;
            mEdgeLengths = settings.EdgeLengths;
            mEdgeWeights = settings.EdgeWeights;

            mNormalization = settings.Normalization;

            mBlockStructure = settings.BlockStructure;
            mEdgeCentralities = settings.EdgeCentralities;

            mDistanceScaling = settings.DistanceScaling;

            mBoundedDistance = settings.BoundedDistance;
            mMaxDistance = settings.MaxDistance;

            mClosenessUnreachability = settings.ClosenessUnreachability;

            mReportHitsErrors = settings.ReportHitsErrors;
        }

        #endregion

        #region Public properties

        public bool DoDegreeCentrality {
            get { return mDoDegreeCentrality; }
            set { mDoDegreeCentrality = value; }
        }

        public bool DoClosenessCentrality {
            get { return mDoClosenessCentrality; }
            set { mDoClosenessCentrality = value; }
        }

        public bool DoBetweennessCentrality {
            get { return mDoBetweennessCentrality; }
            set { mDoBetweennessCentrality = value; }
        }

        public bool DoEigenvectorCentrality {
            get { return mDoEigenvectorCentrality; }
            set { mDoEigenvectorCentrality = value; }
        }

        public bool DirectedEdges {
            get { return mDirectedEdges; }
            set { mDirectedEdges = value; }
        }

        public bool EdgeLengths {
            get { return mEdgeLengths; }
            set { mEdgeLengths = value; }
        }

        public bool EdgeWeights {
            get { return mEdgeWeights; }
            set { mEdgeWeights = value; }
        }

        public CentralityNormalization Normalization {
            get { return mNormalization; }
            set { mNormalization = value; }
        }

        public bool BlockStructure {
            get { return mBlockStructure; }
            set { mBlockStructure = value; }
        }

        public bool EdgeCentralities {
            get { return mEdgeCentralities; }
            set { mEdgeCentralities = value; }
        }

        public bool DistanceScaling {
            get { return mDistanceScaling; }
            set { mDistanceScaling = value; }
        }

        public bool BoundedDistance {
            get { return mBoundedDistance; }
            set { mBoundedDistance = value; }
        }

        /// <summary>
        /// The setter accepts any double, including zero or negative values, as it does no
        /// checking.
        /// </summary>
        public double MaxDistance {
            get { return mMaxDistance; }
            set { mMaxDistance = value; }
        }

        public ClosenessUnreachability ClosenessUnreachability {
            get { return mClosenessUnreachability; }
            set { mClosenessUnreachability = value; }
        }

        public bool ReportHitsErrors {
            get { return mReportHitsErrors; }
            set { mReportHitsErrors = value; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes "Name=value" pairs separated by ';', as ClustersSettings does. Every name written
        /// here must also be matched in TryParse, or the output cannot be read back.
        /// </summary>
        public override string ToString() {
            // Appends the pairs in a fixed order. With defaults the result is
            // Degree=False;Closeness=False;Betweenness=False;Eigenvector=False;Directed=False;Lengths=False;Weights=False;Normalization=Standard;BlockStructure=True;EdgeCentralities=False;DistanceScaling=False;BoundedDistance=False;MaxDistance=5;ClosenessUnreachability=Standard;ReportHitsErrors=True,
            // which splits into thirty tokens.
            var builder = new StringBuilder();
            builder.Append("Degree=");
            builder.Append(mDoDegreeCentrality);
            builder.Append(";Closeness=");
            builder.Append(mDoClosenessCentrality);
            builder.Append(";Betweenness=");
            builder.Append(mDoBetweennessCentrality);
            builder.Append(";Eigenvector=");
            builder.Append(mDoEigenvectorCentrality);

            builder.Append(";Directed=");
            builder.Append(mDirectedEdges);
            builder.Append(";Lengths=");
            builder.Append(mEdgeLengths);
            builder.Append(";Weights=");
            builder.Append(mEdgeWeights);

            builder.Append(";Normalization=");
            builder.Append(mNormalization.ToString());

            builder.Append(";BlockStructure=");
            builder.Append(mBlockStructure);
            builder.Append(";EdgeCentralities=");
            builder.Append(mEdgeCentralities);

            builder.Append(";DistanceScaling=");
            builder.Append(mDistanceScaling);

            builder.Append(";BoundedDistance=");
            builder.Append(mBoundedDistance);
            builder.Append(";MaxDistance=");
            // Append(double) formats with the current culture and double.TryParse reads with it. A
            // value such as 2.5 therefore reads back as written when both run under the same
            // culture; the default 5 is written as 5.
            builder.Append(mMaxDistance);

            builder.Append(";ClosenessUnreachability=");
            builder.Append(mClosenessUnreachability.ToString());

            builder.Append(";ReportHitsErrors=");
            builder.Append(mReportHitsErrors);

            return builder.ToString();
        }

        /// <summary>
        /// Returns true only when the string splits into an even number of tokens, every name is
        /// known and every value parses. On any failure the out value is still a fresh default
        /// instance, never null, so callers must check the return value rather than the out value.
        /// </summary>
        public static bool TryParse(string settingsString, out CentralitySettings settings) {
            settings = new CentralitySettings();
            // Locals start from the defaults so a name absent from the string keeps its default.
            // For example, Degree=True;Weights=True turns on those two and leaves the other
            // thirteen options at their constructor values.
            var doDegreeCentrality = settings.DoDegreeCentrality;
            var doClosenessCentrality = settings.DoClosenessCentrality;
            var doBetweennessCentrality = settings.DoBetweennessCentrality;
            var doEigenvectorCentrality = settings.DoEigenvectorCentrality;
            var directedEdges = settings.DirectedEdges;
            var edgeLengths = settings.EdgeLengths;
            var edgeWeights = settings.EdgeWeights;
            var normalization = settings.Normalization;
            var blockStructure = settings.BlockStructure;
            var edgeCentralities = settings.EdgeCentralities;
            var distanceScaling = settings.DistanceScaling;
            var boundedDistance = settings.BoundedDistance;
            var maxDistance = settings.MaxDistance;
            var closenessUnreachability = settings.ClosenessUnreachability;
            var reportHitsErrors = settings.ReportHitsErrors;

            // Both '=' and ';' split, so names and values alternate: even indexes are names and
            // odd ones are values. An odd count, as from Degree=True;Closeness, means a name
            // without a value and fails at once.
            char[] delim = {'=', ';'};
            var tokens = TextUtilities.Split(settingsString, delim);
            if ((tokens.Length % 2) != 0) {
                return false;
            }
            var parsed = true;
            // Steps two tokens at a time; if Split yields no tokens the loop does nothing and the
            // defaults come back with true. A name that appears twice is parsed twice and the
            // later value wins.
            for (var i = 0; i < (tokens.Length - 1); i += 2) {
                var varName = tokens[i];
                var varValue = tokens[i + 1];
                // Names compare with string.Equals, which is ordinal and case-sensitive, so
                // degree=True counts as an unknown name. bool.TryParse itself ignores case and
                // surrounding white space, so the value true is read like True.
                if (varName.Equals("Degree")) {
                    parsed &= bool.TryParse(varValue, out doDegreeCentrality);
                }
                else if (varName.Equals("Closeness")) {
                    parsed &= bool.TryParse(varValue, out doClosenessCentrality);
                }
                else if (varName.Equals("Betweenness")) {
                    parsed &= bool.TryParse(varValue, out doBetweennessCentrality);
                }
                else if (varName.Equals("Eigenvector")) {
                    parsed &= bool.TryParse(varValue, out doEigenvectorCentrality);
                }
                else if (varName.Equals("Directed")) {
                    parsed &= bool.TryParse(varValue, out directedEdges);
                }
                else if (varName.Equals("Lengths")) {
                    parsed &= bool.TryParse(varValue, out edgeLengths);
                }
                else if (varName.Equals("Weights")) {
                    parsed &= bool.TryParse(varValue, out edgeWeights);
                }
                else if (varName.Equals("Normalization")) {
                    // NgEnum.TryParse gets the current value as its second argument, and its
                    // result is folded into parsed like the bool cases.
                    parsed &= NgEnum.TryParse(varValue,normalization,out normalization);
                }
                else if (varName.Equals("BlockStructure")) {
                    parsed &= bool.TryParse(varValue, out blockStructure);
                }
                else if (varName.Equals("EdgeCentralities")) {
                    parsed &= bool.TryParse(varValue, out edgeCentralities);
                }
                else if (varName.Equals("DistanceScaling")) {
                    parsed &= bool.TryParse(varValue, out distanceScaling);
                }
                else if (varName.Equals("BoundedDistance")) {
                    parsed &= bool.TryParse(varValue, out boundedDistance);
                }
                else if (varName.Equals("MaxDistance")) {
                    parsed &= double.TryParse(varValue, out maxDistance);
                }
                else if (varName.Equals("ClosenessUnreachability")) {
                    parsed &= NgEnum.TryParse(varValue, closenessUnreachability, out closenessUnreachability);
                }
                else if (varName.Equals("ReportHitsErrors")) {
                    parsed &= bool.TryParse(varValue, out reportHitsErrors);
                }
                else {
                    // Any name not listed fails the whole parse, so a string carrying an extra
                    // option is rejected rather than partly applied.
                    parsed = false;
                }
                // Stops at the first failure. Once parsed is false the &= steps can never make it
                // true again, so the later pairs would not change the outcome.
                if (!parsed) {
                    break;
                }
            }
            
            // Values are copied only after every pair succeeded, which makes the parse
            // all-or-nothing: a bad value in the last pair still leaves all options at their
            // defaults.
            if (parsed) {
                settings.mDoDegreeCentrality = doDegreeCentrality;
                settings.DoClosenessCentrality = doClosenessCentrality;
                settings.DoBetweennessCentrality = doBetweennessCentrality;
                settings.DoEigenvectorCentrality = doEigenvectorCentrality;

                settings.DirectedEdges = directedEdges;
                settings.EdgeLengths = edgeLengths;
                settings.EdgeWeights = edgeWeights;

                settings.Normalization = normalization;

                settings.BlockStructure = blockStructure;
                settings.EdgeCentralities = edgeCentralities;

                settings.DistanceScaling = distanceScaling;

                settings.BoundedDistance = boundedDistance;
                settings.MaxDistance = maxDistance;

                settings.ClosenessUnreachability = closenessUnreachability;

                settings.ReportHitsErrors = reportHitsErrors;
            }

            return parsed;
        }

        #endregion

        #region Fields

        private bool mDoDegreeCentrality;
        private bool mDoClosenessCentrality;
        private bool mDoBetweennessCentrality;
        private bool mDoEigenvectorCentrality;

        private bool mDirectedEdges;
        private bool mEdgeLengths;
        private bool mEdgeWeights;

        private CentralityNormalization mNormalization;

        private bool mBlockStructure;
        private bool mEdgeCentralities;

        private bool mDistanceScaling;

        private bool mBoundedDistance;
        private double mMaxDistance;

        private ClosenessUnreachability mClosenessUnreachability;

        private bool mReportHitsErrors;

        #endregion
    }
}
