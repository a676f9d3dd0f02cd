using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations
{
    public partial class VertexAndEdgeListGraph<TVertex, TEdge>
    {
        /// <summary>
        /// Removes the first stored entry of v and every edge with v at either end, raising
        /// EdgeRemoved for each of those edges and then VertexRemoved. Returns false, with no
        /// event, when v is absent.
        /// </summary>
        public virtual bool RemoveVertex(TVertex v)
        {
            if (!this.mAllVertices.Remove(v))
                return false;

            EqualityComparer<TVertex> comparer = EqualityComparer<TVertex>.Default;
            this.RemoveEdges(this.mAllEdges.FindAll(e => comparer.Equals(e.Vertex1, v) || comparer.Equals(e.Vertex2, v)));

            this.OnVertexRemoved(v);
            return true;
        }
    }
}
