/*
 * Edge predicate for residual networks that looks up an edge's paired reverse edge and passes the
 * edge when that reverse edge still has capacity above zero; the edge's own capacity is never
 * read. Both dictionaries are kept by reference, so later changes to them are seen.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate over an edge that holds true if the edge 's
    /// reversed edge has a residual capacity greater than zero. The edge
    /// can have a residual capacity of anything.
    /// </summary>
    /// <typeparam name="TVertex">the type of the vertex</typeparam>
    /// <typeparam name="TEdge">the type of the edge</typeparam>
    public sealed class ReversedResidualEdgePredicate<TVertex, TEdge> :
        IEdgePredicate<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private IDictionary<TEdge, double> residualCapacities;
        /// <summary>
        /// Maps each edge to its reverse; every edge tested must be a key here, and every value
        /// must be a key of residualCapacities.
        /// </summary>
        private IDictionary<TEdge, TEdge> reversedEdges;

        /// <summary>
        /// Creates a predicate using a dictionary that associates reversed edges to
        /// edges, and residual capacities to edges.
        /// </summary>
        /// <param name="residualCapacities">a dictionary that associates residual
        /// capacities of edges</param>
        /// <param name="reversedEdges">a dictionary that associates reversed edges</param>
        public ReversedResidualEdgePredicate(IDictionary<TEdge, double> residualCapacities,
            IDictionary<TEdge, TEdge> reversedEdges)
        {
            // Both dictionaries are required, and null is rejected at construction.
            if (residualCapacities == null)
                throw new ArgumentNullException("residualCapacities");
            if (reversedEdges == null)
                throw new ArgumentNullException("reversedEdges");
            this.residualCapacities = residualCapacities;
            this.reversedEdges = reversedEdges;
        }

        /// <summary>
        /// Gets the dictionary of residual capacities.
        /// </summary>
        public IDictionary<TEdge, double> ResidualCapacities
        {
            get
            {
                // Same instance that was given to the constructor.
                return residualCapacities;
            }
        }

        /// <summary>
        /// Gets the dictionary of reversed edges.
        /// </summary>
        public IDictionary<TEdge, TEdge> ReversedEdges
        {
            get
            {
                return reversedEdges;
            }
        }

        #region IPredicate<TEdge> Members

        /// <summary>
        /// Tests if the residual capacity of the reversed edge of the
        /// given edge is greater than zero.
        /// </summary>
        /// <param name="e">the edge to test</param>
        /// <returns>True if the edge is in the dictionary, and the associated
        /// value for the reversed edge is greater than zero, false otherwise.</returns>
        /// <exception cref="ArgumentNullException"/>
        public bool Test(TEdge e)
        {
            if (e == null)
                throw new ArgumentNullException("e");
            // Two indexer lookups, so a missing edge or a missing reverse edge throws
            // KeyNotFoundException. Example: if e maps to r and r has residual capacity 3, the
            // result is true; with capacity 0 it is false even if e itself has capacity 5.
            return 0 < residualCapacities[reversedEdges[e]];
        }

        #endregion
    }
}
