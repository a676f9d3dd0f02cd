/*
 * Reads a whitespace- or comma-separated edge list into a mutable graph, one edge per line,
 * creating each vertex the first time its token appears. Deserialize keeps a token-to-vertex
 * dictionary for the run, asks the vertex factory for new vertices and the edge factory for edges,
 * and passes labels and weights to the optional property handlers. Lines starting with '#' are
 * skipped, except a "# Nodes:" header, which only sizes the dictionary. Self-loops are counted in
 * SelfLoopCount whether or not IgnoreSelfLoops drops them.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Edgelist
{
    public sealed class EdgelistDeserializer<TGraph, TVertex, TEdge>
        where TGraph : Graphs.Concepts.IVertexMutableGraph<TVertex, TEdge>, Graphs.Concepts.IEdgeMutableGraph<TVertex, TEdge>
        where TEdge : Graphs.Concepts.IEdge<TVertex>
    {
        private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
        private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
        /// <summary>
        /// Both handlers are optional; when one is null its property is not set. The three-argument
        /// constructor leaves both null.
        /// </summary>
        private readonly PropertyHandler<TVertex> mVertexLabelPropertyHandler;
        private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;

        /// <summary>
        /// Reset at the start of each Deserialize call, so it reports only the last run.
        /// </summary>
        private int mSelfLoopCount;
        private TGraph mVisitedGraph;

        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        /// <summary>
        /// True by default; when true, a line whose two tokens name the same vertex adds no edge
        /// but still counts toward SelfLoopCount.
        /// </summary>
        public bool IgnoreSelfLoops { get; set; }

        public EdgelistDeserializer(TGraph visitedGraph, IdentifiableVertexFactory<TVertex> vertexFactory, IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory)
            : this(visitedGraph, vertexFactory, edgeFactory, null, null)
        {}

        public EdgelistDeserializer(
            TGraph visitedGraph,
            IdentifiableVertexFactory<TVertex> vertexFactory,
            IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory, 
            PropertyHandler<TVertex> vertexLabelPropertyHandler,
            PropertyHandler<TEdge> edgeWeightPropertyHandler)
        {
            this.mVisitedGraph = visitedGraph;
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
            // Maps each raw token to its vertex, so a token seen on several lines yields one
            // vertex. The map is local, so a second Deserialize call on the same graph creates new
            // vertices for tokens it has already seen.
            var vertices = new Dictionary<string, TVertex>();

            // The colon is not a separator, which the "# Nodes:" parse below relies on.
            var SEPARATOR = new char[] {' ', '\t', ','};

            int nodeCount = 0;
            int edgeCount = 0;
            mSelfLoopCount = 0;

            string line = reader.ReadLine();
            while (line != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    // Blank line: skip it
                    line = reader.ReadLine();
                    continue;
                }

                if (line[0] == '#')
                {
                    if (line.StartsWith("# Nodes:"))
                    {
                        string[] tokens = line.Split(SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                        // For "# Nodes: 5 Edges: 7" the tokens are "#", "Nodes:", "5", "Edges:"
                        // and "7", so tokens[2] is 5. A non-numeric count throws FormatException.
                        nodeCount = int.Parse(tokens[2]);
                        if (tokens.Length > 4)
                        {
                            int edgeCount2 = int.Parse(tokens[4]);
                        }
                        // The dictionary is replaced only while it is still empty, so a header
                        // that comes after edge lines keeps the vertices already seen.
                        if (vertices.Count == 0)
                        {
                            vertices = new Dictionary<string, TVertex>(nodeCount);
                        }
                    }
                }
                else    // current line is not a comment, parse it on-the-fly
                {
                    // Consecutive separators are treated as one, so "1  2" with two spaces gives
                    // "2" in tokens[1].
                    string[] tokens = line.Split(SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                    // Each data line needs at least two tokens; the assert checks this only in
                    // debug builds.
                    System.Diagnostics.Debug.Assert(tokens.Length >= 2);

                    // Process first vertex label
                    TVertex v1;
                    string source = tokens[0];
                    // The label prefixes the raw token with "v", so token "17" gets label "v17",
                    // while the dictionary key stays "17".
                    string sourceLabel = "v" + tokens[0];
                    if (!vertices.TryGetValue(source, out v1))
                    {
                        v1 = mVertexFactory(source);
                        mVisitedGraph.AddVertex(v1);
                        vertices.Add(source, v1);
                        if (mVertexLabelPropertyHandler != null)
                        {
                            mVertexLabelPropertyHandler.SetRawValue(v1, sourceLabel);
                        }
                    }

                    // Process second vertex label
                    TVertex v2;
                    string target = tokens[1];
                    string targetLabel = "v" + tokens[1];
                    if (!vertices.TryGetValue(target, out v2))
                    {
                        v2 = mVertexFactory(target);
                        mVisitedGraph.AddVertex(v2);
                        vertices.Add(target, v2);
                        if (mVertexLabelPropertyHandler != null)
                        {
                            mVertexLabelPropertyHandler.SetRawValue(v2, targetLabel);
                        }
                    }

                    // A repeated token, as in "3 3", returns the same dictionary entry for both
                    // ends.
                    bool selfLoop = v1.Equals(v2);
                    if (selfLoop)
                    {
                        mSelfLoopCount++;
                    }

                    bool skipEdge = selfLoop && IgnoreSelfLoops;
                    if (!skipEdge)
                    {
                        // Incremented before use, so the first edge is labelled "e1"; skipped
                        // self-loops take no number.
                        edgeCount++;

                        // Create edge
                        string edgeLabel = "e" + edgeCount;
                        TEdge edge = mEdgeFactory(v1, v2, edgeLabel);

                        // Add edge to visited graph
                        mVisitedGraph.AddEdge(edge);

                        // Set weight property if applicable
                        if (mEdgeWeightPropertyHandler != null)
                        {
                            // A third token is passed to the handler as text and further tokens
                            // are ignored. A two-token line gets the handler's default weight.
                            if (tokens.Length > 2 && tokens[2].Length > 0)
                            {
                                mEdgeWeightPropertyHandler.SetValue(edge, tokens[2]);
                            }
                            else
                            {
                                mEdgeWeightPropertyHandler.SetDefaultValue(edge);
                            }
                        }
                    }
                }

                // Get next line
                line = reader.ReadLine();
            }
        }
    }
}
