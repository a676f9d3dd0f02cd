/*
 * Stores a directed graph in compressed sparse form. One array holds every edge, grouped by
 * vertex, and a dictionary maps each vertex to the half-open slice [StartIndex, EndIndex) of that
 * array that holds its out-edges. A second dictionary marks edges whose stored endpoints run
 * backwards, and Source and Target consult it, so an edge's direction can differ from its
 * Vertex1/Vertex2 order. Degree, adjacency and containment queries all come down to reading or
 * scanning one vertex's slice. The sort methods reorder the arrays in place, and the slice records
 * stay valid because they are keyed by vertex and store only slice bounds.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;
using i2.Notebook.NuGraph.Predicates;


namespace i2.Notebook.NuGraph.Representations
{
    ///<summary>
    ///	Compressed Sparse Matrix Directed Graph Class
    ///    A graph implemented using a Compressed Sparse Matrix
    ///    adjacency data structure. See the Boost Graph
    ///    Library for more details about the compressed
    ///    matrix representation.
    ///</summary>
    ///<typeparam name="TVertex">type of the vertices</typeparam>
    ///<typeparam name="TEdge">type of the edges</typeparam>
    public sealed
    class DirectedSparseMatrixGraph< TVertex, TEdge > :
        ISortableVertexListGraph< TVertex, TEdge >,
        ISortableDirectedAdjacencyListGraph< TVertex, TEdge >,
        IDirectedVertexAndEdgeListGraph< TVertex, TEdge >
    where
        TEdge : IEdge< TVertex >
    {
        /// <summary>
        /// Describes one vertex's block of mOutEdges; a vertex with no out-edges has StartIndex
        /// equal to EndIndex, which IsOutEdgesEmpty detects through Length.
        /// </summary>
        private
        class VertexRecord
        {
            /// <summary>
            /// StartIndex is inclusive and EndIndex exclusive, as the loops in OutEdges and
            /// ContainsEdge read them; SelfLoopCount is fixed when the record is built.
            /// </summary>
            public readonly int StartIndex;
            public readonly int EndIndex;
            public readonly int SelfLoopCount;

            public
            VertexRecord(
                int    startIndex ,
                int    endIndex   ,
                int    selfLoopCount
            )
            {
                this.StartIndex    = startIndex    ;
                this.EndIndex      = endIndex      ;
                this.SelfLoopCount = selfLoopCount ;
            }

            /// <summary>
            /// Out-degree of the vertex; for a slice from 4 to 7 it is 3.
            /// </summary>
            public
            int
            Length
            {
                get
                {
                    return ( this.EndIndex - this.StartIndex ) ;
                }
            }
        }

        /// <summary>
        /// All vertices; Vertices yields them in this order and SortVertices rearranges them in
        /// place.
        /// </summary>
        private readonly
        TVertex[]
            mVertices         ;

        /// <summary>
        /// Every edge, with each vertex's out-edges contiguous; EdgeCount and Edges come straight
        /// from this array.
        /// </summary>
        private readonly
        TEdge[]
            mOutEdges         ;

        /// <summary>
        /// Maps a vertex to its slice; ContainsVertex tests membership here rather than in
        /// mVertices, and the degree and out-edge methods index it directly.
        /// </summary>
        private readonly
        Dictionary< TVertex, VertexRecord >
            mVertexRecords    ;

        /// <summary>
        /// Only the keys matter to the code here: an edge present as a key has its direction
        /// flipped by Source and Target.
        /// </summary>
        private readonly
        Dictionary< TEdge, bool >
            mReversedEdges    ;

        /// <summary>
        /// Stores the given arrays and dictionaries by reference without checking that the records
        /// and the edge array agree, so the caller must build them consistently.
        /// </summary>
        private
        DirectedSparseMatrixGraph(
            TVertex[]                              vertices      ,
            TEdge[]                                outEdges      ,
            Dictionary< TVertex, VertexRecord >    vertexRecords ,
            Dictionary< TEdge, bool >              reversedEdges
        )
        {
            this.mVertices      = vertices      ;
            this.mOutEdges      = outEdges      ;
            this.mVertexRecords = vertexRecords ;
            this.mReversedEdges = reversedEdges ;
        }


        #region IGraph members

        public
        bool
        IsDirected
        {
            get
            {
                return true ;
            }
        }

        public
        bool
        AllowSelfLoops
        {
            get
            {
                return true ;
            }
        }

        public
        bool
        AllowParallelEdges
        {
            get
            {
                return true ;
            }
        }

        /// <summary>
        /// Returns Vertex1 unless the edge is a key in mReversedEdges, in which case the endpoints
        /// swap roles; Target mirrors this.
        /// </summary>
        public
        TVertex
        Source(
            TEdge e
        )
        {
            if ( !this.mReversedEdges.ContainsKey( e ) )
            {
                return e.Vertex1 ;
            }
            else
            {
                return e.Vertex2 ;
            }
        }

        public
        TVertex
        Target(
            TEdge e
        )
        {
            if ( !this.mReversedEdges.ContainsKey( e ) )
            {
                return e.Vertex2 ;
            }
            else
            {
                return e.Vertex1 ;
            }
        }

        /// <summary>
        /// Works only on the stored endpoints and ignores mReversedEdges: if v equals Vertex1 it
        /// returns Vertex2, otherwise Vertex1. So a vertex that is not an endpoint still gets
        /// Vertex1, and a self-loop gives back v.
        /// </summary>
        public
        TVertex
        Opposite(
            TEdge    e,
            TVertex  v
        )
        {
            if (!e.Vertex1.Equals(v))
            {
                return e.Vertex1;
            }
            else
            {
                return e.Vertex2;
            }
        }

        #endregion


        #region IVertexListGraph members

        public
        int
        VertexCount
        {
            get
            {
                return this.mVertices.Length ;
            }
        }

        public
        bool
        IsVerticesEmpty
        {
            get
            {
                return ( this.mVertices.Length == 0 ) ;
            }
        }

        /// <summary>
        /// Hands out the live array, so the order seen reflects any earlier SortVertices call.
        /// </summary>
        public
        IEnumerable< TVertex >
        Vertices
        {
            get
            {
                return this.mVertices;
            }
        }

        public
        bool
        ContainsVertex(
            TVertex  v
        )
        {
            return this.mVertexRecords.ContainsKey( v ) ;
        }

        #endregion


        #region IEdgeListGraph members

        public
        int
        EdgeCount
        {
            get
            {
                return this.mOutEdges.Length ;
            }
        }

        public
        bool
        IsEdgesEmpty
        {
            get
            {
                return ( this.mOutEdges.Length == 0 ) ;
            }
        }

        public
        IEnumerable< TEdge >
        Edges
        {
            get
            {
                return this.mOutEdges;
            }
        }

        /// <summary>
        /// Checks that both endpoints are known vertices, then scans only the source's slice with
        /// Equals, so the cost is the source's out-degree; an equal edge stored in another vertex's
        /// slice is not found.
        /// </summary>
        public
        bool
        ContainsEdge(
            TEdge  e
        )
        {
            //locate vertex
            TVertex u = this.Source( e ) ;
            VertexRecord rc_u;
            if ( !this.mVertexRecords.TryGetValue( u, out rc_u ) )
            {
                return false ;
            }

            // The target comes from Opposite of the source, which for a reversed edge yields
            // Vertex1.
            TVertex v = this.Opposite( e, u ) ;
            VertexRecord rc_v;
            if ( !this.mVertexRecords.TryGetValue( v, out rc_v ) )
            {
                return false ;
            }

            for ( int i = rc_u.StartIndex; i < rc_u.EndIndex; i++ )
            {
                if ( this.mOutEdges[ i ].Equals( e ) )
                {
                    return true ;
                }
            }

            return false ;
        }

        #endregion


        #region IAdjacencyListGraph members

        /// <summary>
        /// Adjacency here means out-adjacency; the four adjacency members forward to their OutEdges
        /// counterparts.
        /// </summary>
        public
        int
        AdjDegree(
            TVertex  v
        )
        {
            return this.OutDegree( v ) ;
        }

        public
        bool
        IsAdjEdgesEmpty(
            TVertex  v
        )
        {
            return this.IsOutEdgesEmpty( v ) ;
        }

        public
        IEnumerable< TEdge >
        AdjEdges(
            TVertex  v
        )
        {
            return this.OutEdges( v ) ;
        }

        public
        IEnumerable< TEdge >
        AdjEdges(
            TVertex  u,
            TVertex  v
        )
        {
            return this.OutEdges( u, v ) ;
        }

        #endregion


        #region ISortableAdjacencyListGraph members

        /// <summary>
        /// Sorts the vertex array in place; the slice records are keyed by vertex, so they stay
        /// correct and only the order of Vertices changes.
        /// </summary>
        public
        IEnumerable< TVertex >
        SortVertices(
            IComparer< TVertex >  comp
        )
        {
            Array.Sort< TVertex >( this.mVertices, comp ) ;
            return this.Vertices ;
        }

        public
        IEnumerable< TEdge >
        SortAdjEdges(
            TVertex               v    ,
            IComparer< TEdge >    comp
        )
        {
            return this.SortOutEdges( v, comp ) ;
        }

        #endregion


        #region IDirectedAdjacencyListGraph members

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a vertex not in the graph instead
        /// of returning 0.
        /// </summary>
        public
        int
        OutDegree(
            TVertex  v
        )
        {
            VertexRecord rc_u = this.mVertexRecords[ v ] ;
            return rc_u.Length;
        }

        public
        bool
        IsOutEdgesEmpty(
            TVertex  v
        )
        {
            VertexRecord rc_u = this.mVertexRecords[ v ] ;
            return ( rc_u.Length == 0 );
        }

        /// <summary>
        /// As an iterator, the record lookup and any KeyNotFoundException happen on the first
        /// MoveNext, not at the call. Edges are read from the live array at each step, so sorting
        /// the slice during enumeration changes what is seen.
        /// </summary>
        public
        IEnumerable< TEdge >
        OutEdges(
            TVertex  v
        )
        {
            VertexRecord rc_u = this.mVertexRecords[ v ] ;
            for ( int i = rc_u.StartIndex; i < rc_u.EndIndex; i++ )
            {
                yield return this.mOutEdges[ i ] ;
            }
        }

        /// <summary>
        /// Keeps those out-edges of u that the predicate built from u, v and this graph accepts.
        /// </summary>
        public
        IEnumerable< TEdge >
        OutEdges(
            TVertex  u,
            TVertex  v
        )
        {
            return CollectionUtilities.FindWhere< TEdge >( this.OutEdges( u ), new ConnectsEdgePredicate< TVertex, TEdge >( u, v, this ) ) ;
        }

        #endregion


        #region ISortableDirectedAdjacencyListGraph members

        /// <summary>
        /// Sorts only v's slice of the shared edge array, so every other vertex's StartIndex and
        /// EndIndex still point at its own edges. The order seen through Edges changes too, and
        /// Array.Sort is not stable, so equal edges may swap.
        /// </summary>
        public
        IEnumerable< TEdge >
        SortOutEdges(
            TVertex               v     ,
            IComparer< TEdge >    comp
        )
        {
            VertexRecord rc_u = this.mVertexRecords[ v ] ;
            Array.Sort( this.mOutEdges, rc_u.StartIndex, rc_u.Length, comp ) ;
            return this.OutEdges( v ) ;
        }

        #endregion
    }
}
