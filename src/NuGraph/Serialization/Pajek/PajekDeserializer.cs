/*
 * Loads a Pajek network file into a mutable graph by driving PajekFileParser through a private
 * subclass. Deserialize builds a fresh ReaderWorker for each call, handing it the current
 * IgnoreSelfLoops value, the factories and the optional handlers, and the parser then calls back
 * once per record. The worker keeps vertices in a list in file order and resolves the 1-based ids
 * in edge records by position in that list. Arcs, edges and both list forms all become edges the
 * same way, with list entries given weight 1.0.
 */
using System.Collections.Generic;
using System.IO;

using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Serialization.Pajek
{
/// <summary>
/// Summary description for PajekDeserializer.
/// </summary>
public sealed class PajekDeserializer<TGraph, TVertex, TEdge>
	where TGraph : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
	where TEdge : IEdge<TVertex>
{
	private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
	private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
	private readonly PropertyHandler<TVertex> mVertexLabelPropertyHandler;
	private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;
	
	public TGraph VisitedGraph { get; private set; }
	
	// whether to keep self-loops.
	public bool IgnoreSelfLoops { get; set; }
	
	public PajekDeserializer(TGraph visitedGraph,
		IdentifiableVertexFactory<TVertex> vertexFactory,
		IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory)
		: this(visitedGraph, vertexFactory, edgeFactory, null, null)
	{}

	public PajekDeserializer(TGraph visitedGraph,
		IdentifiableVertexFactory<TVertex> vertexFactory,
		IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
		PropertyHandler<TVertex> vertexLabelPropertyHandler)
		: this(visitedGraph, vertexFactory, edgeFactory, vertexLabelPropertyHandler, null)
	{}
	
		public PajekDeserializer(TGraph visitedGraph,
		IdentifiableVertexFactory<TVertex> vertexFactory,
		IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
		PropertyHandler<TEdge> edgeWeightPropertyHandler)
		: this(visitedGraph, vertexFactory, edgeFactory, null, edgeWeightPropertyHandler)
	{}
	
	public PajekDeserializer(TGraph visitedGraph,
		IdentifiableVertexFactory<TVertex> vertexFactory,
		IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
		PropertyHandler<TVertex> vertexLabelPropertyHandler,
		PropertyHandler<TEdge> edgeWeightPropertyHandler)
	{
		VisitedGraph = visitedGraph;
		IgnoreSelfLoops = true;

		mVertexFactory = vertexFactory;
		mEdgeFactory = edgeFactory;
		mVertexLabelPropertyHandler = vertexLabelPropertyHandler;
		mEdgeWeightPropertyHandler = edgeWeightPropertyHandler;
	}
	
	public void Deserialize(StreamReader reader)
	{
		// IgnoreSelfLoops is read here, so changing it later affects only later calls.
		var worker = new ReaderWorker(reader, VisitedGraph, IgnoreSelfLoops,
			mVertexFactory, mEdgeFactory, mVertexLabelPropertyHandler, mEdgeWeightPropertyHandler);
		worker.Deserialize();
	}
	
	
	private class ReaderWorker : PajekFileParser
	{
		private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
		private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
		private readonly PropertyHandler<TVertex> mVertexLabelPropertyHandler;
		private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;

		/// <summary>
		/// Filled in the order *Vertices records appear; ids are resolved by position, so id n maps
		/// to the n-th record read, whatever seqId that record carried.
		/// </summary>
		private List<TVertex> mVertices; // accessed by seqId
		private int mEdgeCount;
		private readonly bool mIgnoreSelfLoops;
		
		public TGraph VisitedGraph { get; private set; }
		
		public ReaderWorker(StreamReader reader,
			TGraph visitedGraph, bool ignoreSelfLoops,
			IdentifiableVertexFactory<TVertex> vertexFactory,
			IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
			PropertyHandler<TVertex> vertexLabelPropertyHandler,
			PropertyHandler<TEdge> edgeWeightPropertyHandler)
			: base(reader)
		{
			VisitedGraph = visitedGraph;

			mVertexFactory = vertexFactory;
			mEdgeFactory = edgeFactory;
			mVertexLabelPropertyHandler = vertexLabelPropertyHandler;
			mEdgeWeightPropertyHandler = edgeWeightPropertyHandler;
			
			// Stays null until a *Vertices header arrives, so edge records before it throw
			// NullReferenceException.
			mVertices = null;
			mEdgeCount = 0;
			mIgnoreSelfLoops = ignoreSelfLoops;
		}
		
		public void Deserialize()
		{
			Parse();
		}
		
		protected override void OnStartVertices(int vertexCount, int vertexCount2)
		{
			mVertices = new List<TVertex>(vertexCount);
			// Edge numbering restarts at each *Vertices header.
			mEdgeCount = 0;
		}
		
		protected override void OnAddVertex(int seqId, string label)
		{
			CreateVertex(seqId, label);
		}
		
		protected override void OnAddEdge(int src, int target, double weight)
		{
			CreateEdge(src, target, weight);
		}
		
		protected override void OnAddEdgeslist(int src, List<int> targets)
		{
			for(int i=0; i < targets.Count; i++)
			{
				CreateEdge(src, targets[i], 1.0);
			}
		}
		
		protected override void OnAddArc(int src, int target, double weight)
		{
			CreateEdge(src, target, weight);
		}
		
		protected override void OnAddArcslist(int src, List<int> targets)
		{
			for(int i=0; i < targets.Count; i++)
			{
				CreateEdge(src, targets[i], 1.0);
			}
		}
		
		
		private void CreateVertex(int seqId, string label)
		{
			// The vertex factory receives the sequence id as text, and the label handler receives
			// the quote-stripped label.
			TVertex v = mVertexFactory(seqId.ToString());
			VisitedGraph.AddVertex(v);
			mVertices.Add(v);
			if(mVertexLabelPropertyHandler != null)
			{
				mVertexLabelPropertyHandler.SetRawValue(v, label);
			}
		}
		
		private void CreateEdge(int src, int target, double weight)
		{
			// Loops are detected on the raw ids before any lookup, so a dropped loop never touches
			// mVertices.
			if(src == target  &&  mIgnoreSelfLoops)
				return;
			
			// Ids are 1-based; id 0 or an id past the number of vertices read throws
			// ArgumentOutOfRangeException.
			TVertex u = mVertices[src-1];
			TVertex v = mVertices[target-1];
		
			// Labels count from 0 among kept edges: the first edge after *Vertices is 'e0', the
			// next 'e1'.
			string edgeLabel = "e" + mEdgeCount;
			TEdge edge = mEdgeFactory(u, v, edgeLabel);
			VisitedGraph.AddEdge(edge);
			mEdgeCount++;

			if(mEdgeWeightPropertyHandler != null)
			{
				// The weight arrives as a double, 1.0 when the record gave none.
				mEdgeWeightPropertyHandler.SetRawValue(edge, weight);
			}
		}

	}
}
}
