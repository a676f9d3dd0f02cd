/*
 * Saves a numeric value for each vertex to Pajek-style text files and loads it back. The report
 * format writes one line per vertex: a number, a dot, the value, a dash and the quoted identity.
 * LoadFromReportFile splits such lines into tokens and finds each vertex again by its identity, so
 * the same identity delegate must be used on both sides. The vector format writes only a
 * vertex-count header and then the values, in the graph's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Serialization.Pajek
{
    public static class PajekUtilities
    {
        public static void DumpToReportFile<TGraph, TVertex, TEdge>(string pajekReportFilePath,
            TGraph visitedGraph, VertexIdentity<TVertex> vertexIdentity, Func<TVertex, double> attValue)
            where TGraph : IVertexListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // The file is created or overwritten, and it is closed when the block ends.
            using (StreamWriter writer = new StreamWriter(pajekReportFilePath))
            {
                int vertexNumber = 0;
                foreach (TVertex v in visitedGraph.Vertices)
                {
                    vertexNumber++;

                    double value = attValue(v);
                    string identity = vertexIdentity(v);

                    // For example, the third vertex with value 0.25 and identity A becomes 3.
                    // 0.25 - "A". The tokens are "3.", "0.25", "-" and the quoted identity, which
                    // are the indices 0 to 3 that the loader reads.
                    writer.Write(vertexNumber + ".   ");
                    writer.Write(value + " - ");
                    writer.WriteLine("\""+ identity + "\"");
                }
            }
        }


        public static void DumpToVectorFile<TGraph, TVertex, TEdge>(string pajekVectorFilePath, 
            TGraph visitedGraph, Func<TVertex, double> attValue)
            where TGraph : IVertexListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            using (StreamWriter writer = new StreamWriter(pajekVectorFilePath))
            {
                int numVertices = visitedGraph.VertexCount;
                writer.WriteLine("*Vertices " + numVertices);

                foreach (TVertex v in visitedGraph.Vertices)
                {
                    double value = attValue(v);
                    // Values are formatted with the current culture, and nothing ties them to a
                    // vertex except their position.
                    writer.WriteLine(value);
                }
            }
        }


        public static void LoadFromReportFile<TGraph, TVertex, TEdge>(string pajekReportFilePath,
            TGraph visitedGraph, VertexIdentity<TVertex> vertexIdentity, Action<TVertex, double> attAction)
            where TGraph : IVertexListGraph<TVertex, TEdge>
            where TEdge : IEdge<TVertex>
        {
            // Dictionary.Add throws ArgumentException if two vertices share an identity, so
            // identities must be unique before any line is read.
            Dictionary<string, TVertex> table = new Dictionary<string, TVertex>(visitedGraph.VertexCount);
            foreach (TVertex v in visitedGraph.Vertices)
            {
                string identity = vertexIdentity(v);
                table.Add(identity, v);
            }

            using (StreamReader sr = new StreamReader(pajekReportFilePath))
            {
                while (!sr.EndOfStream)
                {
                    // Every line must yield at least four tokens. A blank line yields an empty
                    // list, and the index access below throws.
                    string line = sr.ReadLine();
                    List<string> values = TokenizeLine(line);
                    // double.Parse uses the current culture, matching how the dump methods wrote
                    // the value.
                    double value = double.Parse(values[1]);
                    string identity = TextUtilities.UnquoteString(values[3]);

                    // An identity that is not in the graph throws KeyNotFoundException, so any
                    // values already applied by earlier lines stay applied.
                    TVertex v = table[identity];
                    attAction(v, value);
                }
            }
        }


        /// <summary>
        /// Tokens that are empty or only whitespace after trimming are dropped. The tokens that are
        /// kept are added untrimmed.
        /// </summary>
        public static List<string> TokenizeLine(string line)
        {
            string[] rough = TextUtilities.Split(line, " ", "\"", true);
            List<string> result = new List<string>();
            foreach (string s in rough)
            {
                if (s.Trim() != "")
                {
                    result.Add(s);
                }
            }

            return result;
        }
    }
}
