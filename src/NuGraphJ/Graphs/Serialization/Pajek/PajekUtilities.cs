/*
 * Reads and writes per-vertex numbers in two plain-text layouts, and provides the line tokenizer
 * that the Pajek parser uses. The report layout pairs each value with the vertex's quoted name, so
 * LoadFromReportFile can match lines back to vertices by name. The vector layout relies on vertex
 * order alone. Vertex names come from the caller's VertexIdentity delegate, and values come from
 * or go to the caller's attribute delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using i2.Notebook.NuGraphJ;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Pajek
{
    public static class PajekUtilities
    {
        /// <summary>
        /// TEdge cannot be inferred from the arguments, so callers of these generic methods name
        /// all three type arguments.
        /// </summary>
        public static void DumpToReportFile<TGraph, TVertex, TEdge>(
            string pajekReportFilePath,
            TGraph visitedGraph,
            VertexIdentity<TVertex> vertexIdentity,
            Func<TVertex, double> attValue)
            where TGraph : Graphs.Concepts.IVertexListGraph<TVertex, TEdge>
            where TEdge : Graphs.Concepts.IEdge<TVertex>
        {
            using (StreamWriter sw = new StreamWriter(pajekReportFilePath))
            {
                int vertexCount = 0;
                foreach (var vertex in visitedGraph.Vertices)
                {
                    vertexCount++;
                    double value = attValue(vertex);
                    string vertexName = vertexIdentity(vertex);

                    // Each line reads as the number with a dot, the value, a dash and the quoted
                    // name, which LoadFromReportFile splits into four tokens. The value is written
                    // with the current culture and read back with it.
                    sw.Write(vertexCount.ToString() + ".   ");
                    sw.Write(value + " - ");
                    sw.WriteLine("\"" + vertexName + "\"");
                }
            }
        }

        /// <summary>
        /// Dumps an attribute on the vertices of a given graph to a Pajek VECTOR file.
        /// </summary>
        public static void DumpToVectorFile<TGraph, TVertex, TEdge>(
            string pajekVectorFilePath,
            TGraph visitedGraph,
            Func<TVertex, double> attValue)
            where TGraph : Graphs.Concepts.IVertexListGraph<TVertex, TEdge>
            where TEdge : Graphs.Concepts.IEdge<TVertex>
        {
            using (StreamWriter sw = new StreamWriter(pajekVectorFilePath))
            {
                // Values follow in Vertices order with no names, so the n-th value belongs to the
                // n-th enumerated vertex.
                int count = visitedGraph.VertexCount;
                sw.WriteLine("*Vertices " + count);

                foreach (var vertex in visitedGraph.Vertices)
                {
                    double value = attValue(vertex);
                    sw.WriteLine(value.ToString());
                }
            }
        }

        /// <summary>
        /// Loads from a Pajek REPORT file an attribute on the vertices of a given graph.
        /// </summary>
        public static void LoadFromReportFile<TGraph, TVertex, TEdge>(
            string pajekReportFilePath,
            TGraph visitedGraph,
            VertexIdentity<TVertex> vertexIdentity,
            Action<TVertex, double> attAction)
            where TGraph : Graphs.Concepts.IVertexListGraph<TVertex, TEdge>
            where TEdge : Graphs.Concepts.IEdge<TVertex>
        {
            // Names must be unique: a repeated identity makes Add throw ArgumentException.
            Dictionary<string, TVertex> vertices =
                new Dictionary<string, TVertex>(visitedGraph.VertexCount);
            foreach (var vertex in visitedGraph.Vertices)
            {
                var name = vertexIdentity(vertex);
                vertices.Add(name, vertex);
            }

            using (StreamReader sr = new StreamReader(pajekReportFilePath))
            {
                string lineText;
                while ((lineText = sr.ReadLine()) != null)
                {
                    // Every line must give at least four tokens: number, value, dash and quoted
                    // name. A line naming no known vertex throws KeyNotFoundException.
                    var tokens = TokenizeLine(lineText);
                    double value = double.Parse(tokens[1]);
                    var vertexName = TextUtilities.UnquoteString(tokens[3]);
                    TVertex vertex = vertices[vertexName];
                    attAction(vertex, value);
                }
            }
        }

        public static List<string> TokenizeLine(string line)
        {
            // Pieces that are empty or only whitespace are dropped, so callers can read fields by
            // position.
            string[] tokens = TextUtilities.Split(line, " ", "\"", true);
            List<string> items = new List<string>();
            foreach (string token in tokens)
            {
                if (token.Trim() != "")
                {
                    items.Add(token);
                }
            }
            return items;
        }
    }
}
