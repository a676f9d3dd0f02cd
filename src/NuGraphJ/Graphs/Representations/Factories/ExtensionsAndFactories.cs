/*
 * Two factories build a new graph on each call to CreateGraph from settings captured when the
 * factory was constructed. UGraphFactory yields undirected UGraph instances.
 * VertexAndEdgeListGraphFactory yields VertexAndEdgeListGraph instances whose directedness comes
 * from a writable flag. Both pass their self-loop and parallel-edge flags to the GraphFactoryBase
 * constructor and read them back through its properties. CreateGraph reads each setting at the
 * moment it runs, so a setting changed between two calls affects only the later graph.
 */
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Predicates;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Representations.Factories
{
	#region UGraph Factory
	
	/// <summary>
	/// An undirected graph factory.
	/// </summary>
	/// <typeparam name="TVertex">The graph vertex type.</typeparam>
	/// <typeparam name="TEdge">The graph edge type.</typeparam>
	public class UGraphFactory< TVertex, TEdge > : GraphFactoryBase< UGraph< TVertex, TEdge >, TVertex, TEdge >
		where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge< TVertex >
	{
		#region Constructors

		/// <summary>
		/// A constructor that allows you to specify a factory that will create an undirected
		/// graph.  
		/// </summary>
		public UGraphFactory() : this( false, true )
		{}

		/// <summary>
		/// A constructor that allows you to indicate if the undirected graph
		/// will allow parallel edges at construction time.
		/// </summary>
		/// <param name="allowParallelEdges">True if the graph will allow parallel
		/// edges and false otherwise.</param>
		public UGraphFactory( bool allowParallelEdges ) : this( false, allowParallelEdges )
		{}

		/// <summary>
		/// A constructor that allows you to indicate if the undirected graph
		/// will allow self-loops and parallel edges at construction time.
		/// </summary>
		/// <param name="allowSelfLoops">True if the graph will allow self-loops and 
		/// false otherwise.</param>
		/// <param name="allowParallelEdges">True if the graph will allow parallel
		/// edges and false otherwise.</param>
		public UGraphFactory( bool allowSelfLoops, bool allowParallelEdges ) : base( allowSelfLoops, allowParallelEdges )
		{}


		#endregion

		#region IGraphFactoryBase< TGraph, TVertex, TEdge > Members


		/// <summary>
		/// A method that creates an adjacency graph based on an initial vertex count.
		/// </summary>
		/// <param name="initialVertexCapacity">The vertex capacity that the graph
		/// should be initially created with.  This is only relevant if the TGraph
		/// type actually has a adjacencyList structure backed by a dynamically resizing array.</param>
		/// <param name="initialEdgeCapacity">The edge capacity requested for the graph.
		/// It is not used by this factory.</param>
		/// <returns>A TGraph instance.</returns>
		public override UGraph< TVertex, TEdge > CreateGraph( int initialVertexCapacity, int initialEdgeCapacity )
		{
			// The stored flags and the vertex capacity are passed through, but initialEdgeCapacity
			// is dropped, so CreateGraph(16, 1000) and CreateGraph(16, 0) build identically
			// configured graphs. With the parameterless constructor the flags reach this call as
			// self-loops false and parallel edges true; with the one-argument constructor
			// self-loops are also false.
			return new UGraph< TVertex, TEdge >( this.AllowSelfLoops, this.AllowParallelEdges, initialVertexCapacity );
		}


		#endregion
	}

	#endregion

	#region VertexAndEdgeListGraph Factory

	/// <summary>
	/// A directed and undirected vertex and edge list graph factory.
	/// </summary>
	/// <typeparam name="TVertex">The graph vertex type.</typeparam>
	/// <typeparam name="TEdge">The graph edge type.</typeparam>
	public class VertexAndEdgeListGraphFactory< TVertex, TEdge > : GraphFactoryBase< VertexAndEdgeListGraph< TVertex, TEdge >, TVertex, TEdge >
		where TEdge : i2.Notebook.NuGraphJ.Graphs.Concepts.IEdge< TVertex >
	{
		#region Private variables
		/// <summary>
		/// This value is set by the constructor but stays writable through IsDirected, so a single
		/// factory instance can alternate between producing directed and undirected graphs.
		/// </summary>
		private bool mIsDirected;
		#endregion

		#region Public properties

		/// <summary>
		/// A property that indicates if the constructed graph is diected or undirected.
		/// </summary>
		public bool IsDirected
		{
			get { return mIsDirected; }
			set { mIsDirected = value; }
		}
		


		#endregion


		/// <summary>
		/// A constructor that allows you to specify the type of vertex and edge list
		/// graph that will be created.
		/// </summary>
		/// <param name="directed">True if the graphs that are constructed will be directed and 
		/// false otherwise.</param>
		public VertexAndEdgeListGraphFactory( bool directed ) : this( directed, true, true )
		{}

		/// <summary>
		/// A constructor that allows you to specify the type of vertex and edge list
		/// graph that will be created.
		/// </summary>
		/// <param name="directed">True if the graphs that are constructed will be directed and 
		/// false otherwise.</param>
		/// <param name="allowSelfLoops">True if the graph will allow self-loops and 
		/// false otherwise.</param>
		/// <param name="allowParallelEdges">True if the graph will allow parallel
		/// edges and false otherwise.</param>
		public VertexAndEdgeListGraphFactory( bool directed, bool allowSelfLoops, bool allowParallelEdges ) : base( allowSelfLoops, allowParallelEdges
)
		{
			// The one-argument constructor delegates here with both self-loops and parallel edges
			// set to true, so VertexAndEdgeListGraphFactory(true) stores a directed flag with both
			// permissions enabled.
			mIsDirected = directed;
		}

		#region IGraphFactoryBase< VertexAndEdgeListGraph< TVertex, TEdge >, TVertex, TEdge > Members

		/// <summary>
		/// A method that creates an adjacency graph based on an initial vertex count.
		/// </summary>
		/// <param name="initialVertexCapacity">The vertex capacity that the graph
		/// should be initially created with.  This is only relevant if the TGraph
		/// type actually has a adjacencyList structure backed by a dynamically resizing array.</param>
		/// <param name="initialEdgeCapacity">The edge capacity that the graph
		/// should be initially created with.</param>
		/// <returns>A TGraph instance.</returns>
		public override VertexAndEdgeListGraph< TVertex, TEdge > CreateGraph( int initialVertexCapacity, int initialEdgeCapacity )
		{
			// IsDirected is read at call time, so a factory whose property is flipped between two
			// calls returns one directed and one undirected graph. Both capacity hints are
			// forwarded to the graph constructor, unlike UGraphFactory, which drops the edge hint.
			return new VertexAndEdgeListGraph< TVertex, TEdge >( this.IsDirected, initialVertexCapacity, initialEdgeCapacity );
		}


		#endregion
	}

	#endregion
}
