/*
 * Shared base for algorithms that reorder a graph's vertices. It snapshots the vertex list at
 * construction and lets a subclass sort that list with a comparer. Each vertex's rank is its
 * position after sorting.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Algorithms.Services;

namespace i2.Notebook.NuGraph.Algorithms.Ordering
{
	public abstract class OrderingAlgorithmBase<TGraph, TVertex, TEdge>
		: AlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		private readonly Func<TEdge, double> mEdgeWeight;
		private readonly List<TVertex> mOrderedVertices;

		public Func<TEdge, double> EdgeWeight
		{
			get { return this.mEdgeWeight; }
		}

		/// <summary>
		/// Rebuilt on every read from the current order, so before any sort the ranks follow
		/// enumeration order. For the order C, A, B the ranks are C=0, A=1, B=2.
		/// </summary>
		public PropertyMap<TVertex, Int32> VertexRank
		{
			get
			{
				Int32 rank = 0;
				PropertyMap<TVertex, Int32> vertexRanks = new PropertyMap<TVertex, Int32>(this.VisitedGraph.VertexCount);

				foreach (TVertex v in this.OrderedVertices)
					vertexRanks[v] = rank++;

				return vertexRanks;
			}
		}

		public List<TVertex> OrderedVertices
		{
			get { return this.mOrderedVertices; }
		}

		protected OrderingAlgorithmBase(IComputationComponent host, TGraph visitedGraph, Func<TEdge, double> edgeWeight)
			: base(host, visitedGraph)
		{
			this.mEdgeWeight = edgeWeight;
			this.mOrderedVertices = new List<TVertex>(visitedGraph.Vertices);
		}

		protected void ApplyVertexOrdering(IComparer<TVertex> vertexComparer)
		{
			// List.Sort is not stable, so vertices the comparer calls equal may end in any
			// relative order.
			this.mOrderedVertices.Sort(vertexComparer);
		}

		/// <summary>
		/// A null weight function gives every edge weight 1.0.
		/// </summary>
		protected Double GetEdgeWeight(TEdge e)
		{
			if (this.mEdgeWeight != null)
				return this.mEdgeWeight(e);
			return 1.0;
		}
	}
}
