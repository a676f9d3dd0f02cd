/*
 * Reads a text graph file into a mutable graph. The header comes first: SgfUtilities reads the
 * declared vertex and edge attributes and returns the next line. Each declared attribute is
 * paired, by position, with a registered handler of the same name and a compatible type, or with
 * null. The vertex block then creates vertices through the factory and records them by identity,
 * and the edge block resolves its endpoints from that table. Handlers must be registered before
 * Deserialize, which reads the header, vertex block and edge block strictly in that order.
 */
using System.Collections.Generic;
using System.IO;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Serialization.Sgf
{
    public sealed class SgfDeserializer<TGraph, TVertex, TEdge>
        where TGraph : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private const char SgfSepChar = ',';


        private readonly TGraph mVisitedGraph;
        private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
        private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
        private readonly List<PropertyHandler<TVertex>> mVertexPropertyHandlers;
        private readonly List<PropertyHandler<TEdge>> mEdgePropertyHandlers;



        /// <summary>
        /// When true, an empty field writes the handler's default. When false, that property is
        /// left as the factory created it.
        /// </summary>
        public bool DeserializeMissingPropertiesAsDefault { get; set; }
        /// <summary>
        /// Defaults to true. Edges whose source equals their target are skipped, along with their
        /// fields.
        /// </summary>
        public bool IgnoreSelfLoops { get; set; }





        public SgfDeserializer(TGraph visitedGraph,
            IdentifiableVertexFactory<TVertex> vertexFactory, IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory)
        {
            mVisitedGraph = visitedGraph;
            mVertexFactory = vertexFactory;
            mEdgeFactory = edgeFactory;
            DeserializeMissingPropertiesAsDefault = true;
            IgnoreSelfLoops = true;

            mVertexPropertyHandlers = new List<PropertyHandler<TVertex>>();
            mEdgePropertyHandlers = new List<PropertyHandler<TEdge>>();
        }


        public void AddPropertyHandler(PropertyHandler<TVertex> handler)
        {
            AddOrReplacePropertyHandler(handler, mVertexPropertyHandlers);
        }


        public void AddPropertyHandler(PropertyHandler<TEdge> handler)
        {
            AddOrReplacePropertyHandler(handler, mEdgePropertyHandlers);
        }


        /// <summary>
        /// A handler with an existing name replaces the old one at the same position. For example,
        /// [a, b] plus a new b gives [a, b'], while a new c is appended.
        /// </summary>
        private void AddOrReplacePropertyHandler<T>(PropertyHandler<T> handler, List<PropertyHandler<T>> handlers)
        {
            int pos = handlers.FindIndex(x => x.Name == handler.Name);
            if (pos == -1)
            {
                handlers.Add(handler);
            }
            else
            {
                handlers.RemoveAt(pos);
                handlers.Insert(pos, handler);
            }
        }


        /// <summary>
        /// The result has one entry per declared attribute, in the same order, and holds null where
        /// no handler fits. For example, attributes (weight Double, label String) with only a
        /// Double weight handler give [weight handler, null].
        /// </summary>
        private List<PropertyHandler<T>> GetActivePropertyHandlers<T>(SgfAttributeList sgfAttributes, 
            List<PropertyHandler<T>> registeredHandlers)
        {
            List<PropertyHandler<T>> activeHandlers = new List<PropertyHandler<T>>();
            foreach (SgfAttribute sgfAtt in sgfAttributes)
            {
                PropertyHandler<T> foundHandler = null;
                foreach (PropertyHandler<T> handler in registeredHandlers)
                {
                    if (handler.Name == sgfAtt.Name && CompatibleTypes(handler.ValueType, sgfAtt.Type))
                    {
                        foundHandler = handler;
                        break;
                    }
                }

                activeHandlers.Add(foundHandler);
            }

            return activeHandlers;
        }


        /// <summary>
        /// No DateTime pairing exists, so DateTime handlers are never active here.
        /// </summary>
        private bool CompatibleTypes(PropertyType propType, SgfAttributeType sgfType)
        {
            bool compatible = false;

            if (propType == PropertyType.Double && sgfType == SgfAttributeType.Double)
            {
                compatible = true;
            }

            if (propType == PropertyType.Int && sgfType == SgfAttributeType.Integer)
            {
                compatible = true;
            }

            if (propType == PropertyType.Bool && sgfType == SgfAttributeType.Boolean)
            {
                compatible = true;
            }

            if (propType == PropertyType.String && sgfType == SgfAttributeType.String)
            {
                compatible = true;
            }

            return compatible;
        }


        public void Deserialize(StreamReader reader)
        {
            // The returned line must be the vertex block marker, and ReadVertexRecords checks that
            // it is.
            string currentLine = SgfUtilities.ReadAttributeInfo(reader, out SgfHeader header);

            List<PropertyHandler<TVertex>> activeVertexHandlers = GetActivePropertyHandlers(header.VertexAttributes, mVertexPropertyHandlers);
            List<PropertyHandler<TEdge>> activeEdgeHandlers = GetActivePropertyHandlers(header.EdgeAttributes, mEdgePropertyHandlers);

            Dictionary<string, TVertex> vertexTable;
            // The line that ended the vertex block is returned and then checked as the edge block
            // marker.
            currentLine = ReadVertexRecords(currentLine, reader, header.VertexCount, activeVertexHandlers, out vertexTable);

            ReadEdgeRecords(currentLine, reader, header.EdgeCount, vertexTable, activeEdgeHandlers);
        }


        private string ReadVertexRecords(string currentLine, StreamReader reader, int vertexCount, 
            List<PropertyHandler<TVertex>> activeVertexHandlers, out Dictionary<string, TVertex> vertexTable)
        {
            if (currentLine != "*vertex-records")
            {
                throw new SgfFileFormatException("Invalid vertex block header");
            }

            // The header's vertexCount only sizes the table. The number of records actually read
            // is not checked against it.
            vertexTable = new Dictionary<string, TVertex>(vertexCount);

            // For example, two active handlers means each record must have exactly 3 fields.
            int itemsExpected = 1 + activeVertexHandlers.Count; // ID + Properties
            int vertexNumber = 0;
            while (!reader.EndOfStream)
            {
                currentLine = reader.ReadLine();
                if (currentLine == null)
                {
                    continue;
                }

                currentLine = currentLine.Trim();
                if (currentLine.Length == 0)
                {
                    continue;
                }

                // A line starting with '*' ends the block and is returned so the next stage can
                // check it.
                if (currentLine[0] == '*')
                {
                    break;
                }

                List<string> fields = SgfUtilities.TokenizeLine(currentLine);
                if (fields.Count != itemsExpected)
                {
                    throw new SgfFileFormatException("Invalid vertex record");
                }

                string identity = fields[0];
                TVertex vertex = mVertexFactory(identity);
                mVisitedGraph.AddVertex(vertex);
                // A repeated identity throws ArgumentException here, after the duplicate vertex
                // has already been added to the graph.
                vertexTable.Add(identity, vertex);
                vertexNumber++;

                for (int j = 1; j < fields.Count; j++)
                {
                    // Field j belongs to attribute j-1, because field 0 is the identity.
                    PropertyHandler<TVertex> handler = activeVertexHandlers[j - 1];
                    if (handler != null)
                    {
                        string value = fields[j];
                        if (value == "")
                        {
                            if (DeserializeMissingPropertiesAsDefault)
                            {
                                handler.SetDefaultValue(vertex);
                            }
						}
						else
						{
							handler.SetValue(vertex, fields[j]);
						}
                    }
                }

                // Resetting the line means that if the stream ends without another '*' line, null
                // is returned, and ReadEdgeRecords then throws "Invalid edge block header".
                currentLine = null;
            }

            return currentLine;
        }


        private string ReadEdgeRecords(string currentLine, StreamReader reader, int edgeCount, 
            Dictionary<string, TVertex> vertexTable, 
            List<PropertyHandler<TEdge>> activeEdgeHandlers)
        {
            if (currentLine != "*edge-records")
            {
                throw new SgfFileFormatException("Invalid edge block header");
            }

            // For example, one active handler means each record must have exactly 4 fields.
            int itemsExpected = 3 + activeEdgeHandlers.Count;	// Identity + Source + Target, + Properties
            int edgeNumber = 0;

            while (!reader.EndOfStream)
            {
                currentLine = reader.ReadLine();
                if (currentLine == null)
                {
                    continue;
                }

                currentLine = currentLine.Trim();
                if (currentLine.Length == 0)
                {
                    continue;
                }

                if (currentLine[0] == '*')
                {
                    break;
                }

                List<string> fields = SgfUtilities.TokenizeLine(currentLine);
                if (fields.Count != itemsExpected)
                {
                    throw new SgfFileFormatException("Invalid edge definition");
                }

                string identity = fields[0];
                string sourceVertexIdentity = fields[1];
                // An endpoint identity that is not in the vertex table throws
                // KeyNotFoundException.
                TVertex sourceVertex = vertexTable[sourceVertexIdentity];
                string targetVertexIdentity = fields[2];
                TVertex targetVertex = vertexTable[targetVertexIdentity];

                // The self-loop test uses Equals on the vertices. Skipped edges are never created,
                // and their fields are never read.
                if (sourceVertex.Equals(targetVertex) && IgnoreSelfLoops)
                {
                    continue;
                }

                TEdge edge = mEdgeFactory(sourceVertex, targetVertex, identity);
                mVisitedGraph.AddEdge(edge);
                edgeNumber++;

                for (int j = 3; j < fields.Count; j++)
                {
                    // Field j belongs to attribute j-3, because the first three fields are the
                    // identity, source and target.
                    PropertyHandler<TEdge> handler = activeEdgeHandlers[j - 3];
                    if (handler != null)
                    {
                        string value = fields[j];
                        if (value == "")
                        {
                            if (DeserializeMissingPropertiesAsDefault)
                            {
                                handler.SetDefaultValue(edge);
                            }
                        }
                        else
                        {
                            handler.SetValue(edge, fields[j]);
                        }
                    }
                }
            }

            // Deserialize ignores this return value, so a trailing '*' line after the edge block
            // is not checked.
            return currentLine;
        }
    }
}
