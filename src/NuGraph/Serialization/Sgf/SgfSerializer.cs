/*
 * Writes a graph as comma-separated SGF text: a "*sgf" line, graph, vertex and edge attribute
 * blocks, then one record per vertex and one per edge. Callers register graph attributes and
 * property handlers first, then call Serialize. The order in which handlers are registered fixes
 * both the order of the attribute declarations and the column order in every record, which keeps
 * each record field lined up with its declaration. Vertex and edge identities come from the
 * delegates given to the constructor, and edge records name their endpoints by vertex identity.
 */
using System;
using System.IO;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Serialization.Sgf
{
	public sealed class SgfSerializer<TGraph, TVertex, TEdge>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		#region Structs
		/// <summary>
		/// Pairs a property handler with an optional tag, which is written as the last field of
		/// that handler's attribute declaration.
		/// </summary>
		private struct TaggedHandler<T>
		{
			private PropertyHandler<T> mHandler;
			private string mTag;

			public TaggedHandler(PropertyHandler<T> handler) : this(handler, "")
			{
			}
			
			public TaggedHandler(PropertyHandler<T> handler, string tag)
			{
				mHandler = handler;
				// Trimming makes a whitespace-only tag equal "", which the writers treat as no
				// tag; a null tag throws NullReferenceException.
				mTag = tag.Trim();
			}

			public PropertyHandler<T> Handler
			{
				get { return mHandler; }
			}

			public string Tag
			{
				get { return mTag; }
			}
		}
		#endregion

		#region Constants
		private const char SgfSepChar = ',';
		#endregion

		#region Member variables
		private readonly TGraph mVisitedGraph;
		private readonly VertexIdentity<TVertex> mVertexIdentities;
		private readonly EdgeIdentity<TVertex, TEdge> mEdgeIdentities;
		private readonly List<TaggedHandler<TVertex>> mVertexPropertyHandlers;
		private readonly List<TaggedHandler<TEdge>> mEdgePropertyHandlers;
		private readonly SgfAttributeList mGraphAttributes;
		#endregion

		#region Public interface
		/// <summary>
		/// When false, a property with no value leaves its field empty, though its comma is still
		/// written. When true, whatever TryGetValue put in its out parameter is written.
		/// </summary>
		public bool SerializeMissingPropertiesAsDefault
		{
			get; set;
		}

		public SgfSerializer(TGraph visitedGraph, VertexIdentity<TVertex> vertexIdentities, EdgeIdentity<TVertex, TEdge> edgeIdentities)
		{
			mVisitedGraph = visitedGraph;
			mVertexIdentities = vertexIdentities;
			mEdgeIdentities = edgeIdentities;

			this.SerializeMissingPropertiesAsDefault = true;

			mVertexPropertyHandlers = new List<TaggedHandler<TVertex>>();
			mEdgePropertyHandlers = new List<TaggedHandler<TEdge>>();
			mGraphAttributes = new SgfAttributeList();
		}

		public void AddGraphAttribute(string name, SgfAttributeType type, string value, string tag) 
		{
			mGraphAttributes.Add(new SgfAttribute(name, type, value, tag));
		}

		public void AddGraphAttribute(string name, SgfAttributeType type, string value)
		{
			this.AddGraphAttribute(name, type, value, "");
		}

		public void AddGraphAttribute(SgfAttribute graphAttribute)
		{
			mGraphAttributes.Add(graphAttribute);
		}

		public void AddPropertyHandler(PropertyHandler<TVertex> handler, string tag)
		{
			mVertexPropertyHandlers.Add(new TaggedHandler<TVertex>(handler, tag));
		}

		public void AddPropertyHandler(PropertyHandler<TVertex> handler)
		{
			AddPropertyHandler(handler, "");
		}

		public void AddPropertyHandler(PropertyHandler<TEdge> handler, string tag)
		{
			mEdgePropertyHandlers.Add(new TaggedHandler<TEdge>(handler, tag));
		}

		public void AddPropertyHandler(PropertyHandler<TEdge> handler)
		{
			AddPropertyHandler(handler, "");
		}

		/// <summary>
		/// The blocks are written in the order SgfUtilities reads them back, and each reader there
		/// throws if its block header is not the next one.
		/// </summary>
		public void Serialize(StreamWriter writer)
		{
			WriteHeader(writer);
			WriteGraphAttributes(writer);
			WriteVertexAttributes(writer);
			WriteEdgeAttributes(writer);
			WriteVertexRecords(writer);
			WriteEdgeRecords(writer);
		}
		#endregion

		#region Private members
		private void WriteHeader(StreamWriter writer)
		{
			writer.WriteLine("*sgf");
		}

		private void WriteGraphAttributes(StreamWriter writer)
		{
			writer.WriteLine("*graph-attributes");
			// These three built-in attributes carry the "sgf" tag that ReadAttributeInfo looks for
			// to recover direction and counts, e.g. "Directed,Boolean,true,sgf".
			writer.WriteLine("Directed" + SgfSepChar + "Boolean" + SgfSepChar + (mVisitedGraph.IsDirected ? "true" : "false") + SgfSepChar + "sgf");
			writer.WriteLine("VertexCount" + SgfSepChar + "Integer" + SgfSepChar + mVisitedGraph.VertexCount + SgfSepChar + "sgf");
			writer.WriteLine("EdgeCount" + SgfSepChar + "Integer" + SgfSepChar + mVisitedGraph.EdgeCount + SgfSepChar + "sgf");

			foreach (SgfAttribute graphAttribute in mGraphAttributes)
			{
				string tag = graphAttribute.Tag;
				// Name and value are quoted, so a comma inside either stays in its field; the reader
				// strips the quotes.
				string attributeString = TextUtilities.QuoteString(graphAttribute.Name) + SgfSepChar + graphAttribute.Type + SgfSepChar + TextUtilities.QuoteString(graphAttribute.Value);

				// With no tag the line has three fields, which the reader accepts alongside the
				// four-field form.
				if (tag != "")
				{
					attributeString = attributeString + SgfSepChar + tag;
				}

				writer.WriteLine(attributeString);
			}
		}

		private void WriteVertexAttributes(StreamWriter writer)
		{
			writer.WriteLine("*vertex-attributes");

			foreach (TaggedHandler<TVertex> vertexPropertyHandler in mVertexPropertyHandlers)
			{
				PropertyHandler<TVertex> handler = vertexPropertyHandler.Handler;
				string tag = vertexPropertyHandler.Tag;
				// Vertex declarations carry only name, type and optional tag, with no value,
				// matching the two or three fields ReadVertexAttributes expects.
				string attributeString = TextUtilities.QuoteString(handler.Name) + SgfSepChar + GetSgfPropertyType(handler.ValueType);

				if (tag != "")
				{
					attributeString = attributeString + SgfSepChar + tag;
				}

				writer.WriteLine(attributeString);
			}
		}

		private void WriteEdgeAttributes(StreamWriter writer)
		{
			writer.WriteLine("*edge-attributes");

			foreach (TaggedHandler<TEdge> edgePropertyHandler in mEdgePropertyHandlers)
			{
				PropertyHandler<TEdge> handler = edgePropertyHandler.Handler;
				string tag = edgePropertyHandler.Tag;
				string attributeString = TextUtilities.QuoteString(handler.Name) + SgfSepChar + GetSgfPropertyType(handler.ValueType);

				if (tag != "")
				{
					attributeString = attributeString + SgfSepChar + tag;
				}

				writer.WriteLine(attributeString);
			}
		}

		private void WriteVertexRecords(StreamWriter writer)
		{
			writer.WriteLine("*vertex-records");

			foreach (TVertex vertex in mVisitedGraph.Vertices)
			{
				// Each record starts with the quoted identity, followed by one field per
				// registered handler in registration order.
				string vertexRecord = TextUtilities.QuoteString(mVertexIdentities(vertex));

				foreach (TaggedHandler<TVertex> vertexPropertyHandler in mVertexPropertyHandlers)
				{
					PropertyHandler<TVertex> handler = vertexPropertyHandler.Handler;
					string property;
					bool hasValue = handler.TryGetValue(vertex, out property);

					// The comma is added before the value check, so with two handlers, the first
					// missing a value and SerializeMissingPropertiesAsDefault false, the record is
					// "v1",,3.5 and the second value stays in the second column.
					vertexRecord = vertexRecord + SgfSepChar;
					
                    if (hasValue || SerializeMissingPropertiesAsDefault)
					{
						// Only string values are quoted; numeric and boolean values are written
						// exactly as the handler returns them.
						if (handler.ValueType == PropertyType.String)
						{
							property = TextUtilities.QuoteString(property);
						}
                        
                        vertexRecord += property;
					}
				}

				writer.WriteLine(vertexRecord);
			}
		}

		private void WriteEdgeRecords(StreamWriter writer)
		{
			writer.WriteLine("*edge-records");

			foreach (TEdge edge in mVisitedGraph.Edges)
			{
				string edgeRecord = TextUtilities.QuoteString(mEdgeIdentities(edge));
				TVertex intialVertex = mVisitedGraph.Source(edge);
				string source = TextUtilities.QuoteString(mVertexIdentities(intialVertex));
				TVertex targetVertex = mVisitedGraph.Target(edge);
				string target = TextUtilities.QuoteString(mVertexIdentities(targetVertex));

				// The layout is edge identity, source identity, target identity, then the edge
				// property fields.
				edgeRecord = edgeRecord + SgfSepChar + source + SgfSepChar + target;

				foreach (TaggedHandler<TEdge> edgePropertyHandler in mEdgePropertyHandlers)
				{
					PropertyHandler<TEdge> handler = edgePropertyHandler.Handler;
					string property;
					bool hasValue = handler.TryGetValue(edge, out property);

					edgeRecord = edgeRecord + SgfSepChar;
					
                    if (hasValue || SerializeMissingPropertiesAsDefault)
					{
						if (handler.ValueType == PropertyType.String)
						{
							property = TextUtilities.QuoteString(property);
						}
                        
                        edgeRecord += property;
					}
				}

				writer.WriteLine(edgeRecord);
			}
		}

		/// <summary>
		/// Maps handler value types to SGF attribute types: Double, Int and Bool map to their
		/// counterparts, and every other type is declared as String.
		/// </summary>
		private SgfAttributeType GetSgfPropertyType(PropertyType propertyType)
		{
			SgfAttributeType type;

			if (propertyType == PropertyType.Double)
			{
				type = SgfAttributeType.Double;
			}
			else if (propertyType == PropertyType.Int)
			{
				type = SgfAttributeType.Integer;
			}
			else if (propertyType == PropertyType.Bool)
			{
				type = SgfAttributeType.Boolean;
			}
			else
			{
				type = SgfAttributeType.String;
			}

			return type;
		}
		#endregion
	}
}
