/*
 * Tests whether an edge can still carry more flow by looking up its residual capacity in a
 * caller-supplied map. The map is kept by reference, so a flow algorithm that updates capacities
 * between calls changes later answers without rebuilding the predicate.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Predicates
{
    /// <summary>
    /// A predicate that determines whether an edge in a graph is eligible for a flow augmentation.
    /// This predicate returns <c>true</c> if the edge has a postive residual capacity.
    /// </summary>
    /// <typeparam name="TVertex">The vertex type of the graph.</typeparam>
    /// <typeparam name="TEdge">The edge type of the graph.</typeparam>
    /// <seealso cref="ReversedResidualEdgePredicate"/>
    public sealed class ResidualEdgePredicate<TVertex, TEdge> 
        : IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        IDictionary<TEdge, double> residualCapacities;

        /// <summary>
        /// Creates a <see cref="ResidualEdgePredicate"/> with the given mapping 
        /// from edges to residual capacities.
        /// </summary>
        /// <param name="residualCapacities">An edge property map.</param>
        public ResidualEdgePredicate(IDictionary<TEdge, double> residualCapacities)
        {
            // Rejecting a null map here lets Test index it without a check of its own.
            if (residualCapacities == null)
            {
                throw new ArgumentNullException("residualCapacities");
            }
            this.residualCapacities = residualCapacities;
        }

        /// <summary>
        /// The map from edges to residual capacities.
        /// </summary>
        public IDictionary<TEdge, double> ResidualCapacities
        {
            get { return residualCapacities; }
        }

        #region IPredicate<TEdge> Members

        /// <summary>
        /// Returns <c>true</c> if the residual capacity associates with
        /// <paramref name="e"/> is greater than zero.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <exception cref="ArgumentNullException"><paramref name="e"/> is null.</exception>
        public bool Test(TEdge e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // The comparison is strict: a residual of 0 (a saturated edge) or a negative value
            // gives false, while 0.5 gives true. An edge with no entry in the map makes the
            // indexer throw, so the map must cover every edge that is tested.
            return 0 < residualCapacities[e];
        }

        #endregion
    }
}
