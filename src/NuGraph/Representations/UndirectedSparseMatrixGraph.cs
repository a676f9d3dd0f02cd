/*
 * Builds a read-only, compressed adjacency layout of an undirected multigraph from any graph that
 * can list its vertices and edges, then answers vertex, edge and incidence queries from it.
 * FromGraph counts each vertex's incident edge slots, turns the counts into contiguous ranges of
 * one shared edge array, and fills those ranges, so each vertex owns the slice between its
 * record's start and end. A dictionary maps each vertex to its record position. Sorting vertices
 * reorders the records and rewrites that map, while sorting a vertex's edges reorders its slice in
 * place, and both change the order later enumerations see.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Representations
{
	public sealed class UndirectedSparseMatrixGraph<TVertex, TEdge>
		: ISortableVertexListGraph<TVertex, TEdge>, ISortableUndirectedAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		private readonly int mVertexCount;
		/// <summary>
		/// Maps each vertex to its current position in mVertexRecords; SortVertices rewrites it, so
		/// positions hold only until the next sort.
		/// </summary>
		private readonly Dictionary<TVertex, int> mVertexIndexes;
		/// <summary>
		/// One record per vertex plus a trailing sentinel at index mVertexCount with an empty
		/// range; enumerations and sorts stop before it.
		/// </summary>
		private readonly VertexRecord[] mVertexRecords;
		/// <summary>
		/// Edges of the source graph counted once each, unlike the slot count of mAdjEdges.
		/// </summary>
		private readonly int mEdgeCount;
		/// <summary>
		/// Edge slots grouped by vertex: a non-loop edge appears in both endpoints' ranges, a
		/// self-loop only once in its vertex's range, so edges (a,b) and (a,a) fill three slots.
		/// </summary>
		private readonly TEdge[] mAdjEdges;

		private UndirectedSparseMatrixGraph(int vertexCount, Dictionary<TVertex, int> vertexIndexes, VertexRecord[]	vertexRecords,
			int edgeCount, TEdge[] adjEdges)
		{
			mVertexCount = vertexCount;
			mVertexIndexes = vertexIndexes;
			mVertexRecords = vertexRecords;
			mEdgeCount = edgeCount;
			mAdjEdges = adjEdges;
		}

		public static UndirectedSparseMatrixGraph<TVertex, TEdge> FromGraph<TGraph>(TGraph visitedGraph)
			where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		{
			int vertexCount = visitedGraph.VertexCount;

			var vertexIndexes = new Dictionary<TVertex, int>(vertexCount);
			
			int index = 0;
			foreach(TVertex v in visitedGraph.Vertices)
			{
				vertexIndexes.Add(v, index++);
			}
			
			var degree = new int[vertexCount];
			var loopCounts = new int[vertexCount];
			
			int edgeCount = 0;
			// First pass counts slots per vertex: a non-loop edge adds one slot to each endpoint
			// and two to edgeCount, a self-loop adds one slot and is also tallied in loopCounts.
			// An endpoint missing from vertexIndexes makes the indexer throw KeyNotFoundException.
			foreach(var e in visitedGraph.Edges)
			{
				TVertex v1 = e.Vertex1;
				TVertex v2 = e.Vertex2;
				
				int i = vertexIndexes[v1];
				degree[i]++;
				edgeCount++;
				if(v1.Equals(v2))
				{
					loopCounts[i]++;
				}
				else
				{
					int j = vertexIndexes[v2];
					degree[j]++;
					edgeCount++;
				}
			}

			index=0;
			int curEdgeIndex = 0;
			
			var vertexRecords = new VertexRecord[vertexCount+1];
			// Second pass turns counts into ranges by running sum, e.g. degrees 2, 1, 0 give
			// [0,2), [2,3), [3,3); it relies on Vertices enumerating in the same order as the
			// first loop.
			foreach(TVertex v in visitedGraph.Vertices)
			{
				int nextEdgeIndex = curEdgeIndex + degree[index];
				vertexRecords[index] = new VertexRecord(v, curEdgeIndex, nextEdgeIndex, loopCounts[index]);
				// From here degree serves as each vertex's insertion cursor, starting at its range
				// start.
				degree[index] = curEdgeIndex;
				curEdgeIndex = nextEdgeIndex;
				index++;
			}
			// Sentinel with an empty range at the end of all slots; it is not counted in
			// mVertexCount.
			vertexRecords[index] = new VertexRecord(default(TVertex), curEdgeIndex, curEdgeIndex, 0);

			var adjEdges = new TEdge[edgeCount];
			// Third pass drops each edge at its endpoints' cursors and advances them; afterwards
			// every cursor equals its range end, so each range is exactly filled.
			foreach(TEdge e in visitedGraph.Edges)
			{
				TVertex source = e.Vertex1;
				TVertex target = e.Vertex2;
				
				int i = vertexIndexes[source];
				adjEdges[degree[i]++] = e;

				if(! source.Equals(target))
				{
					int j = vertexIndexes[target];
					adjEdges[degree[j]++] = e;
				}
			}
			
			return new UndirectedSparseMatrixGraph<TVertex, TEdge>(vertexCount, vertexIndexes, vertexRecords,
					visitedGraph.EdgeCount, adjEdges);
		}
		
		
		// IGraph implementation
		public bool IsDirected { get { return false; } }
		public bool AllowSelfLoops { get { return true; } }
		public bool AllowParallelEdges { get { return true; } }
		
		public TVertex Source(TEdge e)
		{
			return e.Vertex1;
		}
		public TVertex Target(TEdge e)
		{
			return e.Vertex2;
		}
		public TVertex Opposite(TEdge e, TVertex v)
		{
			// For a non-loop edge this is the endpoint other than v, for a self-loop it is v
			// itself; if v is neither endpoint, Vertex1 is returned.
			return ! e.Vertex1.Equals(v) ? e.Vertex1 : e.Vertex2;
		}

		public int VertexCount { get { return mVertexCount; } }
		public bool IsVerticesEmpty { get { return mVertexCount == 0; } }
		public IEnumerable<TVertex> Vertices
		{
			get
			{
				for(int i=0; i < mVertexCount; i++)
				{
					yield return mVertexRecords[i].Vertex;
				}
			}
		}
		
		public bool ContainsVertex(TVertex v)
		{
			return mVertexIndexes.ContainsKey(v);
		}

		public int EdgeCount { get { return mEdgeCount; } }
		public bool IsEdgesEmpty { get { return mEdgeCount == 0; } }
		public IEnumerable<TEdge> Edges
		{
			get
			{
				for(int i=0; i < mVertexCount; i++)
				{
					VertexRecord vr = mVertexRecords[i];
					for(int j=vr.StartIndex; j < vr.EndIndex; j++)
					{
						TEdge e = mAdjEdges[j];
						// Yielding only from Vertex1's record makes a non-loop edge stored twice
						// and a loop stored once each appear exactly once, in record order as left
						// by any sorts.
						if(e.Vertex1.Equals(vr.Vertex))
							yield return e; // only yield edge once
					}
				}
			}
		}
		
		public bool ContainsEdge(TEdge e)
		{
			int i;
			if(! mVertexIndexes.TryGetValue(e.Vertex1, out i))
				return false;
			VertexRecord vr1 = mVertexRecords[i];
			
			int j;
			if(! mVertexIndexes.TryGetValue(e.Vertex2, out j))
				return false;
			VertexRecord vr2 = mVertexRecords[j];
			
			// Scans whichever endpoint's range is shorter, since the edge is stored in both; the
			// edge type's Equals decides a match.
			int start = vr1.StartIndex;
			int end = vr1.EndIndex;
			if(vr2.Length < vr1.Length)
			{
				start = vr2.StartIndex;
				end = vr2.EndIndex;
			}
			
			for(int n=start; n < end; n++)
			{
				if(mAdjEdges[n].Equals(e))
					return true;
			}

			return false;
		}
		
		
		// IUndirectedAdjacencyGraph implementation
		public int AdjDegree(TVertex v)
		{
			return UDegree(v);
		}
		public bool IsAdjEdgesEmpty(TVertex v)
		{
			return IsUEdgesEmpty(v);
		}
		public IEnumerable<TEdge> AdjEdges(TVertex v)
		{
			return UEdges(v);
		}
		public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
		{
			return UEdges(u, v);
		}
		
		public int UDegree(TVertex v)
		{
			int i;
			if(! mVertexIndexes.TryGetValue(v, out i))
				throw new Exceptions.VertexNotFoundException(v.ToString());

			VertexRecord vr = mVertexRecords[i];
			// A self-loop fills one slot but adds two to the degree, so LoopCount is added back:
			// with edges (a,b) and (a,a), a has Length 2 and degree 3.
			return vr.Length + vr.LoopCount;
		}
		public bool IsUEdgesEmpty(TVertex v)
		{
			return UDegree(v) == 0;
		}
		public IEnumerable<TEdge> UEdges(TVertex v)
		{
			// Being an iterator, this lookup and its VertexNotFoundException run only when
			// enumeration begins, not at the call.
			int i;
			if(! mVertexIndexes.TryGetValue(v, out i))
				throw new Exceptions.VertexNotFoundException(v.ToString());
			
			VertexRecord vr = mVertexRecords[i];
			for(int j=vr.StartIndex; j < vr.EndIndex; j++)
			{
				TEdge e = mAdjEdges[j];
				yield return e;
			}
		}
		public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
		{
			// Filters u's incident edges with a ConnectsEdgePredicate built from u, v and this
			// graph.
			return CollectionUtilities.FindWhere(UEdges(u), new Predicates.ConnectsEdgePredicate<TVertex, TEdge>(u, v, this));
		}
		
		
		// ISortableVertexListGraph implementation
		public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
		{
			// Only the first mVertexCount records are sorted, so the sentinel stays last; each
			// record carries its own edge range, so mAdjEdges is untouched and only the index map
			// is rebuilt.
			Array.Sort(mVertexRecords, 0, mVertexCount,
				Comparer<VertexRecord>.Create((VertexRecord vr1, VertexRecord vr2) => comp.Compare(vr1.Vertex, vr2.Vertex)));
			for(int i=0; i < mVertexCount; i++)
			{
				mVertexIndexes[mVertexRecords[i].Vertex] = i;
			}
			return Vertices;
		}
		
		// ISortableUndirectedAdjacencyListGraph implementation
		public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
		{
			return SortUEdges(v, comp);
		}
		public IEnumerable<TEdge> SortUEdges(TVertex v, IComparer<TEdge> comp)
		{
			int i;
			if(! mVertexIndexes.TryGetValue(v, out i))
				throw new Exceptions.VertexNotFoundException(v.ToString());

			VertexRecord vr = mVertexRecords[i];
			// Sorts only this vertex's slice of the shared array; the copy of a non-loop edge in
			// its other endpoint's range keeps its place.
			Array.Sort(mAdjEdges, vr.StartIndex, vr.Length, comp);
			return UEdges(v);
		}
		
		
		/// <summary>
		/// One vertex's slice [StartIndex, EndIndex) of mAdjEdges and how many of those entries are
		/// self-loops.
		/// </summary>
		private struct VertexRecord
		{
			private readonly TVertex mVertex;
			private readonly int mStartIndex;
			private readonly int mEndIndex;
			private readonly int mLoopCount;
			
			public TVertex Vertex { get { return mVertex; } }
			public int StartIndex { get { return mStartIndex; } }
			public int EndIndex { get { return mEndIndex; } }
			public int LoopCount { get { return mLoopCount; } }
			public int Length { get { return mEndIndex - mStartIndex; } }
			
			public VertexRecord(TVertex v, int startIndex, int endIndex, int loopCount)
			{
				mVertex = v;
				mStartIndex = startIndex;
				mEndIndex = endIndex;
				mLoopCount = loopCount;
			}
		}
	}
}
