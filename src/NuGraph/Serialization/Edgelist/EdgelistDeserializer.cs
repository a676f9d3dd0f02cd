/*
 * Reads a whitespace-separated edge list line by line into a mutable graph. Lines starting with
 * '#' are skipped, except that a '# Nodes:' line presizes the label dictionary; every other
 * non-empty line names two vertex labels and an optional weight. Each distinct label becomes one
 * vertex through the vertex factory and is remembered, so repeated labels reuse it, and each kept
 * edge is built by the edge factory with a running label. Optional handlers receive vertex ids and
 * edge weights, and self-loops are counted whether or not they are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;

using i2.Notebook.NuGraph.Concepts;


namespace i2.Notebook.NuGraph.Serialization.Edgelist
{
/// <summary>
/// EdgelistDeserializer reads a graph data file into a graph object.
/// Use EdgelistSeriailizer to write data to an edge-list file.
/// EdgelistSerializer and EdgelistDeserialize guarantee identical label IDs when round tripping
/// a graph form object to file to object.  That is, if 'O' is a graph object with labels
/// produced by EdgelistDeserializer, then writing 'O' to file with EdgelistSerializer, and
/// reading the text into a graph object 'O2' with EdgelistDeserializer guarantees that
/// the graphs 'O' and 'O2' will have identical ids.
/// </summary>
/// <typeparam name="TGraph"></typeparam>
/// <typeparam name="TVertex"></typeparam>
/// <typeparam name="TEdge"></typeparam>
public sealed class EdgelistDeserializer<TGraph, TVertex, TEdge>
	where TGraph : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
	where TEdge : IEdge<TVertex>
{
	private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
	private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
	private readonly PropertyHandler<TVertex> mVertexLabelPropertyHandler;
	private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;
	/// <summary>
	/// Self-loop lines seen by the last Deserialize call, including those dropped; reset at the
	/// start of each call.
	/// </summary>
	private int mSelfLoopCount;
	
	public TGraph VisitedGraph { get; private set; }
	
	// whether to keep self-loops.
	public bool IgnoreSelfLoops { get; set; }
	
	public EdgelistDeserializer(TGraph visitedGraph,
		IdentifiableVertexFactory<TVertex> vertexFactory,
		IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory)
		: this(visitedGraph, vertexFactory, edgeFactory, null, null)
	{}

	public EdgelistDeserializer(TGraph visitedGraph,
		IdentifiableVertexFactory<TVertex> vertexFactory,
		IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
		PropertyHandler<TVertex> vertexLabelPropertyHandler)
		: this(visitedGraph, vertexFactory, edgeFactory, vertexLabelPropertyHandler, null)
	{}
	
		public EdgelistDeserializer(TGraph visitedGraph,
		IdentifiableVertexFactory<TVertex> vertexFactory,
		IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
		PropertyHandler<TEdge> edgeWeightPropertyHandler)
		: this(visitedGraph, vertexFactory, edgeFactory, null, edgeWeightPropertyHandler)
	{}
	
	public EdgelistDeserializer(TGraph visitedGraph,
		IdentifiableVertexFactory<TVertex> vertexFactory,
		IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
		PropertyHandler<TVertex> vertexLabelPropertyHandler,
		PropertyHandler<TEdge> edgeWeightPropertyHandler)
	{
		VisitedGraph = visitedGraph;
		// Self-loops are dropped unless the caller sets this to false.
		IgnoreSelfLoops = true;
		mSelfLoopCount = 0;

		mVertexFactory = vertexFactory;
		mEdgeFactory = edgeFactory;
		mVertexLabelPropertyHandler = vertexLabelPropertyHandler;
		mEdgeWeightPropertyHandler = edgeWeightPropertyHandler;
	}

	public int SelfLoopCount { get { return mSelfLoopCount; } }
	
	public void Deserialize(StreamReader reader)
	{
		// Maps raw label text to its vertex so each label creates one vertex per call; the graph
		// itself is not consulted, so vertices already in it are not matched.
		Dictionary<string, TVertex> vDict = new Dictionary<string, TVertex>();

		const string vertPrefix = "v";
		#pragma warning disable 219
		const string edgePrefix = "e";
		#pragma warning restore 219
		char[] wspaceDelims = new char[] { ' ', '\t' };
		
		int vcount = 0;
		int edgeCount = 0;
		mSelfLoopCount = 0;
		
		for(string line = reader.ReadLine(); line != null; line = reader.ReadLine())
		{
			if(line.Length == 0)
				continue;
			if(line[0] == '#')
			{
				// Expecting "# Nodes: vcount  Edges: edgeCount".
				// Unfortunately, KONECT does not necessarily include a node count or edge count for every 
				// one of its data sets (specifically missing edge counts).
				//
				// EdgelistSerializer will write the above kind of comment the write of this Deserializer.
				if(line.StartsWith("# Nodes:"))
				{
					// Runs of spaces or tabs count as one separator between fields:
					// '# Nodes: 5  Edges: 7' gives counts[2] = 5 and counts[4] = 7.
					// The edge count, when present, is parsed only to check that it is an integer.
					string[] counts = line.Split(wspaceDelims, StringSplitOptions.RemoveEmptyEntries);
					vcount = int.Parse(counts[2]);
					if(counts.Length > 4)
						int.Parse(counts[4]);
					// The dictionary is replaced only while it is still empty, so this header only
					// presizes it when it comes before the edge lines and keeps labels already seen.
					if(vDict.Count == 0)
						vDict = new Dictionary<string, TVertex>(vcount);
				}
			}
			else
			{
				// Runs of spaces or tabs count as one separator; a line with a single field makes
				// parts[1] throw IndexOutOfRangeException.
				string[] parts = line.Split(wspaceDelims, StringSplitOptions.RemoveEmptyEntries);
				{
					string label = parts[0];
					// The label handler gets the label with a 'v' prefix, e.g. '12' becomes 'v12',
					// while the factory gets the bare label.
					string uId = vertPrefix + parts[0];
					#pragma warning disable 219
					TVertex u;
					#pragma warning restore 219
					if(! vDict.TryGetValue(label, out u))
					{
						u = mVertexFactory.Invoke(label);
						VisitedGraph.AddVertex(u);
						vDict.Add(label, u);
						if(mVertexLabelPropertyHandler != null)
							mVertexLabelPropertyHandler.SetRawValue(u, uId);
					}
					
					string label2 = parts[1];
					string vId = vertPrefix + parts[1];
					#pragma warning disable 219
					TVertex v;
					#pragma warning restore 219
					if(! vDict.TryGetValue(label2, out v))
					{
						v = mVertexFactory.Invoke(label2);
						VisitedGraph.AddVertex(v);
						vDict.Add(label2, v);
						if(mVertexLabelPropertyHandler != null)
							mVertexLabelPropertyHandler.SetRawValue(v, vId);
					}

					// The same label always maps to the same vertex here, so equality means both
					// fields named one label.
					bool selfLoop = u.Equals(v);
					if(selfLoop)
						mSelfLoopCount++;
					
					bool ignoreEdge = selfLoop && IgnoreSelfLoops;
					if(! ignoreEdge)
					{
						// Kept edges are numbered from 1, so the third kept edge is labelled 'e3';
						// dropped self-loops use no number.
						edgeCount++;
						
						string edgeLabel = edgePrefix + edgeCount;
						TEdge edge = mEdgeFactory.Invoke(u, v, edgeLabel);
						VisitedGraph.AddEdge(edge);
						if(mEdgeWeightPropertyHandler != null)
						{
							// A third non-empty field is passed on as the weight text; otherwise
							// the handler applies its default.
							if(parts.Length > 2 && parts[2].Length > 0)
							{
								mEdgeWeightPropertyHandler.SetValue(edge, parts[2]);
							}
							else
							{
								mEdgeWeightPropertyHandler.SetDefaultValue(edge);
							}
						}
					}
				}
			}
		}
	}
}
}
