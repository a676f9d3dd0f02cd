using System;
using System.Collections.Generic;
using System.IO;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf
{
    /// <summary>
    /// Reads an SGF stream into an existing mutable graph, building vertexes and edges through the
    /// supplied factories and applying registered property handlers to each record column.
    /// </summary>
    public sealed class SgfDeserializer<TGraph, TVertex, TEdge>
        where TGraph : IVertexMutableGraph<TVertex, TEdge>, IEdgeMutableGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Private Constants

        private const char SgfSepChar = ',';

        #endregion Private Constants

        #region Private Data Members

        private readonly TGraph mVisitedGraph;
        private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
        private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
        private readonly List<PropertyHandler<TVertex>> mVertexPropertyHandlers;
        private readonly List<PropertyHandler<TEdge>> mEdgePropertyHandlers;

        #endregion Private Data Members

        #region Public Properties

        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        /// <summary>
        /// Specifies whether a vertex or edge property read from an SGF file should be assigned
        /// its default value if a value is not specified for the vertex or edge in the sgf file.
        /// <para>
        /// If this property is set to false, properties may be left uninitialized, and a call to their
        /// corresponding getter method will throw an exception. Thus, it is important to be sure
        /// that all vertexes and edges in the SGF file have all attributes specified before setting
        /// this value to false.
        /// </para><para>
        /// The default value of this property is true.
        /// </para>
        /// </summary>
        public bool DeserializeMissingPropertiesAsDefault { get; set; }

        /// <summary>
        /// Specifies whether edges in the graph who have the same source and target vertex should
        /// be omitted from the graph.
        /// <para>
        /// If this value is set to true, then edges with identical source and target vertexes
        /// will not be added to the visited graph. If this value is set to false, the edge will
        /// be added to the graph.
        /// </para>
        /// <para>
        /// The default value of this property is true.
        /// </para>
        /// </summary>
        public bool IgnoreSelfLoops { get; set; }

        #endregion Public Properties

        #region Construction

        public SgfDeserializer(TGraph visitedGraph,
            IdentifiableVertexFactory<TVertex> vertexFactory,
            IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory)
        {
            mVisitedGraph = visitedGraph;
            mVertexFactory = vertexFactory;
            mEdgeFactory = edgeFactory;
            DeserializeMissingPropertiesAsDefault = true;
            IgnoreSelfLoops = true;

            mVertexPropertyHandlers = new List<PropertyHandler<TVertex>>();
            mEdgePropertyHandlers = new List<PropertyHandler<TEdge>>();
        }

        #endregion Construction

        #region Public methods

        public void AddVertexPropertyHandler(PropertyHandler<TVertex> handler)
        {
            AddOrReplacePropertyHandler(handler, mVertexPropertyHandlers);
        }

        public void AddEdgePropertyHandler(PropertyHandler<TEdge> handler)
        {
            AddOrReplacePropertyHandler(handler, mEdgePropertyHandlers);
        }

        /// <summary>
        /// Keeps at most one handler per name. A handler with an already registered name takes the
        /// old one's position, so the registration order of the remaining handlers is unchanged.
        /// </summary>
        private void AddOrReplacePropertyHandler<T>(
            PropertyHandler<T> handler,
            List<PropertyHandler<T>> handlers)
        {
            // Copies the parameter into a local that the lambda captures, so the predicate
            // compares against the incoming handler's name.
            PropertyHandler<T> handlerFinal = handler;
            int handlerIdx = handlers.FindIndex(x => x.Name == handlerFinal.Name);

            if (handlerIdx == -1)
            {
                handlers.Add(handler);
            }
            else
            {
                handlers.RemoveAt(handlerIdx);
                handlers.Insert(handlerIdx, handler);
            }
        }

        /// <summary>
        /// Returns one entry per declared attribute, in file order, so that index i matches record
        /// column i. An entry is null when no handler has both the same name and a compatible type;
        /// that column is then read but ignored.
        /// </summary>
        private List<PropertyHandler<T>> GetActivePropertyHandlers<T>(
                    SgfAttributeList sgfAttributes,
                    List<PropertyHandler<T>> registeredHandlers)
        {
            List<PropertyHandler<T>> activeHandlers = new List<PropertyHandler<T>>();
            PropertyHandler<T> activeHandler;

            foreach (SgfAttribute attr in sgfAttributes)
            {
                activeHandler = null;

                foreach (PropertyHandler<T> handler in registeredHandlers)
                {
                    if (handler.Name == attr.Name &&
                        CompatibleTypes(handler.ValueType, attr.Type))
                    {
                        activeHandler = handler;
                        break;
                    }
                }

                activeHandlers.Add(activeHandler);
            }

            return activeHandlers;
        }

        /// <summary>
        /// Only exact pairings count as compatible. For example, an Int handler does not match a
        /// Double attribute, so a numeric type mismatch leaves the column unhandled.
        /// </summary>
        private bool CompatibleTypes(PropertyType propType,
                                     SgfAttributeType sgfType)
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

        /// <summary>
        /// The blocks must appear in file order: attribute definitions, then vertex records, then
        /// edge records. Each reader returns the line that ends its block, and the next reader
        /// checks that line as its own header.
        /// </summary>
        public void Deserialize(StreamReader reader)
        {
            SgfHeader header = null;
            string currentLine = SgfUtilities.ReadAttributeInfo(reader, out header);

            List<PropertyHandler<TVertex>> activeVertexHandlers =
                GetActivePropertyHandlers(header.VertexAttributes, mVertexPropertyHandlers);

            List<PropertyHandler<TEdge>> activeEdgeHandlers =
                GetActivePropertyHandlers(header.EdgeAttributes, mEdgePropertyHandlers);

            Dictionary<string, TVertex> vertexTable;
            // Vertexes must be read first, because edge records resolve their endpoints through
            // this identifier table.
            currentLine = ReadVertexRecords(currentLine, reader, header.VertexCount,
                                            activeVertexHandlers, out vertexTable);
            ReadEdgeRecords(currentLine, reader, header.EdgeCount, vertexTable,
                            activeEdgeHandlers);
        }

        /// <summary>
        /// Adds every vertex record to the graph and returns the first line starting with '*', or
        /// null at end of input. The count only presizes the table; the block may hold more or
        /// fewer records.
        /// </summary>
        private string ReadVertexRecords(string currentLine, StreamReader reader,
                                         int vertexCount,
                                         List<PropertyHandler<TVertex>> activeVertexHandlers,
                                         out Dictionary<string, TVertex> vertexTable)
        {
            // Verify the record header
            if (currentLine != "*vertex-records")
            {
                throw new SgfFileFormatException("Invalid vertex block header");
            }

            // Create the vertex table to allow for lookup of vertexes by identifier
            vertexTable = new Dictionary<string, TVertex>(vertexCount);

            // Get a count of the expected number of columns in the table
            int expectedTokenCount = 1 + activeVertexHandlers.Count;

            // Read the block of vertex definitions
            int ival = 0;
            currentLine = reader.ReadLine();
            while (currentLine != null)
            {
                currentLine = currentLine.Trim();
                if (currentLine.Length == 0)
                {
                    // Blank line, ignore
                    currentLine = reader.ReadLine();
                }
                else if (currentLine[0] == '*')
                {
                    // Definition block header, end of vertex record list
                    break;
                }
                else
                {
                    // Split the record apart and create the vertex
                    List<string> tokens = SgfUtilities.TokenizeLine(currentLine);
                    // Every record must have exactly one identifier column plus one column per
                    // declared attribute. For example, with 2 vertex attributes, a line with 3
                    // tokens is valid.
                    if (tokens.Count != expectedTokenCount)
                    {
                        throw new SgfFileFormatException("Invalid vertex record");
                    }

                    string vertexId = tokens[0];
                    TVertex vertex = mVertexFactory(vertexId);
                    mVisitedGraph.AddVertex(vertex);
                    // A repeated vertex identifier throws here, after that vertex has already been
                    // added to the graph.
                    vertexTable.Add(vertexId, vertex);
                    ival++;

                    // Set the vertex properties
                    for (int i = 1; i < tokens.Count; i++)
                    {
                        PropertyHandler<TVertex> handler = activeVertexHandlers[i - 1];
                        if (handler != null)
                        {
                            string strVal = tokens[i];
                            // An empty column means the value is absent. It gets the default only
                            // when DeserializeMissingPropertiesAsDefault is true; otherwise the
                            // property is left unset.
                            if (strVal == "")
                            {
                                if (DeserializeMissingPropertiesAsDefault)
                                {
                                    handler.SetDefaultValue(vertex);
                                }
                            }
                            else
                            {
                                handler.SetValue(vertex, tokens[i]);
                            }
                        }
                    }

                    currentLine = reader.ReadLine();
                }
            }

            return currentLine;
        }

        /// <summary>
        /// Edge records hold an edge id, a source id and a target id, followed by one column per
        /// declared edge attribute.
        /// </summary>
        private string ReadEdgeRecords(string currentLine, StreamReader reader, int edgeCount,
                                       Dictionary<string, TVertex> vertexTable,
                                       List<PropertyHandler<TEdge>> activeEdgeHandlers)
        {
            // Verify the record header
            if (currentLine != "*edge-records")
            {
                throw new SgfFileFormatException("Invalid edge block header");
            }

            // Get a count of the expected number of columns in the table
            int expectedTokenCount = 3 + activeEdgeHandlers.Count;

            // Read the block of edge definitions
            int ival = 0;
            currentLine = reader.ReadLine();
            while (currentLine != null)
            {
                currentLine = currentLine.Trim();
                if (currentLine.Length == 0)
                {
                    // Blank line, ignore
                    currentLine = reader.ReadLine();
                }
                else if (currentLine[0] == '*')
                {
                    // Definition block header, end of edge record list
                    break;
                }
                else
                {
                    List<string> tokens = SgfUtilities.TokenizeLine(currentLine);
                    if (tokens.Count != expectedTokenCount)
                    {
                        throw new SgfFileFormatException("Invalid edge definition");
                    }

                    string edgeId = tokens[0];
                    string sourceId = tokens[1];
                    // Both endpoints must have appeared in the vertex block. An unknown identifier
                    // throws KeyNotFoundException rather than a format error.
                    TVertex source = vertexTable[sourceId];
                    string targetId = tokens[2];
                    TVertex target = vertexTable[targetId];
                    // Uses Equals on the vertex, so what counts as a self loop depends on how
                    // TVertex defines equality. A skipped loop still passes the column count
                    // check, but its properties are never applied.
                    if (!source.Equals(target) || !IgnoreSelfLoops)
                    {
                        TEdge edge = mEdgeFactory(source, target, edgeId);
                        mVisitedGraph.AddEdge(edge);
                        ival++;

                        // Set the edge properties
                        for (int i = 3; i < tokens.Count; i++)
                        {
                            PropertyHandler<TEdge> handler = activeEdgeHandlers[i - 3];
                            if (handler != null)
                            {
                                string strVal = tokens[i];
                                if (strVal == "")
                                {
                                    if (DeserializeMissingPropertiesAsDefault)
                                    {
                                        handler.SetDefaultValue(edge);
                                    }
                                }
                                else
                                {
                                    handler.SetValue(edge, tokens[i]);
                                }
                            }
                        }
                    }

                    currentLine = reader.ReadLine();
                }
            }

            return currentLine;
        }

        #endregion SGF serialization methods
    }
}
