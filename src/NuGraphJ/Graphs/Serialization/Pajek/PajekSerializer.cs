/*
 * Writes a graph as Pajek text: a *Vertices section that numbers the vertices 1, 2, 3 in
 * enumeration order with their quoted identity strings, then a *Arcs or *Edges section of numbered
 * endpoint pairs. Serialize must write vertices first, because WriteVertices returns the
 * vertex-to-number map that WriteEdges needs to translate each edge's ends. When a weight handler
 * is given, each edge line gets a third column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Pajek
{
    public sealed class PajekSerializer<TGraph, TVertex, TEdge>
        where TGraph : Graphs.Concepts.IVertexListGraph<TVertex, TEdge>, Graphs.Concepts.IEdgeListGraph<TVertex, TEdge>
        where TEdge : Graphs.Concepts.IEdge<TVertex>
    {
        private readonly TGraph mVisitedGraph;
        private readonly VertexIdentity<TVertex> mVertexIdentities;
        private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;

        public PajekSerializer(TGraph visitedGraph, VertexIdentity<TVertex> vertexIdentities)
            : this(visitedGraph, vertexIdentities, null)
        {
        }

        public PajekSerializer(TGraph visitedGraph, VertexIdentity<TVertex> vertexIdentities, PropertyHandler<TEdge> edgeWeightPropertyHandler)
        {
            this.mVisitedGraph = visitedGraph;
            this.mVertexIdentities = vertexIdentities;
            this.mEdgeWeightPropertyHandler = edgeWeightPropertyHandler;
        }

        public void Serialize(StreamWriter writer)
        {
            var vertexNumbers = WriteVertices(writer);
            WriteEdges(writer, vertexNumbers);
        }

        private Dictionary<TVertex, int> WriteVertices(StreamWriter writer)
        {
            int vertexCount = this.mVisitedGraph.VertexCount;

            // The count comes from VertexCount while the lines below come from enumerating
            // Vertices; the two are expected to agree.
            writer.WriteLine("*Vertices " + vertexCount);

            var vertexNumbers = new Dictionary<TVertex, int>(vertexCount);

            int seqId = 0;

            foreach (TVertex v in this.mVisitedGraph.Vertices)
            {
                // Pre-increment makes numbering 1-based, matching the 1-based record numbers the
                // Pajek parser expects.
                vertexNumbers[v] = ++seqId;
                
                string name = this.mVertexIdentities(v);
                string quotedName = "\"" + name + "\"";
                
                // A vertex named a and numbered 1 is written as 1, three spaces, then a in quotes.
                writer.WriteLine(seqId + "   " + quotedName);
            }

            return vertexNumbers;
        }

        private void WriteEdges(StreamWriter writer, Dictionary<TVertex, int> vertexNumbers)
        {
            // The section follows the graph's IsDirected flag; both kinds of section use the same
            // line layout.
            string header = mVisitedGraph.IsDirected ? "*Arcs" : "*Edges";
            writer.WriteLine(header);

            foreach (TEdge e in this.mVisitedGraph.Edges)
            {
                var src = this.mVisitedGraph.Source(e);
                // Both ends of every edge must have been enumerated among Vertices, or this lookup
                // throws KeyNotFoundException.
                var srcSeqId = vertexNumbers[src];

                var target = this.mVisitedGraph.Target(e);
                var targetSeqId = vertexNumbers[target];

                // An edge from vertex 1 to vertex 2 with weight 0.5 becomes "1   2   0.5".
                string lineText = srcSeqId + "   " + targetSeqId;
                if (mEdgeWeightPropertyHandler != null)
                {
                    object weight;
                    // The result of the lookup is ignored; a weight that is not found gives the
                    // handler's default. It is written with a dot, as the parser reads it.
                    mEdgeWeightPropertyHandler.TryGetRawValue(e, out weight);
                    lineText += "   " + Convert.ToString(weight, CultureInfo.InvariantCulture);
                }
                writer.WriteLine(lineText);
            }
        }
    }
}
