/*
 * Edge predicate that selects edges with residual capacity above zero. Capacities come from a
 * caller-supplied dictionary kept by reference, so later updates to it are seen by later tests.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over an edge that holds true if the edge
    /// has a residual capacity greater than zero.
    /// </summary>
    /// <typeparam name="TVertex">the type of the vertex</typeparam>
    /// <typeparam name="TEdge">the type of the edge</typeparam>
    public sealed class ResidualEdgePredicate<TVertex, TEdge> :
        IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private IDictionary<TEdge, double> residualCapacities;

        /// <summary>
        /// Creates a predicate using a dictionary that associates residual
        /// capacities to edges.
        /// </summary>
        /// <param name="residualCapacities">a dictionary that associates residual
        /// capacities of edges</param>
        public ResidualEdgePredicate(IDictionary<TEdge, double> residualCapacities)
        {
            // The dictionary is required; null throws here at construction rather than at the
            // first Test.
            if (residualCapacities == null)
                throw new ArgumentNullException("residualCapacities");
            this.residualCapacities = residualCapacities;
        }

        /// <summary>
        /// Gets the dictionary of residual capacities.
        /// </summary>
        public IDictionary<TEdge, double> ResidualCapacities
        {
            get
            {
                // Returns the same instance passed to the constructor, so changes made through it
                // affect this predicate.
                return residualCapacities;
            }
        }
        #region IPredicate<TEdge> Members

        /// <summary>
        /// Tests if the given edge's residual capacity is greater than zero.
        /// </summary>
        /// <param name="e">the edge to test</param>
        /// <returns>True if the edge is in the dictionary, and the associated
        /// value is greater than zero, false otherwise.</returns>
        /// <exception cref="ArgumentNullException"/>
        public bool Test(TEdge e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            // Uses the indexer, so an edge missing from the dictionary throws KeyNotFoundException
            // rather than returning false. The comparison is strict: 0.5 passes, 0 and negative
            // values fail, and NaN fails because every comparison with NaN is false.
            return 0 < residualCapacities[e];
        }

        #endregion
    }
}
