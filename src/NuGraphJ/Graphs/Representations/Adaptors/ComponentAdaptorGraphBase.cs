/*
 * Splits the vertices of a wrapped graph into components and shows one component at a time through
 * the graph interfaces, chosen by CurrentComponent. The constructor either takes a
 * vertex-to-component map from the caller or asks the subclass's BuildComponentMap for one. It
 * then counts the members of each component, fills each Component's vertex list and records edge
 * counts. Only when the map was computed here does it sort components largest first and renumber
 * them. Vertex counts, edge counts, vertex lists, membership and vertex sorting answer for the
 * current component, while source, target and adjacency queries go straight to the wrapped graph.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Concepts.Traversals;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;

#endregion Using Directives

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors
{
	/// <summary>
	/// This class adapts a graph so that it looks like a graph with components.
	/// </summary>
	public abstract class ComponentAdaptorGraphBase<TGraph, TVertex, TEdge> :
		ISortableVertexListGraph<TVertex, TEdge>,
		IAdjacencyListGraph<TVertex, TEdge>,
		IVertexAndEdgeListGraph<TVertex, TEdge>,
		IVertexListGraph<TVertex, TEdge>, 
		IEdgeListGraph<TVertex, TEdge>
		where TGraph : IGraph<TVertex, TEdge>, IVertexListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		#region Private Members

		/// <summary>
		/// The wrapped graph, which the constructor requires to be non-null; every query not tied
		/// to a component is forwarded to it.
		/// </summary>
		private TGraph mVisitedGraph;

		/// <summary>
		/// True only when the component map was computed here rather than supplied, and only then
		/// are components ordered by size.
		/// </summary>
		private bool mSortedComponents;
		/// <summary>
		/// Index into mComponentList of the component being viewed; because Id equals list position
		/// after construction, it is also that component's Id.
		/// </summary>
		private int mCurrentComponent;

		/// <summary>
		/// Components by index; after construction mComponentList[i].Id is i, whether or not the
		/// list was sorted.
		/// </summary>
		private List<Component> mComponentList;
		/// <summary>
		/// Holds the same Component objects as mComponentList, so ids rewritten by the sort are
		/// seen through any vertex's entry.
		/// </summary>
		private Dictionary<TVertex, Component> mComponentTable;

		#endregion Private Members

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ComponentAdaptorGraphBase{TGraph,TVertex,TEdge}"/> class.
		/// </summary>
		/// <param name="visitedGraph">The visited graph.</param>
		/// <param name="componentMap">The component map.</param>
		protected ComponentAdaptorGraphBase(TGraph visitedGraph, IDictionary<TVertex, int> componentMap)
		{
			if (visitedGraph == null)
			{
				throw new System.ArgumentNullException("visitedGraph");
			}

			// Assigned before InitializeComponents runs, because BuildComponentMap and the passes
			// over the vertices read VisitedGraph.
			this.mVisitedGraph = visitedGraph;
			// A supplied map keeps the caller's numbering, so only a computed map is sorted.
			this.mSortedComponents = (componentMap == null);

			// Starts on component 0, which after sorting is the largest one.
			this.mCurrentComponent = 0;
			
			this.InitializeComponents(componentMap);
		}

		/// <summary>
		/// Initializes the Component List and the current component list.
		/// </summary>
		/// <param name="componentMap">The component map.</param>
		private void InitializeComponents(IDictionary<TVertex, int> componentMap)
		{
			int numComponents = 0;

			// With no map, the subclass fills a new dictionary and returns the number of
			// components it used.
			if (componentMap == null)
			{
				TGraph graph = VisitedGraph;
				componentMap = new Dictionary<TVertex, int>(graph.VertexCount);

				// Calculate the number of components
				//
				numComponents = this.BuildComponentMap(componentMap);
			}
			else
			{
				// Calculate the max value of the componentMap
				//
				foreach (KeyValuePair<TVertex, int> pair in componentMap)
				{
					int val = pair.Value;
					// Ids are taken to run from 0 up to the largest value, so the count is the
					// maximum plus one. For values {0, 2, 2} this gives 3 components, with
					// component 1 left empty, and an empty map gives one empty component.
					numComponents = Math.Max(numComponents, val);
				}

				// Calculate the number of components
				//
				numComponents = numComponents + 1;
			}

			// Create the Component List
			//
			this.mComponentList = new List<Component>(numComponents);

			// Create a table to be used to map a vertex to its component
			//
			this.mComponentTable = new Dictionary<TVertex, Component>(numComponents);

			// Prepare to build a table that maps a component id to the vertex count
			// of the associated component.
			//
			int[] componentVertexCount = new int[numComponents];

			// Initialize the vertex count to 0 for each component
			//
			for (int i = 0; i < numComponents; i++)
			{
				// A new int array is already zero, so this loop only makes the starting counts
				// explicit.
				componentVertexCount[i] = 0;
			}
			{
				TGraph graph = VisitedGraph;
				// First pass: Count the vertexes of each component
				//
				foreach (TVertex v in graph.Vertices)
				{
					// Every vertex of the graph must have an entry in the map with an id from 0 to
					// numComponents-1, otherwise the lookup or the array increment throws.
					int component = componentMap[v];
					componentVertexCount[component]++;
				}
			}

			// Initialize the Component List
			//
			for (int i = 0; i < numComponents; i++)
			{
				// The first-pass counts size each vertex list exactly, so the second pass fills
				// the lists without regrowing them; at this point each Id equals its index.
				this.mComponentList.Add(new Component(i, componentVertexCount[i]));
			}
			{
				TGraph graph = VisitedGraph;
				// Second pass: Assign vertexes to their components
				//
				foreach (TVertex v in graph.Vertices)
				{
					int componentIndex = componentMap[v];

					Component component = this.mComponentList[componentIndex];

					component.AddVertex(v);

					// The table entry is what VertexComponent and ContainsVertex later use to find
					// a vertex's component.
					this.mComponentTable[v] = component;
				}

				// Set the number of edges for each component
				//
				this.SetComponentEdgeCounts();

				// Edge counts are set before this sort because the comparer breaks ties on
				// EdgeCount. The sort moves Component objects around, so the loop below rewrites
				// each Id to its new index to keep Id equal to position.
				if (this.mSortedComponents)
				{
					// Sort the component in order of the number of vertexes
					//
					NgList.Sort<Component>(this.mComponentList, new ComponentComparer());

					// For example, components of 2, 5 and 3 vertices at indexes 0, 1 and 2 end up
					// ordered 5, 3, 2 with ids 0, 1, 2, so a vertex of the 5-vertex component now
					// reports id 0.
					for (int i = 0; i < numComponents; i++)
					{
						this.mComponentList[i].Id = i;
					}
				}
			}
		}

		/// <summary>
		/// Sets the defining characteristics for the component.
		/// </summary>
		private void SetComponentEdgeCounts()
		{
			// Edges reads the current component, so each index is made current in turn; the
			// caller's choice is saved here and restored at the end.
			int currentComponent = CurrentComponent;

			// This runs before any sort, so index i here is also the component whose Id is i.
			for (int i = 0; i < this.ComponentCount; i++)
			{
				CurrentComponent = i;

				int edgeCount = 0;

				// The count comes from a full enumeration of Edges for each component, not from a
				// stored value, since this component's EdgeCount is still -1.
				foreach (TEdge e in Edges)
				{
					edgeCount++;
				}

				this.mComponentList[i].EdgeCount = edgeCount;
			}

			CurrentComponent = currentComponent;
		}

		#endregion Constructor

		#region IComponentAdaptorGraph Members

		/// <summary>
		/// Gets the visited graph.
		/// </summary>
		/// <value>The visited graph.</value>
		public TGraph VisitedGraph
		{
			get
			{
				return this.mVisitedGraph;
			}
		}
		/// <summary>
		/// Gets a value indicating whether [sorted components].
		/// </summary>
		/// <value><c>true</c> if [sorted components]; otherwise, <c>false</c>.</value>
		public bool SortedComponents
		{
			get
			{
				return this.mSortedComponents;
			}
		}
		/// <summary>
		/// Gets the component count.
		/// </summary>
		/// <value>The component count.</value>
		public int ComponentCount
		{
			get
			{
				// This includes empty components that a supplied map leaves unused, such as id 1
				// when the map only uses 0 and 2.
				return this.mComponentList.Count;
			}
		}

		/// <summary>
		/// Calcualte the number of components and initialize the 
		/// vertex component map that indicates the component to 
		/// which a vertex belongs.
		/// </summary>
		/// <param name="componentMap"></param>
		/// <returns></returns>
		protected abstract int BuildComponentMap(IDictionary<TVertex, int> componentMap);

		/// <summary>
		/// Retrieves the component id of a specified vertex.
		/// </summary>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// The component id of the specified vertex.
		/// </returns>
		public int VertexComponent(TVertex v)
		{
			// For a vertex that was not in the graph at construction, the dictionary lookup
			// throws. The returned id can be assigned to CurrentComponent to view that vertex's
			// component.
			return this.mComponentTable[v].Id;
		}
		/// <summary>
		/// Gets or sets the current component.
		/// </summary>
		/// <value>The current component.</value>
		public int CurrentComponent
		{
			get
			{
				return this.mCurrentComponent;
			}
			set
			{
				// There is no range check; a value outside 0 to ComponentCount-1 makes
				// VertexCount, Vertices, EdgeCount and SortVertices throw from the list indexer.
				this.mCurrentComponent = value;
			}
		}

		#endregion IComponentAdaptorGraph Members

		#region IGraph Members

		/// <summary>
		/// Gets a value indicating whether this instance is directed.
		/// </summary>
		/// <value><c>true</c> if this instance is directed; otherwise, <c>false</c>.</value>
		public bool IsDirected
		{
			get
			{
				return mVisitedGraph.IsDirected;
			}
		}
		/// <summary>
		/// Gets a value indicating whether allow self loops.
		/// </summary>
		/// <value><c>true</c> if allow self loops; otherwise, <c>false</c>.</value>
		public bool AllowSelfLoops
		{
			get
			{
				return mVisitedGraph.AllowSelfLoops;
			}
		}
		/// <summary>
		/// Gets a value indicating whether allow parallel edges.
		/// </summary>
		/// <value><c>true</c> if allow parallel edges; otherwise, <c>false</c>.</value>
		public bool AllowParallelEdges
		{
			get
			{
				return mVisitedGraph.AllowParallelEdges;
			}
		}
		/// <summary>
		/// Returns the source vertex of the specified edge <paramref name="e"/>.
		/// </summary>
		/// <param name="e">The specified edge.</param>
		/// <returns>
		/// The source vertex of the specified edge
		/// </returns>
		public TVertex Source(TEdge e)
		{
			return mVisitedGraph.Source(e);
		}
		/// <summary>
		/// Returns the target vertex of the specified edge <paramref name="e"/>.
		/// </summary>
		/// <param name="e">The specified edge.</param>
		/// <returns>
		/// The target vertex of the specified edge
		/// </returns>
		public TVertex Target(TEdge e)
		{
			return mVisitedGraph.Target(e);
		}
		/// <summary>
		/// Retrieves the opposite vertex of the specfied edge
		/// relative to the given vertex.
		/// </summary>
		/// <param name="e">The specified edge.</param>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// The opposite vertex of the specified edge
		/// relative to the given vertex.
		/// </returns>
		/// <remarks>
		/// If the inccident vertex is specified by the <paramref name="v"/> vertex,
		/// then the result will be the target vertex.
		/// </remarks>
		public TVertex Opposite(TEdge e, TVertex v)
		{
			// Computed by GraphUtilities from the edge itself rather than by asking the wrapped
			// graph.
			return GraphUtilities.Opposite<TVertex, TEdge>(e, v);
		}

		#endregion IGraph Members

		#region IVertexListGraph Members

		/// <summary>
		/// Gets the vertex count.
		/// </summary>
		/// <value>The vertex count.</value>
		public int VertexCount
		{
			get
			{
				// Read from the component's own list, so it counts only the current component, not
				// the whole graph.
				return mComponentList[this.mCurrentComponent].VertexCount;
			}
		}
		/// <summary>
		/// Gets a value indicating whether this instance is vertices empty.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is vertices empty; otherwise, <c>false</c>.
		/// </value>
		public bool IsVerticesEmpty
		{
			get
			{
				return this.VertexCount == 0;
			}
		}
		/// <summary>
		/// Gets the vertices.
		/// </summary>
		/// <value>The vertices.</value>
		public IEnumerable<TVertex> Vertices
		{
			get
			{
				// Returns the component's own list, so reordering by SortVertices changes what
				// later enumerations yield.
				return mComponentList[this.mCurrentComponent].Vertices;
			}
		}
		/// <summary>
		/// Determines whether the graph instance contains a specified vertex.
		/// </summary>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// <b>true</b> if the graph instance contains a specified vertex.
		/// </returns>
		public bool ContainsVertex(TVertex v)
		{
			// Checked first so that a vertex unknown to the wrapped graph returns false instead of
			// failing the component-table lookup.
			if (!VisitedGraph.ContainsVertex(v))
			{
				return false;
			}

			Component component = this.mComponentTable[v];

			// Comparing Id with the current index is valid because Id equals list position after
			// construction.
			return (component.Id == this.mCurrentComponent);
		}

		#endregion IVertexListGraph Members

		#region IEdgeListGraph Members

		/// <summary>
		/// Gets the edge count.
		/// </summary>
		/// <value>The edge count.</value>
		public int EdgeCount
		{
			get
			{
				// A count stored once during construction by SetComponentEdgeCounts, not
				// recomputed on each call.
				return this.mComponentList[this.mCurrentComponent].EdgeCount;
			}
		}
		/// <summary>
		/// Gets a value indicating whether this instance is edges empty.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is edges empty; otherwise, <c>false</c>.
		/// </value>
		public bool IsEdgesEmpty
		{
			get
			{
				return this.EdgeCount == 0;
			}
		}

		#region Edges Property Accessors

		/// <summary>
		/// This is an expensive operation which we should avoid using.
		/// </summary>
		/// <value>The edges.</value>
		public IEnumerable<TEdge> Edges
		{
			get
			{
				// Computed afresh on each access from this adaptor rather than from the wrapped
				// graph, which is why SetComponentEdgeCounts switches CurrentComponent before each
				// count.
				return GraphUtilities.GetEdges<ComponentAdaptorGraphBase<TGraph,TVertex,TEdge>,TVertex, TEdge>(this, false);
			}
		}

		#endregion Edges Property Accessors

		/// <summary>
		/// Determines whether the graph instance contains a specified edge.
		/// </summary>
		/// <param name="e">The specified edge.</param>
		/// <returns>
		/// <b>true</b> if the graph instance contains a specified edge.
		/// </returns>
		public bool ContainsEdge(TEdge e)
		{
			// Make sure we do not interpret as part of a larger component
			//
			return GraphUtilities.GetContainsEdge<ComponentAdaptorGraphBase<TGraph,TVertex,TEdge>, TVertex, TEdge>(this, e, false);
		}

		#region IAdjacencyListGraph Members

		/// <summary>
		/// Returns the degree (the number of incident edges) of the specified vertex.
		/// </summary>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// The number of edges incident on a given vertex.
		/// </returns>
		public int AdjDegree(TVertex v)
		{
			// Adjacency queries go to the whole wrapped graph and do not check that v belongs to
			// the current component.
			return VisitedGraph.AdjDegree(v);
		}
		/// <summary>
		/// Determines whether a vertex has no incident edges.
		/// </summary>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// <b>true</b> if the vertex has no incident edges.
		/// </returns>
		public bool IsAdjEdgesEmpty(TVertex v)
		{
			return VisitedGraph.IsAdjEdgesEmpty(v);
		}

		/// <summary>
		/// Returns the set of incident edges to a specified vertex.
		/// </summary>
		/// <param name="v">The specified vertex.</param>
		/// <returns>
		/// The set of incident edges to a specified vertex.
		/// </returns>
		public IEnumerable<TEdge> AdjEdges(TVertex v)
		{
			return VisitedGraph.AdjEdges(v);
		}
		/// <summary>
		/// Returns the set of edges that connect the
		/// source vertex to the target vertex.
		/// </summary>
		/// <param name="u">The source vertex.</param>
		/// <param name="v">The target vertex.</param>
		/// <returns>
		/// The set of edges that connect the
		/// source vertex to the target vertex.
		/// </returns>
		public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
		{
			return VisitedGraph.AdjEdges(u, v);
		}

		#endregion IAdjacencyListGraph Members

		#region ISortableVertexListGraph Members

		/// <summary>
		/// Sorts the vertices using the specified comparer.
		/// </summary>
		/// <param name="comparer">The comparer.</param>
		/// <returns>
		/// An IEnumerable that traverses the sorted result set.
		/// </returns>
		public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comparer)
		{
			// Sorts the component's vertex list in place, so the order persists for later Vertices
			// calls, and the returned sequence is that same list.
			this.mComponentList[mCurrentComponent].SortVertices(comparer);
			return this.mComponentList[mCurrentComponent].Vertices;
		}

		#endregion ISortableVertexListGraph Members

		#region Private Class

		/// <summary>
		/// Defines the characteristics of a component.
		/// </summary>
		private class Component
		{
			#region Private Members

			/// <summary>
			/// Equal to the component's position in mComponentList once construction finishes.
			/// </summary>
			private int mId;

			/// <summary>
			/// Stays -1 until SetComponentEdgeCounts stores the enumerated count.
			/// </summary>
			private int mEdgeCount;

			private List<TVertex> mVertexList;

			#endregion Private Members

			#region Component Properties

			/// <summary>
			/// Gets or sets the id.
			/// </summary>
			/// <value>The id.</value>
			public int Id
			{
				get
				{
					return this.mId;
				}
				set
				{
					this.mId = value;
				}
			}
			/// <summary>
			/// Gets or sets the edge count.
			/// </summary>
			/// <value>The edge count.</value>
			public int EdgeCount
			{
				get
				{
					return this.mEdgeCount;
				}
				set
				{
					this.mEdgeCount = value;
				}
			}
			/// <summary>
			/// Gets the vertex count.
			/// </summary>
			/// <value>The vertex count.</value>
			public int VertexCount
			{
				get
				{
					return this.mVertexList.Count;
				}
			}
			/// <summary>
			/// Gets the vertices.
			/// </summary>
			/// <value>The vertices.</value>
			public IEnumerable<TVertex> Vertices
			{
				get
				{
					return this.mVertexList;
				}
			}

			#endregion Component Properties

			/// <summary>
			/// Sorts the vertices.
			/// </summary>
			/// <param name="comparer">The comparer.</param>
			public void SortVertices(IComparer<TVertex> comparer)
			{
				NgList.Sort<TVertex>(this.mVertexList, comparer);
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="Component"/> class.
			/// </summary>
			/// <param name="id">The id.</param>
			/// <param name="vertexCount">The vertex count.</param>
			public Component(int id, int vertexCount)
			{
				this.mId = id;
				// -1 marks the count as not yet taken; SetComponentEdgeCounts replaces it before
				// the sort's comparer reads it.
				this.mEdgeCount = -1;
				// The capacity is the member count from the first pass, so AddVertex never makes
				// the list regrow.
				this.mVertexList = new List<TVertex>(vertexCount);
			}
			/// <summary>
			/// Adds the vertex.
			/// </summary>
			/// <param name="v">The specified vertex.</param>
			public void AddVertex(TVertex v)
			{
				this.mVertexList.Add(v);
			}
		}

		/// <summary>
		/// Defines a CompareTo method for Component.
		/// </summary>
		private class ComponentComparer : IComparer<Component>
		{
			#region Constructor

			/// <summary>
			/// Initializes a new instance of the <see cref="ComponentComparer"/> class.
			/// </summary>
			public ComponentComparer()
			{
			}

			#endregion Constructor

			#region IComparer Members

			/// <summary>
			/// Compares the specified comp1.
			/// </summary>
			/// <param name="comp1">The comp1.</param>
			/// <param name="comp2">The comp2.</param>
			/// <returns></returns>
			public int Compare(Component comp1, Component comp2)
			{
				int retVal = 0;

				try
				{
					// Subtracting the first from the second puts larger components first: with 3
					// and 5 vertices, Compare(c3, c5) is 2, so c5 sorts ahead.
					retVal = (comp2.VertexCount - comp1.VertexCount);

					// If vertex count is the same, check edge count
					//
					if (retVal == 0)
					{
						// Ties on vertex count fall back to edge count, also in descending order.
						retVal = (comp2.EdgeCount - comp1.EdgeCount);
					}
				}
				catch (Exception ex)
				{
					string errmsg = ex.Message;

					retVal = 0;
				}

				return retVal;
			}

			#endregion IComparer Members
		}

		#endregion Private Class

		#endregion IEdgeListGraph Members
	}
}
