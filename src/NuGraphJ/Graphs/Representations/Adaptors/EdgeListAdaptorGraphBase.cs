/*
 * Forms an abstract base that forwards graph, vertex and adjacency queries to one wrapped graph,
 * held for the object's lifetime. Direction, loop and parallel-edge flags, endpoints and vertex
 * queries pass through unchanged. The four edge-list members call GraphUtilities helpers with the
 * wrapped graph instead, and Opposite works from the edge alone.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors {
	public abstract class EdgeListAdaptorGraphBase<TGraph, TVertex, TEdge> :
		IAdjacencyListGraph<TVertex, TEdge>, IVertexAndEdgeListGraph<TVertex, TEdge>
		where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex> {

		/// <summary>
		/// Assigned only in the constructor, which rejects null, so members use it without further
		/// checks.
		/// </summary>
		private TGraph mVisitedGraph;

		protected EdgeListAdaptorGraphBase (TGraph visitedGraph) {
			if (visitedGraph == null) {
				throw new ArgumentNullException ("visitedGraph");
			}
			mVisitedGraph = visitedGraph;
		}

		public TGraph VisitedGraph {
			get {
				return mVisitedGraph;
			}
		}

		public bool IsDirected {
			get {
				return mVisitedGraph.IsDirected;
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

		/// <summary>
		/// Unlike Source and Target, this does not consult the wrapped graph; only the edge and
		/// vertex reach the helper.
		/// </summary>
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

		/// <summary>
		/// EdgeCount, IsEdgesEmpty, Edges and ContainsEdge pass the wrapped graph with a true flag
		/// to GraphUtilities, because TGraph's constraint does not require it to list its own
		/// edges.
		/// </summary>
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
	}
}
