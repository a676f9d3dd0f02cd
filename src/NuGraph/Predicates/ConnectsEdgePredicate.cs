/*
 * Edge predicate fixed at construction to a source vertex, a target vertex and a graph. Test asks
 * the graph for the edge's endpoints and compares them with the stored pair, in order for a
 * directed graph and in either order for an undirected one.
 */
using System;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Predicates
{
    /// <summary>
    /// A predicate that holds for an edge joining the given source and target vertices. For a
    /// directed graph the edge must run from s to t; for an undirected graph either orientation
    /// counts.
    /// </summary>
    /// <typeparam name="TVertex">The vertex type of the graph.</typeparam>
    /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
    public class ConnectsEdgePredicate<TVertex, TEdge> : IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly TVertex mSource;
        private readonly TVertex mTarget;
        private readonly IGraph<TVertex, TEdge> mVisitedGraph;

        /// <summary>
        /// Creates a predicate for edges from <paramref name="s"/> to <paramref name="t"/> in
        /// <paramref name="g"/>.
        /// </summary>
        public ConnectsEdgePredicate(TVertex s, TVertex t, IGraph<TVertex, TEdge> g)
        {
            mSource = s;
            mTarget = t;
            mVisitedGraph = g;
        }

        #region IPredicate<E> Members

        public bool Test(TEdge e)
        {
            TVertex eSource = mVisitedGraph.Source(e);
            TVertex eTarget = mVisitedGraph.Target(e);
            if (mSource.Equals(eSource) && mTarget.Equals(eTarget))
                return true;
            return !mVisitedGraph.IsDirected && mSource.Equals(eTarget) && mTarget.Equals(eSource);
        }

        #endregion
    }
}
