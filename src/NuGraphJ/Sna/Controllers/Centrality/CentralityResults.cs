/*
 * Holds the output collections of one centrality run, allocating only those the settings ask for,
 * so every measure not requested stays null. Dictionaries are presized to the vertex or edge
 * count. CentralityController passes them to its calculators, which fill them in, and the
 * properties expose those same instances. The base class stores the tag trimmed and lowercased.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Centrality
{
	public class CentralityResults<TVertex, TEdge> : SnaResults
		where TEdge : IEdge<TVertex>
	{
		private Dictionary<TVertex, double> mDegreeCentrality;
		private Dictionary<TVertex, double> mInDegreeCentrality;
		private Dictionary<TVertex, double> mClosenessCentrality;
		private Dictionary<TVertex, double> mInClosenessCentrality;
		private Dictionary<TVertex, double> mBetweennessCentrality;
		private Dictionary<TEdge, double> mEdgeBetweennessCentrality;
		private Dictionary<TVertex, double> mEigenvectorCentrality;
		private Dictionary<TVertex, double> mHubCentrality;
		private Dictionary<TVertex, double> mAuthorityCentrality;
		private List<TVertex> mHitsErrorA;
		private List<TVertex> mHitsErrorB;

		/// <summary>
		/// Example: DoDegreeCentrality and DirectedEdges set, everything else off, gives
		/// DegreeCentrality and InDegreeCentrality with capacity vertexCount, and every other
		/// property returns null.
		/// </summary>
		public CentralityResults(CentralitySettings settings, int vertexCount, int edgeCount)
			: base("CENTRALITY-RESULTS-TAG")
		{
			if (settings.DoDegreeCentrality)
			{
				mDegreeCentrality = new Dictionary<TVertex, double>(vertexCount);
				if (settings.DirectedEdges)
					mInDegreeCentrality = new Dictionary<TVertex, double>(vertexCount);
			}
			if (settings.DoClosenessCentrality)
			{
				mClosenessCentrality = new Dictionary<TVertex, double>(vertexCount);
				if (settings.DirectedEdges)
					mInClosenessCentrality = new Dictionary<TVertex, double>(vertexCount);
			}
			if (settings.DoBetweennessCentrality)
			{
				mBetweennessCentrality = new Dictionary<TVertex, double>(vertexCount);
				// Edge betweenness is the only collection sized by edgeCount and depends on
				// EdgeCentralities as well as DoBetweennessCentrality.
				if (settings.EdgeCentralities)
					mEdgeBetweennessCentrality = new Dictionary<TEdge, double>(edgeCount);
			}
			if (settings.DoEigenvectorCentrality)
			{
				// Directedness picks the form of eigenvector output: hub and authority
				// dictionaries for directed graphs, a single EigenvectorCentrality dictionary
				// otherwise, never both.
				if (settings.DirectedEdges)
				{
					mHubCentrality = new Dictionary<TVertex, double>(vertexCount);
					mAuthorityCentrality = new Dictionary<TVertex, double>(vertexCount);
					// The error lists start empty rather than presized, and they exist only for
					// directed graphs with ReportHitsErrors set.
					if (settings.ReportHitsErrors)
					{
						mHitsErrorA = new List<TVertex>();
						mHitsErrorB = new List<TVertex>();
					}
				}
				else
				{
					mEigenvectorCentrality = new Dictionary<TVertex, double>(vertexCount);
				}
			}
		} // End of constructor.

		public Dictionary<TVertex, double> DegreeCentrality { get { return mDegreeCentrality; } }
		public Dictionary<TVertex, double> InDegreeCentrality { get { return mInDegreeCentrality; } }
		public Dictionary<TVertex, double> ClosenessCentrality { get { return mClosenessCentrality; } }
		public Dictionary<TVertex, double> InClosenessCentrality
		{
			get { return mInClosenessCentrality; }
		}
		public Dictionary<TVertex, double> BetweennessCentrality
		{
			get { return mBetweennessCentrality; }
		}
		public Dictionary<TEdge, double> EdgeBetweennessCentrality
		{
			get { return mEdgeBetweennessCentrality; }
		}
		public Dictionary<TVertex, double> EigenvectorCentrality
		{
			get { return mEigenvectorCentrality; }
		}
		public Dictionary<TVertex, double> HubCentrality { get { return mHubCentrality; } }
		public Dictionary<TVertex, double> AuthorityCentrality { get { return mAuthorityCentrality; } }
		public List<TVertex> HitsErrorA { get { return mHitsErrorA; } }
		public List<TVertex> HitsErrorB { get { return mHitsErrorB; } }
	} // End of CentralityResults class.
} // End of namespace.
