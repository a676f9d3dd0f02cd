/*
 * Builds a graph from SNAP edge-list text, where each line that is not a comment names a source
 * and a target vertex identity, separated by spaces or tabs, with an optional weight after them.
 * Each vertex is created through the vertex factory the first time it is mentioned and then reused
 * through a dictionary keyed by identity. Edges get sequential identities "e1", "e2" and so on.
 * The optional handlers receive a "v"-prefixed label for each new vertex and a weight for each
 * added edge. Self-loops are always counted, and by default they are not added.
 */
using System;
using System.IO;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Serialization.Snap
{
	public sealed class SnapDeserializer<TGraph, TVertex, TEdge>
		where TGraph : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		#region Member variables
		private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
		private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
		private readonly PropertyHandler<TVertex> mVertexLabelPropertyHandler;
		private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;
		/// <summary>
		/// Reset at the start of each Deserialize call; a self-loop is counted even when
		/// IgnoreSelfLoops is false and the loop is added.
		/// </summary>
		private int mSelfLoopCount;
		#endregion

		#region Public interface
		public TGraph VisitedGraph { get; private set; }
		public bool IgnoreSelfLoops { get; set; }

		public SnapDeserializer(TGraph visitedGraph, IdentifiableVertexFactory<TVertex> vertexFactory, IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory) :
			this(visitedGraph, vertexFactory, edgeFactory, null, null)
		{
		}

		public SnapDeserializer(TGraph visitedGraph, IdentifiableVertexFactory<TVertex> vertexFactory, IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory, PropertyHandler<TVertex> vertexLabelPropertyHandler) :
			this(visitedGraph, vertexFactory, edgeFactory, vertexLabelPropertyHandler, null)
		{
		}
		
		public SnapDeserializer(TGraph visitedGraph, IdentifiableVertexFactory<TVertex> vertexFactory, IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory, PropertyHandler<TEdge> edgeWeightPropertyHandler) :
			this(visitedGraph, vertexFactory, edgeFactory, null, edgeWeightPropertyHandler)
		{
		}
		
		public SnapDeserializer(TGraph visitedGraph, IdentifiableVertexFactory<TVertex> vertexFactory, IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory, PropertyHandler<TVertex> vertexLabelPropertyHandler, PropertyHandler<TEdge> edgeWeightPropertyHandler)
		{
			this.VisitedGraph = visitedGraph;
			this.IgnoreSelfLoops = true;
			this.mSelfLoopCount = 0;

			this.mVertexFactory = vertexFactory;
			this.mEdgeFactory = edgeFactory;
			this.mVertexLabelPropertyHandler = vertexLabelPropertyHandler;
			this.mEdgeWeightPropertyHandler = edgeWeightPropertyHandler;
		}

		public int SelfLoopCount
		{
			get { return mSelfLoopCount; }
		}

		public void Deserialize(StreamReader reader)
		{
			Dictionary<string, TVertex> vertices = new Dictionary<string, TVertex>();
			char[] delimiters = { ' ', '\t' };
			int vertexCount = 0;
			int edge = 0;
			mSelfLoopCount = 0;

			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				if (line.Length == 0)
				{
					continue;
				}

				// Comment?
				if (line[0] == '#')
				{
					// Determine number of vertices
					if (line.StartsWith("# Nodes:"))
					{
						// Expects "# Nodes: N Edges: M". tokens[4] is parsed only so that a
						// non-integer edge count throws FormatException. Repeated spaces yield
						// empty tokens that shift these positions.
						string[] tokens = line.Split(delimiters);

						if (tokens.Length < 5)
						{
							throw new FormatException("Invalid node count header");
						}

						vertexCount = Int32.Parse(tokens[2]);
						Int32.Parse(tokens[4]);
						// Rebuilds the lookup map, keeping vertices from lines read before this header
						// so repeated identities still resolve to the same vertices.
						vertices = new Dictionary<string, TVertex>(vertices);
					}
				}
				else 
				{
					// Empty entries are kept, so only single spaces or tabs separate columns.
					// Example: "1 2 0.5" gives the tokens 1, 2 and 0.5, and any tokens after the
					// third are ignored.
					string[] tokens = line.Split(delimiters);

					if (tokens.Length < 2)
					{
						throw new FormatException("Invalid edge record");
					}

					// nodeA nodeB [weight]
					TVertex vertexA;
					string initialIdentity = tokens[0];
					// For an identity of 17 the label is "v17"; it is set only when the vertex is
					// first created.
					string initialLabel = "v" + tokens[0];

					if (!vertices.TryGetValue(initialIdentity, out vertexA))
					{
						vertexA = mVertexFactory(initialIdentity);
						this.VisitedGraph.AddVertex(vertexA);
						vertices.Add(initialIdentity, vertexA);

						if (mVertexLabelPropertyHandler != null)
						{
							mVertexLabelPropertyHandler.SetRawValue(vertexA, initialLabel);
						}
					}

					TVertex vertexB;
					string targetIdentity = tokens[1];
					string targetLabel = "v" + tokens[1];

					if (!vertices.TryGetValue(targetIdentity, out vertexB))
					{
						vertexB = mVertexFactory(targetIdentity);
						this.VisitedGraph.AddVertex(vertexB);
						vertices.Add(targetIdentity, vertexB);

						if (mVertexLabelPropertyHandler != null)
						{
							mVertexLabelPropertyHandler.SetRawValue(vertexB, targetLabel);
						}
					}

					// Both ends resolve through the same dictionary, so a line such as "5 5"
					// yields the same vertex on both sides.
					bool selfLoop = vertexA.Equals(vertexB);

					if (selfLoop)
					{
						mSelfLoopCount += 1;
					}

					if (!(selfLoop && this.IgnoreSelfLoops))
					{
						// The counter advances only for edges actually added, so skipped
						// self-loops leave no gaps in the identities: e1, e2, e3.
						edge++;
						string edgeIdentity = "e" + edge.ToString();

						TEdge edgeObj = mEdgeFactory(vertexA, vertexB, edgeIdentity);
						this.VisitedGraph.AddEdge(edgeObj);

						if (mEdgeWeightPropertyHandler != null)
						{
							// A third token that is present and non-empty is set through SetValue
							// as the weight; otherwise the handler's default value is applied.
							if (tokens.Length > 2 && tokens[2].Length > 0)
							{
								mEdgeWeightPropertyHandler.SetValue(edgeObj, tokens[2]);
							}
							else
							{
								mEdgeWeightPropertyHandler.SetDefaultValue(edgeObj);
							}
						}
					}
				}
			}
		}
		#endregion
	}
}
