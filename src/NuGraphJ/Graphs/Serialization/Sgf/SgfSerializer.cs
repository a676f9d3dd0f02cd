/*
 * Writes a graph as SGF text, the line format that SgfUtilities and SgfDeserializer read back.
 * Serialize emits the sections in a fixed order: the *sgf line, graph attributes, vertex and edge
 * attribute declarations, then vertex and edge records. The reader checks each section header in
 * that same sequence. The vertex and edge handler lists are shared by the declaration writers and
 * the record writers: each handler yields one declaration line and one column in every record, in
 * the order it was added, and that order is how the reader maps columns back to attributes.
 */
using System.Collections.Generic;
using System.IO;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf
{
    public sealed class SgfSerializer<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        #region Private Constants

        private const char SgfSepChar = ',';

        #endregion Private Constants

        #region Private Data Members

        private readonly TGraph mVisitedGraph;

        /// <summary>
        /// Gives the id written in each vertex record, and the same delegate writes the source and
        /// target columns of edge records. It must return one distinct id per vertex, because the
        /// reader adds ids to a dictionary and looks edge endpoints up there.
        /// </summary>
        private readonly VertexIdentity<TVertex> mVertexIdentities;

        private readonly EdgeIdentity<TVertex, TEdge> mEdgeIdentities;

        /// <summary>
        /// Contains property serializers that have been supplied by the library
        /// user.
        /// </summary>
        private readonly List<TaggedHandler<TVertex>> mVertexPropertyHandlers;

        /// <summary>
        /// Handlers are appended without a name check, so adding a second handler with the same
        /// name writes two columns with that name.
        /// </summary>
        private readonly List<TaggedHandler<TEdge>> mEdgePropertyHandlers;

        /// <summary>
        /// Caller-added graph attributes, written after the three built-in ones.
        /// </summary>
        private readonly SgfAttributeList mGraphAttributes;

        #endregion Private Data Members

        #region Public Properties

        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        /// <summary>
        /// When false, a property that TryGetValue reports as missing is written as an empty field;
        /// the reader also treats an empty field as missing.
        /// </summary>
        public bool SerializeMissingPropertiesAsDefault { get; set; }

        #endregion Public Properties

        #region Construction

        public SgfSerializer(TGraph visitedGraph,
                            VertexIdentity<TVertex> vertexIdentities,
                            EdgeIdentity<TVertex, TEdge> edgeIdentities)
        {
            mVisitedGraph = visitedGraph;
            mVertexIdentities = vertexIdentities;
            mEdgeIdentities = edgeIdentities;
            SerializeMissingPropertiesAsDefault = true;

            mVertexPropertyHandlers = new List<TaggedHandler<TVertex>>();
            mEdgePropertyHandlers = new List<TaggedHandler<TEdge>>();
            mGraphAttributes = new SgfAttributeList();
        }

        #endregion Construction

        #region Public methods

        public void AddGraphAttribute(string name, SgfAttributeType type,
                                      string value, string tag = "")
        {
            mGraphAttributes.AddAttribute(new SgfAttribute(name, type, value, tag));
        }

        public void AddGraphAttribute(SgfAttribute graphAttribute)
        {
            mGraphAttributes.AddAttribute(graphAttribute);
        }

        public void AddVertexPropertyHandler(PropertyHandler<TVertex> handler)
        {
            mVertexPropertyHandlers.Add(new TaggedHandler<TVertex>(handler));
        }

        public void AddVertexPropertyHandler(PropertyHandler<TVertex> handler, string tag)
        {
            mVertexPropertyHandlers.Add(new TaggedHandler<TVertex>(handler, tag));
        }

        public void AddEdgePropertyHandler(PropertyHandler<TEdge> handler)
        {
            mEdgePropertyHandlers.Add(new TaggedHandler<TEdge>(handler));
        }

        public void AddEdgePropertyHandler(PropertyHandler<TEdge> handler, string tag)
        {
            mEdgePropertyHandlers.Add(new TaggedHandler<TEdge>(handler, tag));
        }

        public void Serialize(StreamWriter writer)
        {
            WriteHeader(writer);
            WriteGraphAttributes(writer);
            WriteVertexAttributes(writer);
            WriteEdgeAttributes(writer);
            WriteVertexRecords(writer);
            WriteEdgeRecords(writer);
        }

        private void WriteHeader(StreamWriter writer)
        {
            writer.WriteLine(@"*sgf");
        }

        private void WriteGraphAttributes(StreamWriter writer)
        {
            writer.WriteLine(@"*graph-attributes");
            // Directed, VertexCount and EdgeCount carry the sgf tag because ReadAttributeInfo only
            // looks these names up among attributes whose tag equals sgf, ignoring case.
            writer.WriteLine(@"Directed,Boolean," +
                             (mVisitedGraph.IsDirected ? "true" : "false") + @",sgf");
            writer.WriteLine(@"VertexCount,Integer," +
                             (mVisitedGraph.VertexCount) + @",sgf");
            writer.WriteLine(@"EdgeCount,Integer," +
                             (mVisitedGraph.EdgeCount) + @",sgf");

            foreach (SgfAttribute attr in mGraphAttributes)
            {
                // attr.Type is written as the enum's name, which is the text the reader hands to
                // Enum.Parse. Only String values are quoted, so name Title and value Hello give
                // "Title",String,"Hello".
                string attrStr = TextUtilities.QuoteString(attr.Name) + "," + attr.Type + ",";

                string value = attr.Value;
                if (attr.Type == SgfAttributeType.String)
                {
                    value = TextUtilities.QuoteString(value);
                }
                attrStr += value;

                string tag = attr.Tag;
                // An empty tag leaves three fields and a set tag gives four, the two counts
                // ReadGraphAttributes accepts.
                if (tag != "")
                {
                    attrStr += "," + tag;
                }

                writer.WriteLine(attrStr);
            }
        }

        private void WriteVertexAttributes(StreamWriter writer)
        {
            writer.WriteLine(@"*vertex-attributes");

            foreach (TaggedHandler<TVertex> taggedHandler in mVertexPropertyHandlers)
            {
                PropertyHandler<TVertex> handler = taggedHandler.Handler;
                string tag = taggedHandler.Tag;

                // A handler named Weight with a Double value type and tag ui gives
                // "Weight",Double,ui; without a tag the line stops after the type.
                string valueStr = TextUtilities.QuoteString(handler.Name) + "," + GetSgfPropertyType(handler.ValueType);
                if (tag != "")
                {
                    valueStr += "," + tag;
                }
                writer.WriteLine(valueStr);
            }
        }

        private void WriteEdgeAttributes(StreamWriter writer)
        {
            writer.WriteLine(@"*edge-attributes");

            // Uses the same two-or-three field layout as the vertex declarations, which
            // ReadEdgeAttributes accepts.
            foreach (TaggedHandler<TEdge> taggedHandler in mEdgePropertyHandlers)
            {
                PropertyHandler<TEdge> handler = taggedHandler.Handler;
                string tag = taggedHandler.Tag;

                string valueStr = TextUtilities.QuoteString(handler.Name) + "," + GetSgfPropertyType(handler.ValueType);
                if (tag != "")
                {
                    valueStr += "," + tag;
                }
                writer.WriteLine(valueStr);
            }
        }

        private void WriteVertexRecords(StreamWriter writer)
        {
            writer.WriteLine(@"*vertex-records");

            foreach (TVertex vertex in mVisitedGraph.Vertices)
            {
                string id = mVertexIdentities(vertex);
                // Record layout: the quoted id, then one field per handler in declaration order,
                // so a vertex v1 with Label A and Weight 2.5 becomes "v1","A",2.5.
                string line = TextUtilities.QuoteString(id);

                foreach (TaggedHandler<TVertex> taggedHandler in mVertexPropertyHandlers)
                {
                    PropertyHandler<TVertex> handler = taggedHandler.Handler;
                    string value;
                    bool propertyExists = handler.TryGetValue(vertex, out value);

                    // The comma is appended even when the value is skipped, which keeps the field
                    // count equal to the declaration count the reader checks on each record.
                    line += ",";
                    if (propertyExists || SerializeMissingPropertiesAsDefault)
                    {
                        // Only String values are quoted; numbers and booleans are written exactly
                        // as TryGetValue produced them.
                        if (handler.ValueType == PropertyType.String)
                        {
                            value = TextUtilities.QuoteString(value);
                        }
                        line += value;
                    }
                }

                writer.WriteLine(line);
            }
        }

        private void WriteEdgeRecords(StreamWriter writer)
        {
            writer.WriteLine(@"*edge-records");

            foreach (TEdge edge in mVisitedGraph.Edges)
            {
                string edgeId = mEdgeIdentities(edge);
                TVertex source = mVisitedGraph.Source(edge);
                string sourceId = mVertexIdentities(source);
                TVertex target = mVisitedGraph.Target(edge);
                string targetId = mVertexIdentities(target);

                // Edge records start with three fixed columns, the edge id, source id and target
                // id, matching the reader's expected count of three plus one per edge attribute.
                string line = TextUtilities.QuoteString(edgeId) + "," +
                              TextUtilities.QuoteString(sourceId) + "," +
                              TextUtilities.QuoteString(targetId);
                foreach (TaggedHandler<TEdge> taggedHandler in mEdgePropertyHandlers)
                {
                    PropertyHandler<TEdge> handler = taggedHandler.Handler;
                    string value;
                    bool propertyExists = handler.TryGetValue(edge, out value);

                    line += ",";
                    if (propertyExists || SerializeMissingPropertiesAsDefault)
                    {
                        if (handler.ValueType == PropertyType.String)
                        {
                            value = TextUtilities.QuoteString(value);
                        }
                        line += value;
                    }
                }

                writer.WriteLine(line);
            }
        }

        /// <summary>
        /// Double, Int and Bool map to their SGF counterparts; any other value type falls through
        /// to String.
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

        #endregion SGF serializer methods

        /// <summary>
        /// Pairs a handler with the tag written after its type in the attribute declaration. The
        /// tag is trimmed once at construction, and an empty tag means none is written.
        /// </summary>
        private class TaggedHandler<T>
        {
            private PropertyHandler<T> mHandler;
            private string mTag;

            public TaggedHandler(PropertyHandler<T> handler) : this(handler, "")
            {
            }

            public TaggedHandler(PropertyHandler<T> handler, string tag)
            {
                mHandler = handler;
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
    }
}
