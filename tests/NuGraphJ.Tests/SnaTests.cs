using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Sna.Centrality;
using i2.Notebook.NuGraphJ.Sna.Cores;
using Xunit;

namespace NuGraphJ.Tests
{
  public class SnaTests
  {
    static UGraph<string, Edge<string>> Undirected(string vertices, params string[] edges)
    {
      var g = new UGraph<string, Edge<string>>();
      foreach (char c in vertices) g.AddVertex(c.ToString());
      foreach (string e in edges) g.AddEdge(new Edge<string>(e.Substring(0, 1), e.Substring(1, 1)));
      return g;
    }

    static BGraph<string, Edge<string>> Directed(string vertices, params string[] edges)
    {
      var g = new BGraph<string, Edge<string>>();
      foreach (char c in vertices) g.AddVertex(c.ToString());
      foreach (string e in edges) g.AddEdge(new Edge<string>(e.Substring(0, 1), e.Substring(1, 1)));
      return g;
    }

    [Fact]
    public void KCoresOfAK4WithAPendantPath()
    {
      var g = Undirected("abcdef", "ab", "ac", "ad", "bc", "bd", "cd", "de", "ef");
      var unweighted = new Dictionary<string, double>();
      new UndirectedKCoresAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, null, unweighted).Compute();
      Assert.Equal(new[] { 3.0, 3, 3, 3, 1, 1 }, new[] { "a", "b", "c", "d", "e", "f" }.Select(v => unweighted[v]));

      // With every edge of weight 2 the weighted coreness doubles.
      var weighted = new Dictionary<string, double>();
      new UndirectedKCoresAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, e => 2.0, weighted).Compute();
      Assert.Equal(6.0, weighted["a"]);
      Assert.Equal(2.0, weighted["f"]);
    }

    [Fact]
    public void DirectedKCoresPeelByOutAndInDegree()
    {
      // a->b, a->c, b->c, c->a: out-degrees 2,1,1 and in-degrees 1,1,2.
      var g = Directed("abcd", "ab", "ac", "bc", "ca", "da");
      var outCores = new Dictionary<string, double>();
      new DirectedKCoresAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(g, null, outCores).Compute();
      var bothOut = new Dictionary<string, double>();
      var bothIn = new Dictionary<string, double>();
      new BidirectionalKCoresAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(g, null, bothOut, bothIn).Compute();
      Assert.Equal(1.0, outCores["a"]);
      Assert.Equal(1.0, outCores["d"]);
      Assert.Equal(outCores, bothOut);
      Assert.Equal(0.0, bothIn["d"]);
      Assert.Equal(1.0, bothIn["a"]);
    }

    [Fact]
    public void BetweennessOfAStarAndAPath()
    {
      var star = Undirected("cwxyz", "cw", "cx", "cy", "cz");
      var centrality = new Dictionary<string, double>();
      var edges = new Dictionary<Edge<string>, double>();
      new BetweennessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(star, centrality, edges).Compute();
      // The centre lies on the one shortest path of each of the 6 leaf pairs.
      Assert.Equal(6.0, centrality["c"]);
      Assert.Equal(0.0, centrality["w"]);
      // Each spoke carries the 3 paths from its leaf to the other leaves and the 1 to the centre.
      foreach (double b in edges.Values) Assert.Equal(4.0, b);

      // Lengths: the path a-b-c with a long shortcut a-c of length 3 sends a-c through b.
      var path = Undirected("abc", "ab", "bc", "ac");
      var weighted = new Dictionary<string, double>();
      new BetweennessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(path, weighted,
        e => e.Vertex1 == "a" && e.Vertex2 == "c" ? 3.0 : 1.0, null).Compute();
      Assert.Equal(1.0, weighted["b"]);
      Assert.Equal(0.0, weighted["a"]);
    }

    [Fact]
    public void BetweennessRulesBoundedDistanceScalingAndDirection()
    {
      var path = Undirected("abcde", "ab", "bc", "cd", "de");
      var bounded = new Dictionary<string, double>();
      var alg = new BetweennessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(path, bounded);
      alg.BoundedDistance = true;
      alg.MaxDistance = 2;
      alg.Compute();
      // Only the pairs at distance 2 count: a-c through b, b-d through c, c-e through d.
      Assert.Equal(new[] { 0.0, 1, 1, 1, 0 }, new[] { "a", "b", "c", "d", "e" }.Select(v => bounded[v]));

      var scaled = new Dictionary<string, double>();
      var alg2 = new BetweennessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(path, scaled);
      alg2.DistanceScaling = true;
      alg2.Compute();
      // c lies on a-d (1/3), a-e (1/4), b-d (1/2), b-e (1/3).
      Assert.Equal(1.0 / 3 + 1.0 / 4 + 1.0 / 2 + 1.0 / 3, scaled["c"], 10);

      // A directed path counts each ordered pair once, so nothing is halved.
      var directed = Directed("abc", "ab", "bc");
      var dc = new Dictionary<string, double>();
      new BetweennessCentralityAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(directed, dc).Compute();
      Assert.Equal(1.0, dc["b"]);
    }
  }
}
