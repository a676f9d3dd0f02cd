/*
 * Splits a graph into components and shows one of them at a time as if it were the whole graph. At
 * construction, the subclass's BuildComponentMap assigns each vertex a component number. The base
 * class then groups vertices into Component objects, counts each component's edges, and can
 * reorder components largest first and renumber them. Counts, vertex lists and containment answer
 * for the component chosen by CurrentComponent, while adjacency queries go straight to the visited
 * graph. Nothing is recomputed if the visited graph changes later.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Traversals;
using i2.Notebook.NuGraph.Algorithms;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
    /// <summary>
    /// Provides a graph that thinks of each connected component as a graph.
    /// With this adaptor, there is a current component. All graph properties return values 
    /// relative to the absolute subgraph. Also visits from algorithms only respect the edges and vertices in the 
    /// current component.
    /// </summary>
    /// <typeparam name="TGraph">The type of the visited graph.</typeparam>
    /// <typeparam name="TVertex">The vertex type.</typeparam>
    /// <typeparam name="TEdge">The edge type.</typeparam>
    public abstract class ComponentAdaptorGraphBase<TGraph, TVertex, TEdge>
        : ISortableVertexListGraph<TVertex, TEdge>,
        IAdjacencyListGraph<TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>,
            IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        TGraph mVisitedGraph;
        bool mSortedComponents;

        /// <summary>
        /// Index into mComponentList, starting at 0. After sorting, index 0 is the largest
        /// component.
        /// </summary>
        int mCurrentComponent;
        /// <summary>
        /// Each Component's position in this list equals its Id, both before and after sorting.
        /// </summary>
        List<Component> mComponentList;
        /// <summary>
        /// Maps each vertex to its Component object rather than to a number. Renumbering after the
        /// sort therefore updates VertexComponent and ContainsVertex without a second pass.
        /// </summary>
        PropertyMap<TVertex, Component> mComponentTable;

        /// <summary>
        /// Build the component map using the strategy pattern. 
        /// This method is invoked within the constructor. 
        /// This method is to be implemented by subclasses.
        /// </summary>
        /// <param name="vertexComponent">A vertex property map.</param>
        protected abstract int BuildComponentMap(IDictionary<TVertex, int> vertexComponent);

        /// <summary>
        /// Creates a <see cref="ComponentAdaptorGraphBase{TGraph, TVertex, TEdge}"/>.
        /// </summary>
        /// <param name="visitedGraph">A graph.</param>
        /// <param name="sortComponents">Indicates whether components should be sorted or not. Testing
        /// shows that sorting is pretty fast.</param>
        protected ComponentAdaptorGraphBase(TGraph visitedGraph, bool sortComponents)
        {
            if (visitedGraph == null)
            {
                throw new ArgumentNullException("visitedGraph");
            }

            mVisitedGraph = visitedGraph;
            mSortedComponents = sortComponents;
            mCurrentComponent = 0;
            // Calls the subclass's BuildComponentMap from inside this constructor. An override
            // therefore runs before the derived constructor body and may rely only on
            // VisitedGraph.
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            // Presized to the vertex count because every visited vertex receives an entry.
            Dictionary<TVertex, int> vertexComponent = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);

            // The override must give every visited vertex an id from 0 to componentCount - 1 and
            // return componentCount. A vertex with no entry makes the dictionary lookups below
            // throw KeyNotFoundException, and an id out of range throws IndexOutOfRangeException
            // on counts.
            int componentCount = BuildComponentMap(vertexComponent);

            mComponentList = new List<Component>(componentCount);
            mComponentTable = new PropertyMap<TVertex, Component>(componentCount);

            //build component table, from component id --> component
            int[] counts = new int[componentCount];
            for (int i = 0; i < componentCount; ++i)
            {
                counts[i] = 0;
            }
            // The first pass counts vertices per id only to size each Component's list exactly.
            // Example: a→0, b→1, c→0 gives counts [2, 1].
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                int vComp = vertexComponent[v];
                counts[vComp]++;
            }
            for (int i = 0; i < componentCount; ++i)
            {
                mComponentList.Add(new Component(i, counts[i]));
            }
            // The second pass fills the components in visited-graph order and records which
            // component owns each vertex.
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                int vComp = vertexComponent[v];
                Component comp = mComponentList[vComp];
                comp.AddVertex(v);
                mComponentTable[v] = comp;
            }
            // Must run after membership is complete, because each count comes from enumerating
            // this adaptor's Edges. It must also run before the sort, which breaks ties by edge
            // count.
            SetComponentEdgeCounts();

            if (mSortedComponents)
            {
                // Example: components (3 vertices, 2 edges), (5, 4) and (3, 3) become (5, 4), (3,
                // 3), (3, 2). List.Sort is not stable, so components equal in both counts may end
                // up in either order.
                mComponentList.Sort(CompareComponentCounts);
                for (int i = 0; i < componentCount; i++)
                {
                    // Renumbers so each Id equals the new list position. Because mComponentTable
                    // holds Component references, VertexComponent returns the new ids.
                    mComponentList[i].Id = i;
                }
            }
        }

        private void SetComponentEdgeCounts()
        {
            // Visits each component by switching CurrentComponent and counting what Edges yields,
            // then restores the caller's choice.
            int currComp = CurrentComponent;
            for (int i = 0; i < ComponentCount; i++)
            {
                CurrentComponent = i;
                int ii = 0;
                foreach (TEdge e in Edges)
                {
                    ++ii;
                }
                mComponentList[i].EdgeCount = ii;
            }
            CurrentComponent = currComp;
        }

        private int CompareComponentCounts(Component comp1, Component comp2)
        {
            // Subtracting comp1 from comp2 sorts in descending order, because the larger component
            // compares as smaller. Both values are non-negative counts, so the subtraction stays
            // in range.
            int diff = comp2.VertexCount - comp1.VertexCount;
            if (diff == 0)
            {
                diff = comp2.EdgeCount - comp1.EdgeCount;
            }
            return diff;
        }

        /// <summary>
        /// The visited graph.
        /// </summary>
        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        /// <summary>
        /// Determines whether or not the components will be sorted.
        /// </summary>
        public bool SortedComponents
        {
            get { return mSortedComponents; }
        }

        /// <summary>
        /// Gets the number of components in the visited graph.
        /// </summary>
        public int ComponentCount
        {
            get { return mComponentList.Count; }
        }

        /// <summary>
        /// Gets an identifier for the component that <paramref name="v"/> is in.
        /// </summary>
        /// <param name="v">A vertex.</param>
        public int VertexComponent(TVertex v)
        {
            // After sorting, this is the renumbered id.
            return mComponentTable[v].Id;
        }

        /// <summary>
        /// Gets or sets the current component.
        /// </summary>
        public int CurrentComponent
        {
            get { return mCurrentComponent; }
            // Must be from 0 to ComponentCount - 1, because VertexCount, Vertices, EdgeCount and
            // SortVertices index mComponentList with it. Changing it changes what every
            // component-relative member reports, and nothing else is reset.
            set { mCurrentComponent = value; }
        }

        #region IGraph<V,E> Members

        /// <summary>
        /// Indicates whether or not this graph is a directed graph. This property delegates
        /// to the underlying graph's <see cref="IsDirected"/>.
        /// </summary>
        public bool IsDirected
        {
            get { return mVisitedGraph.IsDirected; }
        }

        /// <summary>
        /// Determines whether or not the visited graph allows edges with the same source vertex and
        /// target vertex.
        /// </summary>
        public bool AllowSelfLoops
        {
            get { return mVisitedGraph.AllowSelfLoops; }
        }

        /// <summary>
        /// Determines whether or not the visited graph allows multiple adjacent edges between any
        /// ordered pair of vertices.
        /// </summary>
        public bool AllowParallelEdges
        {
            get { return mVisitedGraph.AllowParallelEdges; }
        }

        /// <summary>
        /// Returns the source vertex of the edge <paramref name="e"/>.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <returns>The source vertex of <paramref name="e"/> in the visited graph.</returns>
        public TVertex Source(TEdge e)
        {
            // Passed to the visited graph without checking membership in the current component.
            return mVisitedGraph.Source(e);
        }

        /// <summary>
        /// Returns the target vertex of the edge <paramref name="e"/>.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <returns>The target vertex of <paramref name="e"/> in the visited graph.</returns>
        public TVertex Target(TEdge e)
        {
            return mVisitedGraph.Target(e);
        }

        /// <summary>
        /// Returns the vertex opposite the vertex <paramref name="v"/> on the given edge <paramref name="e"/>.
        /// </summary>
        /// <param name="e">An edge.</param>
        /// <param name="v">A vertex.</param>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            return GraphUtilities.Opposite<TVertex, TEdge>(e, v);
        }

        #endregion

        #region IVertexListGraph<V,E> Members

        /// <summary>
        /// The number of vertices in the current component.
        /// </summary>
        public int VertexCount
        {
            get { return mComponentList[mCurrentComponent].VertexCount; }
        }

        /// <summary>
        /// Determines whether or not the current component is empty.
        /// </summary>
        public bool IsVerticesEmpty
        {
            get { return VertexCount == 0; }
        }

        /// <summary>
        /// Returns a collection of vertices in the current component.
        /// </summary>
        /// <remarks>
        /// This property is O(1). No new object will be created.
        /// </remarks>
        public IEnumerable<TVertex> Vertices
        {
            get { return mComponentList[mCurrentComponent].Vertices; }
        }

        /// <summary>
        /// Determines whether or not the current component contains the vertex <paramref name="v"/>.
        /// </summary>
        /// <param name="v">A vertex.</param>
        public bool ContainsVertex(TVertex v)
        {
            // Checking the visited graph first keeps unknown vertices away from the
            // mComponentTable lookup. A known vertex is contained only if its component's current
            // id equals CurrentComponent.
            if (!VisitedGraph.ContainsVertex(v))
            {
                return false;
            }
            Component vComp = mComponentTable[v];
            return (vComp.Id == mCurrentComponent);
        }

        #endregion

        #region IEdgeList<V,E> Members

        /// <summary>
        /// The number of edges in the current component.
        /// </summary>
        public int EdgeCount
        {
            // Uses the count cached at construction, not a fresh enumeration of Edges.
            get { return mComponentList[mCurrentComponent].EdgeCount; }
        }

        /// <summary>
        /// Determines whether or not the current component is empty.
        /// </summary>
        public bool IsEdgesEmpty
        {
            get { return EdgeCount == 0; }
        }

        /// <summary>
        /// Returns a collection of edges in the current component.
        /// </summary>
        /// <remarks>
        /// This property is O(#Edges in component). No new object will be created.
        /// </remarks>
        public IEnumerable<TEdge> Edges
        {
            // GraphUtilities builds this from the adaptor itself, so it reflects the current
            // component. SetComponentEdgeCounts counts this same enumeration.
            get { return GraphUtilities.GetEdges<ComponentAdaptorGraphBase<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, false); }
        }

        /// <summary>
        /// Determines whether or not the current component contains the edge <paramref name="e"/>.
        /// </summary>
        /// <param name="e">An edge.</param>
        public bool ContainsEdge(TEdge e)
        {
            return GraphUtilities.GetContainsEdge<ComponentAdaptorGraphBase<TGraph, TVertex, TEdge>, TVertex, TEdge>(this, e, false);
        }

        #endregion

        #region IAdjacencyListGraph<V,E> Members

        /// <summary>
        /// Returns the number of edges adjacent to the vertex <paramref name="v"/> in the
        /// visited graph.
        /// </summary>
        /// <param name="v">A vertex in the visited graph.</param>
        public int AdjDegree(TVertex v)
        {
            // Not limited to the current component. When components are connected components,
            // every neighbour of a component vertex lies in the same component anyway.
            return VisitedGraph.AdjDegree(v);
        }

        /// <summary>
        /// Determines whether or not the vertex <paramref name="v"/> has no adjacent edges
        /// in the visited graph.
        /// </summary>
        /// <param name="v">A vertex in the visited graph.</param>
        public bool IsAdjEdgesEmpty(TVertex v)
        {
            return VisitedGraph.IsAdjEdgesEmpty(v);
        }

        /// <summary>
        /// Returns a collection of edges adjacent to the vertex <paramref name="v"/> in the
        /// visited graph.
        /// </summary>
        /// <param name="v">A vertex.</param>
        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            return VisitedGraph.AdjEdges(v);
        }

        /// <summary>
        /// Returns a collection of edges adjacent to the vertices <paramref name="u"/> and <paramref name="v"/> in the
        /// visited graph.
        /// </summary>
        /// <param name="u">A vertex.</param>
        /// <param name="v">Another vertex.</param> 
        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            return VisitedGraph.AdjEdges(u, v);
        }

        #endregion

        #region ISortableVertexListGraph<V,E> Members

        /// <summary>
        /// Sorts the current component by the given <paramref name="comparer"/>.
        /// </summary>
        /// <param name="comparer">A comparer.</param>
        /// <returns>Returns the list of vertices sorted by the comparer.</returns>
        /// <remarks>
        /// This operation is <i>expected</i> O(<see cref="VertexCount"/>*lg<see cref="VertexCount"/>).
        /// </remarks>
        public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comparer)
        {
            // Sorts the component's stored list in place, so Vertices keeps this order on later
            // calls until it is sorted again.
            mComponentList[mCurrentComponent].SortVertices(comparer);
            return mComponentList[mCurrentComponent].Vertices;
        }
        #endregion

        #region Component
        /// <summary>
        /// Holds one component's vertex list, its id and its cached edge count.
        /// </summary>
        private class Component
        {
            int mId;
            int mEdgeCount;
            List<TVertex> mVertexList;

            public int Id
            {
                get { return mId; }
                set { mId = value; }
            }

            public int EdgeCount
            {
                get { return mEdgeCount; }
                set { mEdgeCount = value; }
            }

            public int VertexCount
            {
                get { return mVertexList.Count; }
            }

            public IEnumerable<TVertex> Vertices
            {
                get { return mVertexList; }
            }

            public void SortVertices(IComparer<TVertex> comparer)
            {
                mVertexList.Sort(comparer);
            }

            public Component(int id, int vertexCount)
            {
                mId = id;
                // -1 marks an edge count not yet computed. SetComponentEdgeCounts replaces it
                // during construction.
                mEdgeCount = -1;
                // Capacity comes from the first counting pass, so the list does not grow while
                // vertices are added.
                mVertexList = new List<TVertex>(vertexCount);
            }

            public void AddVertex(TVertex v)
            {
                mVertexList.Add(v);
            }
        }
        #endregion
    }
}
