/*
 * Defines an immutable pair of end points used as an edge, and a factory that makes one per call
 * with the given source as Vertex1 and the target as Vertex2.
 */
using System;


namespace i2.Notebook.NuGraph.Representations
{
    ///<summary>
    ///	Edge Class
    ///    The basic implementation of an Edge
    ///</summary>
    ///<typeparam name="TVertex">type of the end point vertex</typeparam>
    public
    class Edge<  TVertex  > : Concepts.IEdge< TVertex >
    {
        /// <summary>
        /// Both end points are fixed at construction. Edge does not override Equals or GetHashCode,
        /// so two edges with the same end points are different dictionary keys and unequal under
        /// Equals.
        /// </summary>
        private readonly
        TVertex
            endPoint1;
        private readonly
        TVertex
            endPoint2;

        public
        Edge(
            TVertex v1,
            TVertex v2
        )
        {
            this.endPoint1 = v1  ;
            this.endPoint2 = v2  ;
        }

        #region IEdge< TVertex > members

        /// <summary>
        /// Static, so it reports the vertex type without an instance.
        /// </summary>
        public static
        Type
        VertexType
        {
            get
            {
                return typeof( TVertex ) ;
            }
        }

        public
        TVertex
        Vertex1
        {
            get
            {
                return this.endPoint1 ;
            }
        }

        public
        TVertex
        Vertex2
        {
            get
            {
                return this.endPoint2 ;
            }
        }

        #endregion

        /// <summary>
        /// Prints Vertex1 then Vertex2, for example "3-&gt;7" for an edge from 3 to 7.
        /// </summary>
        public
        override
        string
        ToString()
        {
            return string.Format( "{0}->{1}", Vertex1, Vertex2 ) ;
        }
    }

    ///<summary>
    ///	Basic Edge Factory Class
    ///    A trivial Edge Factory object which creates a basic Edge.
    ///</summary>
    ///<typeparam name="TVertex">type of the end point vertex</typeparam>
    public
    sealed
    class EdgeFactory< TVertex > : Concepts.IEdgeFactory< TVertex, Edge< TVertex > >
    {
        /// <summary>
        /// Returns a new Edge on every call, so repeated calls with the same vertices give edges
        /// that are not equal to one another.
        /// </summary>
        public
        Edge< TVertex >
        CreateEdge(
            TVertex  source,
            TVertex  target
        )
        {
            return new Edge< TVertex >( source, target ) ;
        }
    }
}
