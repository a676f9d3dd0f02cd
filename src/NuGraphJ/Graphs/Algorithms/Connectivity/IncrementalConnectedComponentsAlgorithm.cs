/*
 * Numbers the connected components of a graph with a disjoint-set forest rather than a search.
 * Every edge merges the sets of its two ends, and then each set's representative gets the next
 * free number the first time it is met. The root's set is numbered first, so the component holding
 * the root is always 0, and the other sets follow the order in which vertices are enumerated. Edge
 * direction is ignored, so a directed graph yields weakly connected groups.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity
{
/// <summary>
/// The <see cref="IncrementalConnectedComponentsAlgorithm{TGraph,TVertex,TEdge}"/> computes the connected components
/// of a graph.  The components are numbered from 0 to <see cref="ComponentCount"/> - 1.
/// </summary>
/// <remarks>
/// <para>This implementation uses a <see cref="NgForestDisjointSet{Vertex}"/> to calculate the connected components.</para>
/// </remarks>
public sealed class IncrementalConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> :
    RootedAlgorithmBase<TGraph, TVertex, TEdge>,
    IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex,TEdge>
        where TEdge : IEdge<TVertex>
{
    #region Private Fields

    /// <summary>
    /// Caller-supplied map, cleared on each computation; afterwards every vertex maps to its
    /// component number.
    /// </summary>
    private IDictionary<TVertex, int> components;
    private int componentCount;

    #endregion Private Fields

    #region Constructors

    /// <summary>
    /// Construct a new <see cref="IncrementalConnectedComponentsAlgorithm{TGraph,TVertex,TEdge}"/>.
    /// </summary>
    /// <param name="visitedGraph">The graph to be analyzed.</param>
    public IncrementalConnectedComponentsAlgorithm(TGraph visitedGraph) : 
        this(visitedGraph, new Dictionary<TVertex,int>())
    {
    }
    
    /// <summary>
    /// Construct a new <see cref="IncrementalConnectedComponentsAlgorithm{TGraph,TVertex,TEdge}"/>.
    /// </summary>
    /// <param name="visitedGraph">The graph to be analyzed.</param>
    /// <param name="components">A dictionary to store the vertex to component number mapping.</param>
    public IncrementalConnectedComponentsAlgorithm(TGraph visitedGraph, 
                                                   IDictionary<TVertex,int> components)
        : this(visitedGraph, components, NgCancellationToken.None)
    {
    }

    /// <summary>
    /// Construct a new <see cref="IncrementalConnectedComponentsAlgorithm{TGraph,TVertex,TEdge}"/> with support for cancellation.
    /// </summary>
    /// <param name="visitedGraph">The graph to be analyzed.</param>
    /// <param name="components">A dictionary to store the vertex to component number mapping.</param>
    /// <param name="cancelToken">Cancellation token to select cancellation support.</param>
    public IncrementalConnectedComponentsAlgorithm(TGraph visitedGraph, 
                                                   IDictionary<TVertex,int> components,
                                                   NgCancellationToken cancelToken)
    : base(visitedGraph, cancelToken)
    {
        // The mapping dictionary is required; a null one is rejected.
        if (components == null)
        {
            throw new ArgumentNullException("components");
        }
        this.components = components;
    }
    #endregion Constructors

    #region IConnectedComponentAlgorithm Members

    #region Public Properties

    /// <summary>
    /// Gets a dictionary of vertex to connected component number mappings.
    /// </summary>
    public IDictionary<TVertex, int> Components
    {
        get
        {
            return components;
        }
    }

    /// <summary>
    /// Gets the number of connected components in the graph.
    /// </summary>
    public int ComponentCount
    {
        get
        {
            // Holds -1 after an empty graph is computed; otherwise it is at least 1.
            return componentCount;
        }
    }
    #endregion Public Properties

    #region Protected Methods

    /// <summary>
    /// Calculates the connected components.
    /// </summary>
    protected override void InternalCompute()
    {
        // -1 stays as the result when the graph has no vertices.
        componentCount = -1;

        // Cleared before the empty-graph check, so an empty graph leaves the dictionary empty.
        components.Clear();

        if (VisitedGraph.VertexCount != 0)
        {
            TVertex root;
            if (!TryGetRootVertex(out root))
            {
                root = VisitedGraph.FirstVertex();
            }

            // Each vertex starts in its own singleton set.
            NgForestDisjointSet<TVertex> forest = 
                new NgForestDisjointSet<TVertex>(VisitedGraph.Vertices);
            foreach (TEdge edge in VisitedGraph.Edges)
            {
                // A self-loop merges a set with itself and changes nothing, and a parallel edge
                // merges sets that are already joined.
                forest.Union(edge.Vertex1, edge.Vertex2);
            }


            componentCount = 1;
            // The root's representative is numbered before the loop, which makes the root's
            // component 0 and starts the count at 1.
            components[forest.FindSet(root)] = 0;
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                TVertex setRepresentative = forest.FindSet(v);

                // Only set representatives are tested here; a vertex that is its own
                // representative gets its number at this step.
                if (!components.ContainsKey(setRepresentative))
                {
                    components[setRepresentative] = componentCount++;
                }

                // Example: vertices a, b, c and d, edges a-b and c-d, and root c. c's set gets 0.
                // When a is met, its set gets 1, b copies 1 and d copies 0, leaving ComponentCount
                // at 2.
                components[v] = components[setRepresentative];
            }
        }
    }
    #endregion Protected Methods

    #endregion IConnectedComponentAlgorithm Members
}
}
