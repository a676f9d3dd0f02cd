/*
 * Tests whether flow can be pushed back along an edge. It maps the edge to its reverse edge, then
 * checks the residual capacity of that reverse edge. Both maps are kept by reference and read on
 * every call, so they must stay in step with the graph while the predicate is in use. It is paired
 * with ResidualEdgePredicate, which checks the edge itself.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Predicates
{
    /// <summary>
    /// A predicate that determines whether an edge, the source and target vertices are reversed,
    /// is eligible for a flow augmentation. This predicate returns <c>true</c> if the reversed edge
    /// has a postive residual capacity.
    /// </summary>
    /// <typeparam name="TVertex">The vertex type of the graph.</typeparam>
    /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
    /// <seealso cref="ResidualEdgePredicate"/>
    public sealed class ReversedResidualEdgePredicate<TVertex, TEdge>
        : IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        IDictionary<TEdge, double> residualCapacities;
        /// <summary>
        /// Maps each edge to its counterpart running the other way. Test reads the capacity of that
        /// counterpart, never of the edge itself.
        /// </summary>
        IDictionary<TEdge, TEdge> reversedEdges;

        /// <summary>
        /// Creates a <see cref="ReversedResidualEdgePredicate"/> with the given mapping 
        /// from edges to residual capacities.
        /// </summary>
        /// <param name="residualCapacities">An edge property map.</param>
        /// <param name="reversedEdges">An edge property map.</param>
        public ReversedResidualEdgePredicate(IDictionary<TEdge, double> residualCapacities,
            IDictionary<TEdge, TEdge> reversedEdges)
        {
            if (residualCapacities == null)
            {
                throw new ArgumentNullException("residualCapacities");
            }
            if (reversedEdges == null)
            {
                throw new ArgumentNullException("reversedEdges");
            }
            this.residualCapacities = residualCapacities;
            this.reversedEdges = reversedEdges;
        }

        /// <summary>
        /// The map from edges to residual capacities.
        /// </summary>
        public IDictionary<TEdge, double> ResidualCapacities
        {
            get { return residualCapacities; }
        }

        /// <summary>
        /// The map from an edge to its reversed edge.
        /// </summary>
        public IDictionary<TEdge, TEdge> ReversedEdges
        {
            get { return reversedEdges; }
        }

        #region IPredicate<TEdge> Members

        /// <summary>
        /// Returns <c>true</c> if the residual capacity associates with
        /// the reversed edge of <paramref name="e"/> is greater than zero.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <exception cref="ArgumentNullException"><paramref name="e"/> is null.</exception>
        public bool Test(TEdge e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // There are two lookups. For e = (u, v) whose reverse (v, u) has residual 3, the
            // result is true. If the reverse has 0, the result is false even when e itself has
            // spare capacity. Either lookup throws when its key is missing.
            return 0 < residualCapacities[reversedEdges[e]];
        }

        #endregion
    }
}
