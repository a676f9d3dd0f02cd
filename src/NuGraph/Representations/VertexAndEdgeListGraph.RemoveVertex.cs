using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Representations {
    public partial class VertexAndEdgeListGraph<TVertex, TEdge> {
        /// <summary>
        /// Removes the first stored copy of v. Once no copy is left, every edge with v as an end
        /// is removed through RemoveEdge, so EdgeRemoved is raised for each; VertexRemoved is
        /// raised last. The result is false when v is not stored.
        /// </summary>
        public virtual bool RemoveVertex(TVertex v) {
            if (!mAllVertices.Remove(v))
                return false;
            if (!mAllVertices.Contains(v)) {
                List<TEdge> incident = mAllEdges.FindAll(e => e.Vertex1.Equals(v) || e.Vertex2.Equals(v));
                RemoveEdges(incident);
            }
            OnVertexRemoved(v);
            return true;
        }
    }
}
