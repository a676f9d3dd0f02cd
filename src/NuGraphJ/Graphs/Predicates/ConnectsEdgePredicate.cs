/*
 * Edge predicate fixed at construction to a source vertex, a target vertex and a graph. Test asks
 * the graph for the edge's endpoints and compares them with the stored pair, in order for a
 * directed graph and in either order for an undirected one.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over an edge that holds if its source and target
    /// vertices are the given. The graph can be directed or undirected.
    /// </summary>
    /// <remarks>
    /// For a directed graph, the predicate holds if its source is s
    /// and its target is t. For an undirected graph, the predicate
    /// holds if its source is either s or t, and if its target is
    /// either s or t.
    /// </remarks>
    /// <typeparam name="TVertex">the type of the vertices</typeparam>
    /// <typeparam name="TEdge">the type of the edges</typeparam>
    public class ConnectsEdgePredicate<TVertex, TEdge> :
        IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// These are compared by calling Equals on them, so Test needs s and t to be non-null.
        /// </summary>
        private readonly TVertex mSource, mTarget;
        private readonly IGraph<TVertex, TEdge> mVisitedGraph;

        /// <summary>
        /// Creates an instance with a given source and target vertices, on a given graph.
        /// </summary>
        /// <param name="s">the source vertex</param>
        /// <param name="t">the target vertex</param>
        /// <param name="g">the graph</param>
        public ConnectsEdgePredicate(TVertex s, TVertex t, IGraph<TVertex, TEdge> g)
        {
            mSource = s;
            mTarget = t;
            mVisitedGraph = g;
        }

        #region IEdgePredicate<TVertex,TEdge> Members

        public bool Test(TEdge e)
        {
            // Endpoints come from the graph rather than from the edge, so the graph's own view of
            // source and target decides the match.
            TVertex eSource = mVisitedGraph.Source(e);
            TVertex eTarget = mVisitedGraph.Target(e);
            // Example: with stored s = a and t = b, an edge from b to a matches only when
            // IsDirected is false.
            if (mVisitedGraph.IsDirected)
            {
                if (mSource.Equals(eSource) && mTarget.Equals(eTarget))
                    return true;
                else
                    return false;
            }
            // case of undirected
            if (mSource.Equals(eSource) && mTarget.Equals(eTarget))
                return true;
            else if (mSource.Equals(eTarget) && mTarget.Equals(eSource))
                return true;
            else
                return false;
        }

        #endregion
    }
}
