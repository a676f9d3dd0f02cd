/*
 * Maps each vertex a tree-building traversal reaches to the tree edge that reached it, so
 * following the map back from any vertex retraces its path to the root. The root gets no entry.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Observers
{
    public sealed class VertexPredecessorRecorderObserver<TVertex, TEdge>
        : INgObserver<ITreeBuilderAlgorithm<TVertex, TEdge>>
        where TEdge : IEdge<TVertex>
    {
        private readonly Dictionary<TVertex, TEdge> vertexPredecessors;

        public VertexPredecessorRecorderObserver(Dictionary<TVertex, TEdge> vertexPredecessors)
        {
            if (vertexPredecessors == null)
                throw new ArgumentNullException("vertexPredecessors");
            this.vertexPredecessors = vertexPredecessors;
        }

        /// <summary>
        /// Starts recording the algorithm's tree edges; disposing the result stops it.
        /// </summary>
        public IDisposable Attach(ITreeBuilderAlgorithm<TVertex, TEdge> algorithm)
        {
            VertexEdgeAction<TVertex, TEdge> treeEdge = this.TreeEdge;
            algorithm.AddTreeEdgeObserver(treeEdge);
            return new NgDisposableAction(() => algorithm.RemoveTreeEdgeObserver(treeEdge));
        }

        private void TreeEdge(TVertex s, TEdge e)
        {
            // The far end relative to the reporting vertex is the newly reached one, whichever way
            // round an undirected edge is stored.
            TVertex v = e.Opposite(s);
            this.vertexPredecessors[v] = e;
        }
    }
}
