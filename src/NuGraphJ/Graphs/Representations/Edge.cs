/*
 * Holds an edge as two fixed endpoints with no direction state of its own; DGraph decides
 * direction. Equals is not overridden, so graph lookups match edges by reference.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
    public class Edge<TVertex>: IEdge<TVertex>
    {
        private readonly TVertex endPoint1;
        private readonly TVertex endPoint2;

        public Edge(TVertex v1, TVertex v2)
        {
            this.endPoint1 = v1;
            this.endPoint2 = v2;
        }

        #region IEdge Members

        public TVertex Vertex1
        {
            get
            {
                return this.endPoint1;
            }
        }

        public TVertex Vertex2
        {
            get
            {
                return endPoint2;
            }
        }

        #endregion

        public override string ToString()
        {
            // Edge(1, 2) prints as "1->2", whatever the edge's direction in a graph.
            return String.Format("{0}->{1}", this.Vertex1, this.Vertex2);
        }
    }
}
