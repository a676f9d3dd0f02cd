/*
 * Models an nx-by-ny four-connected grid as a directed graph without storing any edges. Vertices
 * are the integers 0 to nx*ny-1, laid out row by row (index = y*nx + x), and every pair of
 * horizontal or vertical neighbours is joined by one edge in each direction. All queries recompute
 * positions through VertexPosition and VertexAt, so the only state is the two side lengths and the
 * counts derived from them. Edges enumerates edges in four blocks (rightward, leftward, y+1, y-1),
 * and EdgeIndex maps an edge to its position in that order. OutEdges and InEdges list neighbours
 * in the fixed order x+1, y-1, x-1, y+1, and the face-cycle methods rely on that order to step
 * around a vertex.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;


namespace i2.Notebook.NuGraph.Representations
{
    ///<summary>
    ///	GridGraph2D Class
    ///    A standard four-connected 2D grid graph class. The
    ///    two dimensions are x and y.
    ///</summary>
    public
    class GridGraph2D : Concepts.Traversals.IBidirectionalVertexAndEdgeListGraph< int, GridEdge >
    {
        /// <summary>
        /// Side lengths in x and y, fixed for the life of the graph.
        /// </summary>
        private readonly
        int
            mNX;
        private readonly
        int
            mNY;

        /// <summary>
        /// Cached counts: mNX*mNY vertices, and (mNX-1)*mNY horizontal plus (mNY-1)*mNX vertical
        /// neighbour pairs, each counted once per direction.
        /// </summary>
        private readonly
        int
            mVertexCount;
        private readonly
        int
            mEdgeCount;

        /// <summary>
        /// Square grid of side nxy.
        /// </summary>
        public
        GridGraph2D(
            int nxy
        )
            :
            this( nxy, nxy )
        {
        }

        public
        GridGraph2D(
            int nx,
            int ny
        )
        {
            this.mNX = nx;
            this.mNY = ny;

            this.mVertexCount = this.mNX * this.mNY;
            // Each neighbour pair is counted twice, once per direction; a 3-by-2 grid has 2*2*2 +
            // 2*1*3 = 14 edges over 6 vertices.
            this.mEdgeCount   = 2 * ( this.mNX - 1 ) * this.mNY + 2 * ( this.mNY - 1 ) * this.mNX;
        }

        #region members

        ///<summary>
        ///	Number of Dimensions
        ///</summary>
        public
        int
        Dimensions
        {
            get
            {
                return 2 ;
            }
        }

        public
        enum
        Dimension
        {
            X,
            Y
        }

        public
        int
        Length(
            Dimension  dim
        )
        {
            return ( dim == Dimension.X ) ? this.mNX : this.mNY ;
        }

        /// <summary>
        /// No dimension wraps around, which is why NextVertex returns -1 past the border instead of
        /// folding back.
        /// </summary>
        public
        bool
        Wrapped(
            Dimension  dim
        )
        {
            return false ;
        }

        /// <summary>
        /// Vertices are already their own indices, so this is the identity.
        /// </summary>
        public
        int
        VertexIndex(
            int  v
        )
        {
            return v;
        }

        /// <summary>
        /// Maps an edge to its position in the order Edges yields: rightward, leftward, y+1 and y-1
        /// blocks in turn. Pairs that are not neighbours give -1. In a 3-by-2 grid, (0,1) gives 0,
        /// (1,0) gives 2*(2+0)+0 = 4, (0,3) gives 8, and (3,0) gives 8+3*(2+0-1)+0 = 11.
        /// </summary>
        public
        int
        EdgeIndex(
            GridEdge  e
        )
        {
            int x1 = -1;
            int y1 = -1;
            this.VertexPosition( e.Vertex1, out x1, out y1 );

            int x2 = -1;
            int y2 = -1;
            this.VertexPosition( e.Vertex2, out x2, out y2 );

            int index = -1;
            //X-Edges enumerated first
            if ( y1 == y2 )
            {
                if ( x2 == x1 + 1 )
                {
                    index = ( mNX - 1 ) * y1 + x1 ;
                }
                else if ( x2 == x1 - 1 )
                {
                    // Leftward edges are indexed by the smaller x2, and their block of (mNX-1)*mNY
                    // edges starts right after the rightward block.
                    index = ( mNX - 1 ) * ( mNY + y2 ) + x2 ;
                }
            }
            else if ( x1 == x2 )
            {
                // Vertical edges follow all 2*(mNX-1)*mNY horizontal ones.
                int offset = 2 * ( mNX - 1 ) * mNY;
                if ( y2 == y1 + 1 )
                {
                    index = offset + mNX * y1 + x1 ;
                }
                else if ( y2 == y1 - 1 )
                {
                    // Edges toward y-1 start after the mNX*(mNY-1) edges toward y+1 and are
                    // indexed by the lower end y2.
                    index = offset + mNX * ( mNY + y2 - 1 ) + x2 ;
                }
            }

            return index;
        }

        ///<summary>
        ///	Vertex Index
        ///    Find the vertex index of the vertex at the given position.
        ///</summary>
        ///<param name="x">the x-value of the position</param>
        ///<param name="y">the y-value of the position</param>
        ///<returns>the index of the vertex</returns>
        public
        int
        VertexAt(
            int x,
            int y
        )
        {
            // Row-major, the inverse of VertexPosition: (1,1) in a 3-wide grid is 1*3+1 = 4; the
            // caller must keep x and y in range.
            return y * this.mNX + x;
        }

        ///<summary>
        ///	Vertex Position
        ///    Find the position of the vertex with the given index.
        ///</summary>
        ///<param name="v">the index of the vertex</param>
        ///<param name="x">the x-value of the position</param>
        ///<param name="y">the y-value of the position</param>
        public
        void
        VertexPosition(
            int   v,
            out   int   x,
            out   int   y
        )
        {
            // Integer division gives the row and the remainder gives the column, so v = 4 with mNX
            // = 3 gives y = 1, x = 1.
            y = v / this.mNX;
            x = v - y * this.mNX;
        }


        /**
         * Returns the index of the vertex steps steps in dimension dim from
         * vertex v.  Returns -1 if there is no such vertex.
         */
        public
        int
        NextVertex(
            int            v,
            Dimension      dim,
            int            steps
        )
        {
            // Steps may be negative, and the result is range-checked only along the chosen
            // dimension: for v = 4 in a 3-by-2 grid, 2 steps in X gives x = 3, which is outside,
            // so the result is -1.
            int x1 = -1;
            int y1 = -1;
            this.VertexPosition( v, out x1, out y1 );

            int next = -1;
            if ( dim == Dimension.X )
            {
                int x2 = x1 + steps;
                next = ( ( x2 >= 0 ) && ( x2 < this.mNX ) ) ? this.VertexAt( x2, y1 ) : -1 ;
            }
            else
            {
                int y2 = y1 + steps;
                next = ( ( y2 >= 0 ) && ( y2 < this.mNY ) ) ? this.VertexAt( x1, y2 ) : -1 ;
            }

            return next;
        }

        ///<summary>
        ///	AdjVertices
        ///    Returns a collection of vertices adjacent to the vertex v.
        ///</summary>
        ///<param name="v">vertex for which the adjacent vertices are to be searched for</param>
        ///<returns>an IEnumerable containing the collection of adjacent vertices</returns>
        public
        IEnumerable< int >
        AdjVertices(
            int  v
        )
        {
            int x = -1;
            int y = -1;
            this.VertexPosition( v, out x, out y );

            // Neighbours come out in the order x+1, y-1, x-1, y+1, the same order OutEdges and
            // InEdges use; a corner vertex gets two and a side vertex three.
            if ( x + 1 < this.mNX ) yield return v + 1     ;
            if ( y     > 0      ) yield return v - mNX   ;
            if ( x     > 0      ) yield return v - 1     ;
            if ( y + 1 < this.mNY ) yield return v + mNX  ;
        }


        /// <summary>
        /// The edge with source and target swapped, which is also a grid edge whenever e is.
        /// </summary>
        public
        GridEdge
        ReversalEdge(
            GridEdge  e
        )
        {
            return new GridEdge( e.Vertex2, e.Vertex1 ) ;
        }

        /// <summary>
        /// Walks the out-edges of e's target in their fixed order and returns the one listed just
        /// before the reversal of e. If the reversal comes first, prev still holds
        /// default(GridEdge); when IsDummy reports that, the loop runs on and returns the last
        /// out-edge, wrapping around. For an interior target reached from x-1, the reversal is the
        /// third edge, so the result is the edge toward y-1.
        /// </summary>
        public
        GridEdge
        FaceCycleSucc(
            GridEdge  e
        )
        {
            GridEdge revEdge = this.ReversalEdge( e ) ;
            GridEdge prev = default( GridEdge ) ;
            foreach ( GridEdge cur in this.OutEdges( e.Vertex2 ) )
            {
                if ( ( cur.Equals( revEdge ) ) && ( !prev.IsDummy() ) )
                {
                    break ;
                }
                prev = cur ;
            }

            return prev ;
        }

        /// <summary>
        /// Walks the in-edges of e's source and returns the one listed just after the reversal of
        /// e. If the reversal is last or absent, the first in-edge, recorded on entry, is returned,
        /// which wraps the order around. For an interior source with e heading to x+1, the reversal
        /// comes from x+1 and is listed first, so the result is the in-edge from y-1.
        /// </summary>
        public
        GridEdge
        FaceCyclePred(
            GridEdge  e
        )
        {
            GridEdge revEdge = this.ReversalEdge( e ) ;

            GridEdge prev = default( GridEdge ) ;
            bool first = true;
            bool done = false;

            foreach ( GridEdge cur in this.InEdges( e.Vertex1 ) )
            {
                if ( first )
                {
                    prev = cur;
                    first = false;
                }
                // done is tested before the equality check, so the edge after the match is taken,
                // not the match itself.
                if ( done )
                {
                    prev = cur;
                    break;
                }
                if ( cur.Equals( revEdge ) )
                {
                    done = true;
                }
            }
            return prev;
        }

        #endregion  //members


        #region IGraph members

        /// <summary>
        /// Directed, with every neighbour pair present both ways; the index arithmetic in OutEdges
        /// never pairs a vertex with itself or yields the same pair twice.
        /// </summary>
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
                return false ;
            }
        }

        public
        bool
        AllowParallelEdges
        {
            get
            {
                return false ;
            }
        }

        public
        int
        Source(
            GridEdge e
        )
        {
            return e.Vertex1;
        }

        public
        int
        Target(
            GridEdge e
        )
        {
            return e.Vertex2;
        }

        public
        int
        Opposite(
            GridEdge  e,
            int       v
        )
        {
            return GraphUtilities.Opposite< int, GridEdge >( e, v ) ;
        }

        #endregion


        #region IVertexListGraph members

        ///<summary>
        ///    Num Vertices
        ///    Returns the total number of vertices that are present in the graph.
        ///</summary>
        public
        int
        VertexCount
        {
            get
            {
                return this.mVertexCount ;
            }
        }

        public
        bool
        IsVerticesEmpty
        {
            get
            {
                return ( this.mVertexCount == 0 ) ;
            }
        }

        ///<summary>
        ///	Vertices
        ///    This function returns a IEnumerable element containing the vertices that are present in the graph
        ///</summary>
        public
        IEnumerable< int >
        Vertices
        {
            // Yields 0 to VertexCount-1 lazily, matching the row-major indices.
            get
            {
                for ( int i = 0 ; i < this.VertexCount ; i++ )
                {
                    yield return i;
                }
            }
        }

        public
        bool
        ContainsVertex(
            int v
        )
        {
            // Membership is a range test, since every index below mVertexCount is a grid position.
            return ( ( v >= 0 ) && ( v < this.mVertexCount ) ) ;
        }
        #endregion


        #region IEdgeListGraph members

        public
        int
        EdgeCount
        {
            get
            {
                return this.mEdgeCount ;
            }
        }

        public
        bool
        IsEdgesEmpty
        {
            get
            {
                return ( this.mEdgeCount == 0 ) ;
            }
        }

        /// <summary>
        /// Generated lazily in four blocks whose order EdgeIndex reproduces: rightward (s, s+1),
        /// leftward (t+1, t), toward y+1 (s, s+mNX) and toward y-1 (t+mNX, t), each row by row.
        /// </summary>
        public
        IEnumerable< GridEdge >
        Edges
        {
            get
            {
                for ( int y = 0; y < mNY; y++ )
                {
                    for ( int x = 0; x < mNX - 1; x++ )
                    {
                        int s = this.VertexAt( x, y );
                        yield return new GridEdge( s, s + 1 );
                    }
                }
                for ( int y = 0; y < mNY; y++ )
                {
                    for ( int x = 0; x < mNX - 1; x++ )
                    {
                        int t = this.VertexAt( x, y );
                        yield return new GridEdge( t+1, t );
                    }
                }
                for ( int y = 0; y < mNY - 1; y++ )
                {
                    for ( int x = 0; x < mNX; x++ )
                    {
                        int s = this.VertexAt( x, y );
                        yield return new GridEdge( s, s + mNX );
                    }
                }
                for ( int y = 0; y < mNY - 1; y++ )
                {
                    for ( int x = 0; x < mNX; x++ )
                    {
                        int t = this.VertexAt( x, y );
                        yield return new GridEdge( t + mNX, t );
                    }
                }
            }
        }

        /// <summary>
        /// Both ends must be in range, and they must either share a column and differ by one in y,
        /// or share a row and differ by one in x. This rejects pairs such as 2 and 3 in a 3-wide
        /// grid, which are consecutive indices but lie at (2,0) and (0,1).
        /// </summary>
        public
        bool
        ContainsEdge(
            GridEdge  e
        )
        {
            if ( !this.ContainsVertex( e.Vertex1 ) || !this.ContainsVertex( e.Vertex2 ) )
            {
                return false ;
            }

            int x1 = -1;
            int y1 = -1;
            this.VertexPosition( e.Vertex1, out x1, out y1 );

            int x2 = -1;
            int y2 = -1;
            this.VertexPosition( e.Vertex2, out x2, out y2 );

            if ( x1 == x2 )
            {
                return ( Math.Abs( y2 - y1 ) == 1 ) ;
            }
            else
            {
                return ( ( ( y1 == y2 ) ) && ( Math.Abs( x2 - x1 ) == 1 ) ) ;
            }
        }

        #endregion


        #region IAdjacencyList

        /// <summary>
        /// Adjacency is out-adjacency, so these four members forward to the out-edge methods.
        /// </summary>
        public
        int
        AdjDegree(
            int v
        )
        {
            return this.OutDegree( v ) ;
        }

        public
        bool
        IsAdjEdgesEmpty(
            int v
        )
        {
            return this.IsOutEdgesEmpty( v ) ;
        }

        public
        IEnumerable< GridEdge >
        AdjEdges(
            int v
        )
        {
            return this.OutEdges( v ) ;
        }

        public
        IEnumerable< GridEdge >
        AdjEdges(
            int u,
            int v
        )
        {
            return this.OutEdges( u, v ) ;
        }

        #endregion


        #region IDirectedAdjacencyListGraph members

        /// <summary>
        /// Counts the neighbours that exist: 4 inside, 3 on a side, 2 at a corner.
        /// </summary>
        public
        int
        OutDegree(
            int v
        )
        {
            int x = -1;
            int y = -1;
            this.VertexPosition( v, out x, out y );
            int num = 0;
            if ( x + 1 < this.mNX )
            {
                ++num;
            }
            if ( y > 0 )
            {
                ++num;
            }
            if ( x > 0 )
            {
                ++num;
            }
            if ( y + 1 < this.mNY )
            {
                ++num;
            }

            return num;
        }

        public
        bool
        IsOutEdgesEmpty(
            int v
        )
        {
            return false ;
        }

        /// <summary>
        /// Yields v's out-edges in the order x+1, y-1, x-1, y+1, which FaceCycleSucc depends on;
        /// each call builds fresh GridEdge values.
        /// </summary>
        public
        IEnumerable< GridEdge >
        OutEdges(
            int v
        )
        {
            int x = -1;
            int y = -1;
            this.VertexPosition( v, out x, out y );

            if ( x + 1 < this.mNX )
            {
                yield return new GridEdge( v, v + 1 );
            }
            if ( y > 0 )
            {
                yield return new GridEdge( v, v - mNX );
            }
            if ( x > 0 )
            {
                yield return new GridEdge( v, v - 1 );
            }
            if ( y + 1 < this.mNY )
            {
                yield return new GridEdge( v, v + mNX );
            }
        }

        /// <summary>
        /// Yields the single edge u-&gt;v if u and v are grid neighbours, otherwise nothing, since
        /// the grid has no parallel edges.
        /// </summary>
        public
        IEnumerable< GridEdge >
        OutEdges(
            int u,
            int v
        )
        {
            if ( !this.ContainsVertex( u ) || !this.ContainsVertex( v ) )
            {
                yield break;
            }

            int x1 = -1;
            int y1 = -1;
            this.VertexPosition( u, out x1, out y1 );

            int x2 = -1;
            int y2 = -1;
            this.VertexPosition( v, out x2, out y2 );

            bool edgeInRow = ( ( x1 == x2 ) && ( Math.Abs( y2 - y1 ) == 1 ) ) ;
            bool edgeInColumn = ( ( y1 == y2 ) && ( Math.Abs( x2 - x1 ) == 1 ) ) ;

            if ( edgeInRow || edgeInColumn )
            {
                yield return new GridEdge( u, v ) ;
            }
        }

        #endregion


        #region IBidirectionalVertexListGraph members

        /// <summary>
        /// Each neighbour is counted twice, once inbound and once outbound, so an interior vertex
        /// has degree 8.
        /// </summary>
        public
        int
        Degree(
            int v
        )
        {
            return ( this.InDegree( v ) + this.OutDegree( v ) ) ;
        }

        /// <summary>
        /// Same count as OutDegree, because every neighbour has an edge in each direction.
        /// </summary>
        public
        int
        InDegree(
            int v
        )
        {
            int x = -1;
            int y = -1;
            this.VertexPosition( v, out x, out y ) ;
            int num = 0;
            if ( x + 1 < this.mNX )
            {
                ++num;
            }
            if ( y > 0 )
            {
                ++num;
            }
            if ( x > 0 )
            {
                ++num;
            }
            if ( y + 1 < this.mNY )
            {
                ++num;
            }

            return num;
        }

        public
        bool
        IsInEdgesEmpty(
            int v
        )
        {
            return false ;
        }

        /// <summary>
        /// In-edges in the same neighbour order as OutEdges, each ending at v; FaceCyclePred
        /// depends on this order.
        /// </summary>
        public
        IEnumerable< GridEdge >
        InEdges(
            int v
        )
        {
            int x = -1;
            int y = -1;
            this.VertexPosition( v, out x, out y ) ;

            if ( x + 1 < this.mNX )
            {
                yield return new GridEdge( v + 1, v );
            }
            if ( y > 0 )
            {
                yield return new GridEdge( v - mNX, v );
            }
            if ( x > 0 )
            {
                yield return new GridEdge( v - 1, v );
            }
            if ( y + 1 < this.mNY )
            {
                yield return new GridEdge( v + mNX, v );
            }
        }

        /// <summary>
        /// For neighbouring u and v, yields the edge from v to u, which ends at u; any other pair
        /// yields nothing.
        /// </summary>
        public
        IEnumerable< GridEdge >
        InEdges(
            int u,
            int v
        )
        {
            if ( !this.ContainsVertex( u ) || !this.ContainsVertex( v ) )
            {
                yield break;
            }

            int x1 = -1;
            int y1 = -1;
            this.VertexPosition( u, out x1, out y1 ) ;

            int x2 = -1;
            int y2 = -1;
            this.VertexPosition( v, out x2, out y2 ) ;

            if ( ( x1 == x2 && Math.Abs( y2 - y1 ) == 1 ) || ( y1 == y2 && Math.Abs( x2 - x1 ) == 1 ) )
            {
                yield return new GridEdge( v, u );
            }
        }

        #endregion

    }
}
