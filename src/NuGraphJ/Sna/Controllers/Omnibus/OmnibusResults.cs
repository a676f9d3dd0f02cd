/*
 * Holds the per-vertex and per-edge result maps of a combined social-network-analysis run,
 * creating only the maps that the given OmnibusSettings ask for. The constructor reads the
 * settings flags once. Any map it does not create stays null, and its property then returns null,
 * so readers must check before use. The Directed flag adds an "In" map alongside coreness, degree
 * and closeness. For eigenvector centrality the Directed flag instead swaps the single map for a
 * hub map and an authority map. The maps are presized from the vertex and edge counts and start
 * empty.
 */
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Omnibus
{
	public class OmnibusResults<TVertex, TEdge> : SnaResults
		where TEdge : IEdge<TVertex>
	{
		private Dictionary<TVertex, double> mCoreness;
		private Dictionary<TVertex, double> mInCoreness;
		private Dictionary<TVertex, double> mDegreeCentrality;
		private Dictionary<TVertex, double> mInDegreeCentrality;
		private Dictionary<TVertex, double> mClosenessCentrality;
		private Dictionary<TVertex, double> mInClosenessCentrality;
		private Dictionary<TVertex, double> mBetweennessCentrality;
		private Dictionary<TEdge, double> mEdgeBetweennessCentrality;
		private Dictionary<TVertex, double> mEigenvectorCentrality;
		private Dictionary<TVertex, double> mHubCentrality;
		private Dictionary<TVertex, double> mAuthorityCentrality;

		/// <summary>
		/// Every map created here is empty; the counts only set initial capacity. Flags are read
		/// only at construction, so changing the settings afterwards does not add or remove maps.
		/// </summary>
		public OmnibusResults(OmnibusSettings settings, int vertexCount, int edgeCount)
			: base("OMNIBUS-RESULTS-TAG")
		{
			if (settings.DoKCores)
			{
				mCoreness = new Dictionary<TVertex, double>(vertexCount);
				if (settings.DirectedEdges)
				{
					mInCoreness = new Dictionary<TVertex, double>(vertexCount);
				}
			}
			if (settings.DoDegreeCentrality)
			{
				mDegreeCentrality = new Dictionary<TVertex, double>(vertexCount);
				if (settings.DirectedEdges)
				{
					mInDegreeCentrality = new Dictionary<TVertex, double>(vertexCount);
				}
			}
			if (settings.DoClosenessCentrality)
			{
				mClosenessCentrality = new Dictionary<TVertex, double>(vertexCount);
				if (settings.DirectedEdges)
				{
					mInClosenessCentrality = new Dictionary<TVertex, double>(vertexCount);
				}
			}
			if (settings.DoBetweennessCentrality)
			{
				mBetweennessCentrality = new Dictionary<TVertex, double>(vertexCount);
				// Edge betweenness needs both flags, so EdgeCentralities on its own creates no
				// map.
				if (settings.EdgeCentralities)
				{
					mEdgeBetweennessCentrality = new Dictionary<TEdge, double>(edgeCount);
				}
			}
			// With DirectedEdges set, EigenvectorCentrality stays null and only HubCentrality and
			// AuthorityCentrality exist; without it the reverse holds.
			if (settings.DoEigenvectorCentrality)
			{
				//Directed graph represented as hubs and authorities.
				if (settings.DirectedEdges)
				{
					mHubCentrality = new Dictionary<TVertex, double>(vertexCount);
					mAuthorityCentrality = new Dictionary<TVertex, double>(vertexCount);
				}
				//Undirected graph represented as a single measure of eigenvector centrality.
				else
				{
					mEigenvectorCentrality = new Dictionary<TVertex, double>(vertexCount);
				}
			}
		}

		/// <summary>
		/// Each getter returns the field itself, so anything a caller writes into the returned
		/// dictionary is what later readers of this property see.
		/// </summary>
		public Dictionary<TVertex, double> Coreness
		{
			get { return mCoreness; }
		}
		public Dictionary<TVertex, double> InCoreness
		{
			get { return mInCoreness; }
		}
		public Dictionary<TVertex, double> DegreeCentrality
		{
			get { return mDegreeCentrality; }
		}
		public Dictionary<TVertex, double> InDegreeCentrality
		{
			get { return mInDegreeCentrality; }
		}
		public Dictionary<TVertex, double> ClosenessCentrality
		{
			get { return mClosenessCentrality; }
		}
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
		public Dictionary<TVertex, double> HubCentrality
		{
			get { return mHubCentrality; }
		}
		public Dictionary<TVertex, double> AuthorityCentrality
		{
			get { return mAuthorityCentrality; }
		}
	}
}
