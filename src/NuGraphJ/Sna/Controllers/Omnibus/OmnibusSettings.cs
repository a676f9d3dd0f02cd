/*
 * Stores the options of an omnibus network-analysis run. These cover which measures to compute
 * (k-cores, degree, closeness, betweenness, eigenvector), how edges are read (direction, lengths,
 * weights), the normalization mode, and whether edge-level centralities are wanted. ToString
 * writes the options as "Name=Value;Name=Value…" and TryParse reads that same format back. A copy
 * constructor duplicates an existing instance. Defaults enable only betweenness, on undirected,
 * unweighted edges, with Standard normalization.
 */
using System.Text;

using i2.Notebook.NuGraphJ.Graphs.Serialization;

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Omnibus
{
	public class OmnibusSettings : SnaSettings
	{
		private bool mDoKCores;
		private bool mDoDegreeCentrality;
		private bool mDoClosenessCentrality;
		private bool mDoBetweennessCentrality;
		private bool mDoEigenvectorCentrality;
		private bool mDirectedEdges;
		private bool mEdgeLengths;
		private bool mEdgeWeights;
		private CentralityNormalization mNormalization;
		private bool mEdgeCentralities;

		/// <summary>
		/// Defaults give a run that computes betweenness alone; every other measure and edge option
		/// is off.
		/// </summary>
		public OmnibusSettings()
			: base("Omnibus", "omnibus")
		{
			mDoKCores = false;
			mDoDegreeCentrality = false;
			mDoClosenessCentrality = false;
			mDoBetweennessCentrality = true;
			mDoEigenvectorCentrality = false;
			mDirectedEdges = false;
			mEdgeLengths = false;
			mEdgeWeights = false;
			mNormalization = CentralityNormalization.Standard;
			mEdgeCentralities = false;
		}

		/// <summary>
		/// Copies all ten options through the source's getters after the base constructor has
		/// copied the base state.
		/// </summary>
		public OmnibusSettings(OmnibusSettings settings)
			: base(settings)
		{
			mDoKCores = settings.DoKCores;
			mDoDegreeCentrality = settings.DoDegreeCentrality;
			mDoClosenessCentrality = settings.DoClosenessCentrality;
			mDoBetweennessCentrality = settings.DoBetweennessCentrality;
			mDoEigenvectorCentrality = settings.DoEigenvectorCentrality;
			mDirectedEdges = settings.DirectedEdges;
			mEdgeLengths = settings.EdgeLengths;
			mEdgeWeights = settings.EdgeWeights;
			mNormalization = settings.Normalization;
			mEdgeCentralities = settings.EdgeCentralities;
		}

		public bool DoKCores
		{
			get { return mDoKCores; }
			set { mDoKCores = value; }
		}
		public bool DoDegreeCentrality
		{
			get { return mDoDegreeCentrality; }
			set { mDoDegreeCentrality = value; }
		}
		public bool DoClosenessCentrality
		{
			get { return mDoClosenessCentrality; }
			set { mDoClosenessCentrality = value; }
		}
		public bool DoBetweennessCentrality
		{
			get { return mDoBetweennessCentrality; }
			set { mDoBetweennessCentrality = value; }
		}
		public bool DoEigenvectorCentrality
		{
			get { return mDoEigenvectorCentrality; }
			set { mDoEigenvectorCentrality = value; }
		}
		public bool DirectedEdges
		{
			get { return mDirectedEdges; }
			set { mDirectedEdges = value; }
		}
		public bool EdgeLengths
		{
			get { return mEdgeLengths; }
			set { mEdgeLengths = value; }
		}
		public bool EdgeWeights
		{
			get { return mEdgeWeights; }
			set { mEdgeWeights = value; }
		}
		public CentralityNormalization Normalization
		{
			get { return mNormalization; }
			set { mNormalization = value; }
		}
		public bool EdgeCentralities
		{
			get { return mEdgeCentralities; }
			set { mEdgeCentralities = value; }
		}

		/// <summary>
		/// Writes the names that TryParse looks for, in a fixed order. For example, defaults give
		/// "KCores=False;Degree=False;Closeness=False;Betweenness=True;…". Appending a bool writes
		/// "True" or "False", which bool.TryParse reads back.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("KCores=");
			sb.Append(mDoKCores);
			sb.Append(";Degree=");
			sb.Append(mDoDegreeCentrality);
			sb.Append(";Closeness=");
			sb.Append(mDoClosenessCentrality);
			sb.Append(";Betweenness=");
			sb.Append(mDoBetweennessCentrality);
			sb.Append(";Eigenvector=");
			sb.Append(mDoEigenvectorCentrality);
			sb.Append(";Directed=");
			sb.Append(mDirectedEdges);
			sb.Append(";Lengths=");
			sb.Append(mEdgeLengths);
			sb.Append(";Weights=");
			sb.Append(mEdgeWeights);
			sb.Append(";Normalization=");
			sb.Append(mNormalization.ToString());
			sb.Append(";EdgeCentralities=");
			sb.Append(mEdgeCentralities);
			return sb.ToString();
		}

		/// <summary>
		/// Always sets settings to a new instance, even on failure. Values are copied in only when
		/// every pair parses, so a failed parse leaves defaults rather than a half-applied mix.
		/// Names match case-sensitively and may come in any order. A name left out keeps its
		/// default, and a name given twice takes its last value.
		/// </summary>
		public static bool TryParse(string settingsString, out OmnibusSettings settings)
		{
			/* Initialize outputs */
			settings = new OmnibusSettings();
			// Locals start from the defaults so that options absent from the string keep their
			// default values.
			bool doKCores = settings.DoKCores;
			bool doDegreeCentrality = settings.DoDegreeCentrality;
			bool doClosenessCentrality = settings.DoClosenessCentrality;
			bool doBetweennessCentrality = settings.DoBetweennessCentrality;
			bool doEigenvectorCentrality = settings.DoEigenvectorCentrality;
			bool directedEdges = settings.DirectedEdges;
			bool edgeLengths = settings.EdgeLengths;
			bool edgeWeights = settings.EdgeWeights;
			CentralityNormalization normalization = settings.Normalization;
			bool edgeCentralities = settings.EdgeCentralities;

			/* Split the string at the separators */
			char[] charSeparators = new char[] { '=', ';' };
			string[] parts = TextUtilities.Split(settingsString, charSeparators);
			// Names and values must come in pairs. For example, "Degree=True;Closeness" splits
			// into three parts and is rejected before any name is read.
			if (parts.Length % 2 != 0) { return false; }

			/* Loop through name-value pairs, stopping at the first failure. */
			bool success = true;
			// Steps two parts at a time, pairing parts[i] as the name with parts[i + 1] as its
			// value.
			for (int i = 0; i < parts.Length - 1; i += 2)
			{
				string paramName = parts[i];
				string paramValue = parts[i + 1];
				if (paramName.Equals("KCores"))
				{
					// An unparsable value such as "yes" makes bool.TryParse return false, which
					// clears success and ends the loop at the check below.
					success &= bool.TryParse(paramValue, out doKCores);
				}
				else if (paramName.Equals("Degree"))
				{
					success &= bool.TryParse(paramValue, out doDegreeCentrality);
				}
				else if (paramName.Equals("Closeness"))
				{
					success &= bool.TryParse(paramValue, out doClosenessCentrality);
				}
				else if (paramName.Equals("Betweenness"))
				{
					success &= bool.TryParse(paramValue, out doBetweennessCentrality);
				}
				else if (paramName.Equals("Eigenvector"))
				{
					success &= bool.TryParse(paramValue, out doEigenvectorCentrality);
				}
				else if (paramName.Equals("Directed"))
				{
					success &= bool.TryParse(paramValue, out directedEdges);
				}
				else if (paramName.Equals("Lengths"))
				{
					success &= bool.TryParse(paramValue, out edgeLengths);
				}
				else if (paramName.Equals("Weights"))
				{
					success &= bool.TryParse(paramValue, out edgeWeights);
				}
				else if (paramName.Equals("Normalization"))
				{
					success &= NgEnum.TryParse<CentralityNormalization>(paramValue, normalization, out normalization);
				}
				else if (paramName.Equals("EdgeCentralities"))
				{
					success &= bool.TryParse(paramValue, out edgeCentralities);
				}
				/* Failure to recognize a name causes the entire thing to fail. */
				else
				{
					// An unknown name fails the whole parse instead of being ignored.
					success = false;
				}
				// Stops at the first failing pair, so pairs after it are never examined.
				if (!success) { break; }
			}

			/* If everything succeeded, return the pieces in the settings object. */
			if (success)
			{
				settings.DoKCores = doKCores;
				settings.mDoDegreeCentrality = doDegreeCentrality;
				settings.DoClosenessCentrality = doClosenessCentrality;
				settings.DoBetweennessCentrality = doBetweennessCentrality;
				settings.DoEigenvectorCentrality = doEigenvectorCentrality;
				settings.DirectedEdges = directedEdges;
				settings.EdgeLengths = edgeLengths;
				settings.EdgeWeights = edgeWeights;
				settings.Normalization = normalization;
				settings.EdgeCentralities = edgeCentralities;
			}
			return success;
		}
	}
}
