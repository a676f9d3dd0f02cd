// A short tour of NuGraph: build a graph, write it in Pajek, find its blocks, rank paths
// between two vertices and order the vertices spectrally.
using System;
using System.Collections.Generic;
using System.IO;
using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Algorithms.Ordering;
using i2.Notebook.NuGraph.Algorithms.RankedShortestPath;
using i2.Notebook.NuGraph.Representations;
using i2.Notebook.NuGraph.Serialization.Pajek;

class Program
{
  static void Main()
  {
    // Two triangles a-b-c and c-d-e that share c, and a tail e-f; d holds each edge both ways.
    string[] edges = { "ab", "bc", "ca", "cd", "de", "ec", "ef" };
    var g = new UGraph<string, Edge<string>>();
    var d = new BidirectionalGraph<string, Edge<string>>();
    foreach (string v in new[] { "a", "b", "c", "d", "e", "f" }) { g.AddVertex(v); d.AddVertex(v); }
    foreach (string e in edges)
    {
      g.AddEdge(new Edge<string>(e.Substring(0, 1), e.Substring(1)));
      d.AddEdge(new Edge<string>(e.Substring(0, 1), e.Substring(1)));
      d.AddEdge(new Edge<string>(e.Substring(1), e.Substring(0, 1)));
    }

    Console.WriteLine("Pajek:");
    var writer = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
    new PajekSerializer<UGraph<string, Edge<string>>, string, Edge<string>>(g, v => v).Serialize(writer);

    var edgeBlocks = new Dictionary<Edge<string>, int>();
    var articulationPoints = new List<string>();
    int blocks = AlgorithmUtilities.BiconnectedComponents<UGraph<string, Edge<string>>, string, Edge<string>>(
      g, edgeBlocks, new Dictionary<string, int>(), articulationPoints);
    Console.WriteLine("Blocks: {0}; articulation points: {1}", blocks, string.Join(" ", articulationPoints));

    var yen = new YenRankedShortestPathAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(d, e => 1.0);
    yen.ShortestPathCount = 3;
    yen.Compute("a", "f");
    foreach (var path in yen.ComputedShortestPaths)
      Console.WriteLine("Path a to f: {0} (weight {1})", string.Join(" ", path.Vertices), path.Weight);

    var fiedler = new FiedlerOrderingAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, null, false);
    fiedler.Compute();
    Console.WriteLine("Fiedler order: {0}", string.Join(" ", fiedler.OrderedVertices));
  }
}
