/*
 * Wraps a directed adjacency-list graph and adds in-edge queries to it. The constructor walks the
 * edges once and groups each under its target vertex in a dictionary, which InDegree, InEdges and
 * Degree then read. Vertex, out-edge and adjacency queries pass straight to the wrapped graph, and
 * the edge-list queries go through GraphUtilities. Only the constructor fills the index, so it
 * reflects the wrapped graph's edges at that moment.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;
using i2.Notebook.NuGraphJ.Graphs.Predicates;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors {
	public sealed class BidirectionalDirectedGraph<TGraph, TVertex, TEdge> :
		IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IDirectedAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex> {

		private readonly TGraph mVisitedGraph;
		/// <summary>
		/// Maps each target vertex to the edges ending at it, in the order Edges yielded them; a
		/// vertex with no in-edges has no key at all.
		/// </summary>
		private readonly Dictionary<TVertex, List<TEdge>> mInEdges;

		public TGraph VisitedGraph {
			get {
				return mVisitedGraph;
			}
		}

		public BidirectionalDirectedGraph (TGraph visitedGraph) {
			if (visitedGraph == null) {
				throw new ArgumentNullException ("visitedGraph");
			}
			// Must be assigned before the loop below, because Edges reads mVisitedGraph.
			mVisitedGraph = visitedGraph;
			// VertexCount is only a capacity hint; there is at most one entry per distinct target.
			mInEdges = new Dictionary<TVertex, List<TEdge>> (mVisitedGraph.VertexCount);
			foreach (TEdge edge in Edges) {
				TVertex target = mVisitedGraph.Target (edge);
				List<TEdge> inEdges;
				if (!mInEdges.TryGetValue (target, out inEdges)) {
					inEdges = new List<TEdge> ();
					mInEdges.Add (target, inEdges);
				}
				inEdges.Add (edge);
			}
		}

		/// <summary>
		/// True whatever the wrapped graph says, since the type constraint requires a directed
		/// adjacency graph.
		/// </summary>
		public bool IsDirected {
			get {
				return true;
			}
		}

		public bool AllowSelfLoops {
			get {
				return mVisitedGraph.AllowSelfLoops;
			}
		}

		public bool AllowParallelEdges {
			get {
				return mVisitedGraph.AllowParallelEdges;
			}
		}

		public TVertex Source (TEdge e) {
			return mVisitedGraph.Source (e);
		}

		public TVertex Target (TEdge e) {
			return mVisitedGraph.Target (e);
		}

		public TVertex Opposite (TEdge e, TVertex v) {
			return GraphUtilities.Opposite<TVertex, TEdge> (e, v);
		}

		public int VertexCount {
			get {
				return mVisitedGraph.VertexCount;
			}
		}

		public bool IsVerticesEmpty {
			get {
				return mVisitedGraph.IsVerticesEmpty;
			}
		}

		public IEnumerable<TVertex> Vertices {
			get {
				return mVisitedGraph.Vertices;
			}
		}

		public bool ContainsVertex (TVertex v) {
			return mVisitedGraph.ContainsVertex (v);
		}

		public int EdgeCount {
			get {
				return GraphUtilities.GetEdgeCount<TGraph, TVertex, TEdge> (mVisitedGraph, true);
			}
		}

		public bool IsEdgesEmpty {
			get {
				return GraphUtilities.GetIsEdgesEmpty<TGraph, TVertex, TEdge> (mVisitedGraph, true);
			}
		}

		public IEnumerable<TEdge> Edges {
			get {
				return GraphUtilities.GetEdges<TGraph, TVertex, TEdge> (mVisitedGraph, true);
			}
		}

		public bool ContainsEdge (TEdge e) {
			return GraphUtilities.GetContainsEdge<TGraph, TVertex, TEdge> (mVisitedGraph, e, true);
		}

		public int AdjDegree (TVertex v) {
			return mVisitedGraph.AdjDegree (v);
		}

		public bool IsAdjEdgesEmpty (TVertex v) {
			return mVisitedGraph.IsAdjEdgesEmpty (v);
		}

		public IEnumerable<TEdge> AdjEdges (TVertex v) {
			return mVisitedGraph.AdjEdges (v);
		}

		public IEnumerable<TEdge> AdjEdges (TVertex u, TVertex v) {
			return mVisitedGraph.AdjEdges (u, v);
		}

		public int OutDegree (TVertex v) {
			return mVisitedGraph.OutDegree (v);
		}

		public bool IsOutEdgesEmpty (TVertex v) {
			return mVisitedGraph.IsOutEdgesEmpty (v);
		}

		public IEnumerable<TEdge> OutEdges (TVertex v) {
			return mVisitedGraph.OutEdges (v);
		}

		public IEnumerable<TEdge> OutEdges (TVertex u, TVertex v) {
			return mVisitedGraph.OutEdges (u, v);
		}

		/// <summary>
		/// A self-loop sits in both v's in-edges and its out-edges, so it counts twice: in-edges
		/// a→v and v→v plus out-edges v→v, v→b and v→c give 2 + 3 = 5.
		/// </summary>
		public int Degree (TVertex v) {
			return InDegree (v) + mVisitedGraph.OutDegree (v);
		}

		/// <summary>
		/// A vertex missing from the index gives 0 rather than an error, whether it has no in-edges
		/// or is not in the graph.
		/// </summary>
		public int InDegree (TVertex v) {
			List<TEdge> inEdges;
			if (mInEdges.TryGetValue (v, out inEdges)) {
				return inEdges.Count;
			} else {
				return 0;
			}
		}

		public bool IsInEdgesEmpty (TVertex v) {
			return (InDegree (v) == 0);
		}

		/// <summary>
		/// The lookup runs only when enumeration starts, and yielding items one by one keeps
		/// callers from reaching the stored list.
		/// </summary>
		public IEnumerable<TEdge> InEdges (TVertex v) {
			List<TEdge> inEdges;
			if (mInEdges.TryGetValue (v, out inEdges)) {
				foreach (TEdge edge in inEdges) {
					yield return edge;
				}
			}
		}

		public IEnumerable<TEdge> InEdges (TVertex u, TVertex v) {
			// The edges from v into u, as BGraph.InEdges(u, v): the in-edges of u whose source is v.
			return NgCollectionUtilities.FindWhere<TEdge> (InEdges (u), new ConnectsEdgePredicate<TVertex, TEdge> (v, u, this));
		}
	}
}
