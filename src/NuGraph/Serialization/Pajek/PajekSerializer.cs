/*
 * Writes a graph in Pajek text form. It first writes a vertices section that gives each vertex a
 * number starting at 1 and its quoted identity. It then writes a single arcs or edges section,
 * chosen by whether the graph is directed, in which each line names its two endpoints by those
 * numbers and can end with a weight. Serialize must run WriteVertices first, because the
 * vertex-to-number dictionary it returns is the only link that WriteEdges uses to number the
 * endpoints.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Serialization.Pajek
{
    public sealed class PajekSerializer<TGraph, TVertex, TEdge>
        where TGraph: IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TEdge: IEdge<TVertex>
    {
        private readonly TGraph mVisitedGraph;
        private readonly VertexIdentity<TVertex> mVertexIdentities;
        /// <summary>
        /// This handler is optional. When it is null, edge lines carry no weight column.
        /// </summary>
        private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;



        public PajekSerializer(TGraph visitedGraph, VertexIdentity<TVertex> vertexIdentities) :
			this (visitedGraph, vertexIdentities, null)
		{ }


		public PajekSerializer(TGraph visitedGraph, VertexIdentity<TVertex> vertexIdentities, PropertyHandler<TEdge> edgeWeightPropertyHandler)
        {
            mVisitedGraph = visitedGraph;
            mVertexIdentities = vertexIdentities;
            mEdgeWeightPropertyHandler = edgeWeightPropertyHandler;
        }


        /// <summary>
        /// The writer is neither flushed nor closed here, so the caller keeps ownership of it.
        /// </summary>
        public void Serialize(StreamWriter writer)
        {
            Dictionary<TVertex, int> vertexNumbers = WriteVertices(writer);
            WriteEdges(writer, vertexNumbers);
        }


        private Dictionary<TVertex, int> WriteVertices(StreamWriter writer)
        {
            int numVertices = mVisitedGraph.VertexCount;
            writer.WriteLine("*Vertices " + numVertices);

            Dictionary<TVertex, int> vertexNumbers = new Dictionary<TVertex, int>(numVertices);
            int number = 0;

			foreach (TVertex vertex in mVisitedGraph.Vertices)
			{
			    // The pre-increment gives the first vertex number 1, as the Pajek numbering
			    // requires, and the last vertex gets VertexCount.
			    vertexNumbers[vertex] = ++number;
                string identity = mVertexIdentities(vertex);
                string quotedIdentity = "\"" + identity + "\"";
			    writer.WriteLine(number + "   " + quotedIdentity);
			}

		    return vertexNumbers;
        }


        private void WriteEdges(StreamWriter writer, Dictionary<TVertex, int> vertexNumbers)
        {
            // Only one section header is written, so every edge goes under the same kind, whatever
            // its own orientation.
            string edgeType = mVisitedGraph.IsDirected ? "*Arcs" : "*Edges";
            writer.WriteLine(edgeType);

            foreach (TEdge edge in mVisitedGraph.Edges)
            {
                TVertex source = mVisitedGraph.Source(edge);
                // Every endpoint must be among the graph's enumerated vertices. An endpoint that
                // was never numbered throws KeyNotFoundException.
                int sourceNumber = vertexNumbers[source];

                TVertex target = mVisitedGraph.Target(edge);
                int targetNumber = vertexNumbers[target];

                // For example, an edge from vertex 2 to vertex 5 with weight 1.5 is written as "2
                // 5   1.5", using three spaces between fields.
                string edgeData = sourceNumber + "   " + targetNumber;
                if (mEdgeWeightPropertyHandler != null)
                {
                    // The success flag is ignored; on failure the handler still supplies its
                    // default. The weight is written with a dot, as the parser reads it.
                    mEdgeWeightPropertyHandler.TryGetRawValue(edge, out var weight);
                    edgeData += "   " + Convert.ToString(weight, CultureInfo.InvariantCulture);
                }

                writer.WriteLine(edgeData);
            }
        }
    }
}
