using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Sna.Centrality;
using i2.Notebook.NuGraphJ.Sna.Clusters;
using i2.Notebook.NuGraphJ.Sna.ConnectingNetwork;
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
  

    [Fact]
    public void DegreeAndClosenessOfAStar()
    {
      var star = Undirected("cwxy", "cw", "cx", "cy");
      var degree = new Dictionary<string, double>();
      new DegreeCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(star, degree).Compute();
      Assert.Equal(new[] { 3.0, 1, 1, 1 }, new[] { "c", "w", "x", "y" }.Select(v => degree[v]));
      var weighted = new Dictionary<string, double>();
      new DegreeCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(star, weighted,
        e => e.Vertex2 == "w" ? 2.5 : 1.0).Compute();
      Assert.Equal(4.5, weighted["c"]);
      Assert.Equal(2.5, weighted["w"]);

      // The centre is 1 from each leaf; a leaf is 1 from the centre and 2 from each other leaf.
      var closeness = new Dictionary<string, double>();
      new ClosenessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(star, closeness).Compute();
      Assert.Equal(1.0 / 3, closeness["c"], 12);
      Assert.Equal(1.0 / 5, closeness["w"], 12);
      // Lengths go through Dijkstra: every spoke of length 2 doubles the distances.
      var longer = new Dictionary<string, double>();
      new ClosenessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(star, longer, e => 2.0).Compute();
      Assert.Equal(1.0 / 6, longer["c"], 12);
      Assert.Equal(1.0 / 10, longer["w"], 12);
    }

    [Fact]
    public void ClosenessRulesForUnreachableVertices()
    {
      // The path a-b-c and the lone d: b reaches 2 vertices at total distance 2 and misses d.
      var g = Undirected("abcd", "ab", "bc");
      var results = new Dictionary<ClosenessUnreachability, Dictionary<string, double>>();
      foreach (ClosenessUnreachability rule in Enum.GetValues(typeof(ClosenessUnreachability)))
      {
        results[rule] = new Dictionary<string, double>();
        var alg = new ClosenessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, results[rule]);
        alg.Unreachability = rule;
        alg.Compute();
      }
      // Standard adds n * longest edge = 4 for each vertex out of reach.
      Assert.Equal(0.0, results[ClosenessUnreachability.Infinite]["b"]);
      Assert.Equal(1.0 / 2, results[ClosenessUnreachability.Ignore]["b"], 12);
      Assert.Equal(1.0 / 6, results[ClosenessUnreachability.Standard]["b"], 12);
      Assert.Equal(1.0 / 12, results[ClosenessUnreachability.Standard]["d"], 12);
      // The squared share of others reached, (2/3)^2, scales 1/2 and 1/6.
      Assert.Equal(4.0 / 9 / 2, results[ClosenessUnreachability.Wasserman_Faust]["b"], 12);
      Assert.Equal(4.0 / 9 / 6, results[ClosenessUnreachability.Marcus_Moy_Coffman]["b"], 12);
      foreach (var rule in results.Keys.Where(r => r != ClosenessUnreachability.Standard))
        Assert.Equal(0.0, results[rule]["d"]);

      // Seen as part of a larger graph (6 vertices, longest edge 2) the penalty grows to 12 per vertex.
      var connected = Undirected("ab", "ab");
      var global = new Dictionary<string, double>();
      var part = new ClosenessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(connected, global);
      part.SetGlobalGraph(6, 2.0);
      part.Compute();
      Assert.Equal(1.0 / (1 + 4 * 12), global["a"], 12);
      Assert.Throws<ArgumentOutOfRangeException>(() => part.SetGlobalGraph(1, 2.0));
    }

    [Fact]
    public void BlockBetweennessAgreesWithBetweennessAcrossArticulationPoints()
    {
      // Three triangles in a chain (abc, cde, efg) and a pendant path g-h-i: c, e, g and h are
      // articulation points.
      var g = Undirected("abcdefghi", "ab", "bc", "ca", "cd", "de", "ec", "ef", "fg", "ge", "gh", "hi");
      Func<Edge<string>, double> length = e => e.Vertex1 == "d" || e.Vertex2 == "f" ? 2.0 : 1.0;
      Func<Edge<string>, double> weight = e => e.Vertex1 == "h" ? 3.0 : 1.0;
      foreach (var lengths in new[] { null, length })
        foreach (var weights in new[] { null, weight })
        {
          var plain = new Dictionary<string, double>();
          var plainEdges = new Dictionary<Edge<string>, double>();
          new BetweennessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, plain, plainEdges, lengths, weights).Compute();
          var block = new Dictionary<string, double>();
          var blockEdges = new Dictionary<Edge<string>, double>();
          new BlockBetweennessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, block, blockEdges, lengths, weights).Compute();
          foreach (var v in g.Vertices) Assert.Equal(plain[v], block[v], 9);
          foreach (var e in g.Edges) Assert.Equal(plainEdges[e], blockEdges[e], 9);
        }
      // h lies on the paths from i to the 7 vertices beyond it.
      var unit = new Dictionary<string, double>();
      new BlockBetweennessCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, unit).Compute();
      Assert.Equal(7.0, unit["h"]);
      Assert.Equal(0.0, unit["a"]);
    }

    [Fact]
    public void EigenvectorCentralityOfAStar()
    {
      // The leading eigenvector of the star K1,3 is (sqrt 3, 1, 1, 1) / sqrt 6 for the eigenvalue sqrt 3.
      var star = Undirected("cwxy", "cw", "cx", "cy");
      var scores = new Dictionary<string, double>();
      var alg = new EigenvectorCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(star, scores);
      alg.Compute();
      Assert.Equal(Math.Sqrt(0.5), scores["c"], 6);
      Assert.Equal(Math.Sqrt(1.0 / 6), scores["w"], 6);
      Assert.Equal(Math.Sqrt(3), alg.Lambda, 6);
      Assert.True(alg.UniqueSolution);

      // No edges: every vertex scores 0 and the solver is not asked.
      var empty = new Dictionary<string, double>();
      new EigenvectorCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(Undirected("ab"), empty).Compute();
      Assert.Equal(new[] { 0.0, 0.0 }, empty.Values);
    }

    [Fact]
    public void HubsAndAuthoritiesOfASmallDirectedGraph()
    {
      // a->c, b->c, b->d: A^T A on (c, d) is [[2, 1], [1, 1]], leading eigenvalue phi^2 (phi the
      // golden ratio), authorities (phi, 1) / |.| and hubs A.authorities, i.e. (1, phi) / |.| on (a, b).
      var g = Directed("abcd", "ac", "bc", "bd");
      var hubs = new Dictionary<string, double>();
      var authorities = new Dictionary<string, double>();
      var alg = new KleinbergCentralityAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(g, hubs, authorities);
      alg.Compute();
      double phi = (1 + Math.Sqrt(5)) / 2, norm = Math.Sqrt(1 + phi * phi);
      double[] expectedHubs = { 1 / norm, phi / norm, 0, 0 }, expectedAuthorities = { 0, 0, phi / norm, 1 / norm };
      for (int i = 0; i < 4; i++)
      {
        Assert.Equal(expectedHubs[i], hubs["abcd".Substring(i, 1)], 6);
        Assert.Equal(expectedAuthorities[i], authorities["abcd".Substring(i, 1)], 6);
      }
      Assert.Equal(phi, alg.Lambda, 6);
      Assert.True(alg.UniqueSolution);
    }

    [Fact]
    public void CohesionClustersOfTwoCliquesJoinedByOneEdge()
    {
      var g = Undirected("abcdefgh", "ab", "ac", "ad", "bc", "bd", "cd", "ef", "eg", "eh", "fg", "fh", "gh", "de");
      var vertexCohesion = new Dictionary<string, double>();
      var edgeCohesion = new Dictionary<Edge<string>, double>();
      var clusters = new Dictionary<string, int>();
      var alg = new CohesionClusterAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, vertexCohesion, edgeCohesion, clusters, null);
      alg.Compute();
      // The bridge is the minimum cut (1); each K4 then needs 3 edges cut.
      Assert.All(vertexCohesion.Values, c => Assert.Equal(3.0, c));
      Assert.Equal(1.0, edgeCohesion.Single(kv => kv.Key.Vertex1 == "d" && kv.Key.Vertex2 == "e").Value);
      Assert.Equal(12, edgeCohesion.Values.Count(c => c == 3.0));
      Assert.Equal(2, alg.ClusterCount);
      Assert.Equal(3.0, alg.MaximumCohesion);
      Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1 }, "abcdefgh".Select(c => clusters[c.ToString()]));

      // A heavy bridge of weight 5 holds the two cliques together: the 3-cuts come first, so no
      // vertex is left in a tight cluster of its own level.
      var heavy = new Dictionary<string, double>();
      var heavyEdges = new Dictionary<Edge<string>, double>();
      var heavyAlg = new CohesionClusterAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, heavy, heavyEdges, null,
        e => e.Vertex1 == "d" && e.Vertex2 == "e" ? 5.0 : 1.0);
      heavyAlg.Compute();
      Assert.Equal(3.0, heavy["a"]);
      Assert.Null(heavyAlg.VertexCluster);
    }

    [Fact]
    public void ConnectingNetworkBetweenTwoTerminals()
    {
      // a and d are joined by a-b-d (2 steps) and a-c-e-d (3 steps), both ways round.
      var g = Directed("abcde", "ab", "ba", "bd", "db", "ac", "ca", "ce", "ec", "ed", "de");
      var alg = new ConnectingNetworkAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(g, null, new[] { "a", "d" });
      alg.Compute();
      Assert.Equal(new[] { "b" }, alg.ConnectingNetworkVertices);
      Assert.Equal(new[] { "ab", "bd" }, alg.ConnectingNetworkEdges.Select(e => e.Vertex1 + e.Vertex2));
      // b lies on both shortest terminal paths (a to d and d to a).
      Assert.Equal(100.0, alg.TerminalBetweenVertex["b"]);
      Assert.Equal(0.0, alg.TerminalBetweenVertex["c"]);
      Assert.Equal(2, alg.PathsRequired);
    }
  }
}
