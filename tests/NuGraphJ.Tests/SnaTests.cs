using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Sna.Centrality;
using i2.Notebook.NuGraphJ.Sna.Clusters;
using i2.Notebook.NuGraphJ.Sna.ConnectingNetwork;
using i2.Notebook.NuGraphJ.Sna.Controllers;
using i2.Notebook.NuGraphJ.Sna.Controllers.Centrality;
using i2.Notebook.NuGraphJ.Sna.Controllers.Clusters;
using i2.Notebook.NuGraphJ.Sna.Controllers.Omnibus;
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
      // articulation points; j has no edges.
      var g = Undirected("abcdefghij", "ab", "bc", "ca", "cd", "de", "ec", "ef", "fg", "ge", "gh", "hi");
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
      Assert.Equal(0.0, unit["j"]);

      // The controllers run block betweenness on each component, the lone vertex i among them.
      var h = TwoComponents(false, out _);
      var i = new Actor("i");
      h.AddVertex(i);
      Assert.Equal(0.0, RunCentrality(h, new CentralitySettings { DoBetweennessCentrality = true }, false).BetweennessCentrality[i]);
      var omnibusSettings = new OmnibusSettings();
      var omnibus = new OmnibusResults<Actor, Edge<Actor>>(omnibusSettings, h.VertexCount, h.EdgeCount);
      new OmnibusController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(h, omnibusSettings, null, null, omnibus, NgCancellationToken.None).Compute();
      Assert.Equal(0.0, omnibus.BetweennessCentrality[i]);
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

      // A loop at a beside the edge a-b gives A = [[1, 1], [1, 0]]: eigenvalue phi, vector (phi, 1) / |.|.
      var loop = new UGraph<string, Edge<string>>(true, false);
      loop.AddVertex("a");
      loop.AddVertex("b");
      loop.AddEdge(new Edge<string>("a", "b"));
      loop.AddEdge(new Edge<string>("a", "a"));
      var loopScores = new Dictionary<string, double>();
      var loopAlg = new EigenvectorCentralityAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(loop, loopScores);
      loopAlg.Compute();
      double phi = (1 + Math.Sqrt(5)) / 2;
      Assert.Equal(phi, loopAlg.Lambda, 6);
      Assert.Equal(phi / Math.Sqrt(1 + phi * phi), loopScores["a"], 6);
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

      // Weighted a-b 3, b-c 1, c-d 1, c-e 2, a-d 5, d-e 2: every cut of the whole graph weighs at
      // least 4, and only a-d holds a and d together at 5.
      var w = new Dictionary<string, double> { { "ab", 3 }, { "bc", 1 }, { "cd", 1 }, { "ce", 2 }, { "ad", 5 }, { "de", 2 } };
      var weighted = new Dictionary<string, double>();
      new CohesionClusterAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(Undirected("abcde", "ab", "bc", "cd", "ce", "ad", "de"),
        weighted, new Dictionary<Edge<string>, double>(), null, e => w[e.Vertex1 + e.Vertex2]).Compute();
      Assert.Equal(new[] { 5.0, 4, 4, 5, 4 }, "abcde".Select(c => weighted[c.ToString()]));
    }

    [Fact]
    public void ConnectingNetworkBetweenTwoTerminals()
    {
      // a and d are joined by a-b-d (2 steps) and a-c-e-d (3 steps), both ways round.
      var g = Directed("abcde", "ab", "ba", "bd", "db", "ac", "ca", "ce", "ec", "ed", "de");
      // Ranked by vertices or by edges, the two shortest paths (a to d, d to a) tie and are both taken.
      foreach (bool byEdge in new[] { false, true })
      {
        var alg = new ConnectingNetworkAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(g, null, new[] { "a", "d" });
        alg.ByEdge = byEdge;
        alg.Compute();
        Assert.Equal(new[] { "b" }, alg.ConnectingNetworkVertices);
        // d-b-a runs over b->a, which counts as the a->b already taken.
        Assert.Equal(new[] { "ab", "bd" }, alg.ConnectingNetworkEdges.Select(e => e.Vertex1 + e.Vertex2));
        Assert.Equal(100.0, alg.TerminalBetweenVertex["b"]);
        Assert.Equal(0.0, alg.TerminalBetweenVertex["c"]);
        Assert.Equal(100.0, alg.TerminalBetweenEdge.Single(kv => kv.Key.Vertex1 == "a" && kv.Key.Vertex2 == "b").Value);
        Assert.Equal(2, alg.PathsRequired);
      }

      // Terminals in separate components have no path between them: the network is empty.
      var apart = new ConnectingNetworkAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(Directed("abcd", "ab", "ba", "cd", "dc"), null, new[] { "a", "d" });
      apart.Compute();
      Assert.Empty(apart.ConnectingNetworkEdges);
      Assert.Equal(0, apart.PathsRequired);
    }
  

    sealed class Actor : INgIdentifiable
    {
      public Actor(string id) { ID = id; }
      public string ID { get; }
    }

    // Two components: a triangle a, b, c (a 3-cycle when directed) and a star from d to e, f, g, h.
    static HGraph<Actor, Edge<Actor>> TwoComponents(bool directed, out Dictionary<string, Actor> actors)
    {
      var g = new HGraph<Actor, Edge<Actor>>(directed);
      var byName = "abcdefgh".ToDictionary(c => c.ToString(), c => new Actor(c.ToString()));
      foreach (var a in byName.Values) g.AddVertex(a);
      foreach (var e in new[] { "ab", "bc", "ca", "de", "df", "dg", "dh" })
        g.AddEdge(new Edge<Actor>(byName[e.Substring(0, 1)], byName[e.Substring(1, 1)]));
      actors = byName;
      return g;
    }

    static CentralityResults<Actor, Edge<Actor>> RunCentrality(HGraph<Actor, Edge<Actor>> g, CentralitySettings settings, bool parallel)
    {
      var results = new CentralityResults<Actor, Edge<Actor>>(settings, g.VertexCount, g.EdgeCount);
      var controller = new CentralityController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(g, settings, null, null, results, NgCancellationToken.None);
      controller.ParallelInvoke = parallel;
      controller.Compute();
      return results;
    }

    static void AssertSame<T>(Dictionary<T, double> expected, Dictionary<T, double> actual)
    {
      if (expected == null) { Assert.Null(actual); return; }
      Assert.Equal(expected.Count, actual.Count);
      foreach (var kv in expected) Assert.Equal(kv.Value, actual[kv.Key], 12);
    }

    [Fact]
    public void CentralityControllerOnTwoComponents()
    {
      foreach (bool directed in new[] { false, true })
      {
        var g = TwoComponents(directed, out var v);
        var settings = new CentralitySettings
        {
          DoDegreeCentrality = true, DoClosenessCentrality = true, DoBetweennessCentrality = true,
          DoEigenvectorCentrality = true, EdgeCentralities = true, DirectedEdges = directed
        };
        var parallel = RunCentrality(g, settings, true);
        var sequential = RunCentrality(g, settings, false);
        AssertSame(parallel.DegreeCentrality, sequential.DegreeCentrality);
        AssertSame(parallel.InDegreeCentrality, sequential.InDegreeCentrality);
        AssertSame(parallel.ClosenessCentrality, sequential.ClosenessCentrality);
        AssertSame(parallel.InClosenessCentrality, sequential.InClosenessCentrality);
        AssertSame(parallel.BetweennessCentrality, sequential.BetweennessCentrality);
        AssertSame(parallel.EdgeBetweennessCentrality, sequential.EdgeBetweennessCentrality);
        AssertSame(parallel.EigenvectorCentrality, sequential.EigenvectorCentrality);
        AssertSame(parallel.HubCentrality, sequential.HubCentrality);
        AssertSame(parallel.AuthorityCentrality, sequential.AuthorityCentrality);

        // Standard normalisation over the 8 vertices of the whole graph: degree / 7, closeness
        // times 7, where each vertex out of reach adds 8 to the distances, betweenness / 21.
        var r = parallel;
        Assert.Equal(4.0 / 7, r.DegreeCentrality[v["d"]], 12);
        Assert.Equal(7.0 / (4 + 3 * 8), r.ClosenessCentrality[v["d"]], 12);
        if (!directed)
        {
          Assert.Equal(2.0 / 7, r.DegreeCentrality[v["a"]], 12);
          Assert.Equal(7.0 / (2 + 5 * 8), r.ClosenessCentrality[v["a"]], 12);
          Assert.Equal(6.0 / 21, r.BetweennessCentrality[v["d"]], 12);
          Assert.Equal(0.0, r.BetweennessCentrality[v["a"]]);
          // d-e carries e's paths to d, f, g and h: 4 of the 28 pairs.
          Assert.Equal(4.0 / 28, r.EdgeBetweennessCentrality.Single(kv => kv.Key.Vertex2 == v["e"]).Value, 12);
          // Both components have the leading eigenvalue 2, so both keep their scores.
          Assert.Equal(1 / Math.Sqrt(3), r.EigenvectorCentrality[v["a"]], 6);
          Assert.Equal(1 / Math.Sqrt(2), r.EigenvectorCentrality[v["d"]], 6);
          Assert.Equal(1 / Math.Sqrt(8), r.EigenvectorCentrality[v["e"]], 6);
          Assert.Null(r.HubCentrality);
        }
        else
        {
          Assert.Equal(1.0 / 7, r.DegreeCentrality[v["a"]], 12);
          Assert.Equal(0.0, r.InDegreeCentrality[v["d"]]);
          Assert.Equal(1.0 / 7, r.InDegreeCentrality[v["e"]], 12);
          Assert.Equal(7.0 / (1 + 2 + 5 * 8), r.ClosenessCentrality[v["a"]], 12);
          Assert.Equal(7.0 / (7 * 8), r.ClosenessCentrality[v["e"]], 12);
          Assert.Equal(7.0 / (1 + 6 * 8), r.InClosenessCentrality[v["e"]], 12);
          // In the 3-cycle each vertex is on the one path between the other two.
          Assert.Equal(1.0 / 21, r.BetweennessCentrality[v["a"]], 12);
          Assert.Equal(0.0, r.BetweennessCentrality[v["d"]]);
          // The star's A A^T eigenvalue 4 beats the cycle's 1, whose scores are cleared.
          Assert.Equal(1.0, r.HubCentrality[v["d"]], 6);
          Assert.Equal(0.5, r.AuthorityCentrality[v["e"]], 6);
          Assert.Equal(0.0, r.HubCentrality[v["a"]]);
          Assert.Empty(r.HitsErrorA);
          Assert.Empty(r.HitsErrorB);
          Assert.Null(r.EigenvectorCentrality);
        }
      }
    }
  

    [Fact]
    public void ClustersAndOmnibusControllersOnTwoComponents()
    {
      foreach (bool directed in new[] { false, true })
        foreach (bool parallel in new[] { true, false })
        {
          var g = TwoComponents(directed, out var v);
          var clustersSettings = new ClustersSettings { DoKCores = true, DoCohesion = true, DirectedEdges = directed };
          var clusters = new ClustersResults<Actor, Edge<Actor>>(clustersSettings, g.VertexCount, g.EdgeCount);
          new ClustersController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(g, clustersSettings, null, clusters, NgCancellationToken.None)
            { ParallelInvoke = parallel }.Compute();
          if (!directed)
          {
            Assert.Equal(new[] { 2.0, 2, 2, 1, 1, 1, 1, 1 }, "abcdefgh".Select(c => clusters.Coreness[v[c.ToString()]]));
            Assert.Equal(new[] { 2.0, 2, 2, 1, 1, 1, 1, 1 }, "abcdefgh".Select(c => clusters.VertexCohesion[v[c.ToString()]]));
            // The triangle and the star are each one tight cluster.
            Assert.Equal(2, "abcdefgh".Select(c => clusters.CohesionCluster[v[c.ToString()]]).Distinct().Count());
            Assert.Equal(clusters.CohesionCluster[v["a"]], clusters.CohesionCluster[v["c"]]);
            Assert.Equal(clusters.CohesionCluster[v["d"]], clusters.CohesionCluster[v["h"]]);

            // Cluster ids follow descending cohesion, not the order of the components: a K2 pq
            // (cohesion 1) comes first, then a K4 abcd (3) and a K3 xyz (2).
            var cliques = new HGraph<Actor, Edge<Actor>>(false);
            var actors = "pqabcdxyz".ToDictionary(c => c, c => new Actor(c.ToString()));
            foreach (var a in actors.Values) cliques.AddVertex(a);
            foreach (var e in new[] { "ab", "ac", "ad", "bc", "bd", "cd", "xy", "xz", "yz", "pq" })
              cliques.AddEdge(new Edge<Actor>(actors[e[0]], actors[e[1]]));
            var ranked = new ClustersResults<Actor, Edge<Actor>>(clustersSettings, cliques.VertexCount, cliques.EdgeCount);
            new ClustersController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(cliques, clustersSettings, null, ranked, NgCancellationToken.None)
              { ParallelInvoke = parallel }.Compute();
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 2, 2 }, "abcdxyzpq".Select(c => ranked.CohesionCluster[actors[c]]));
          }
          else
          {
            // Out-cores: the star's leaves have no out-edges, which leaves d with none either;
            // in-cores: d has no in-edges, which strips its leaves. The 3-cycle is a 1-core both ways.
            Assert.Equal(new[] { 1.0, 1, 1, 0, 0, 0, 0, 0 }, "abcdefgh".Select(c => clusters.Coreness[v[c.ToString()]]));
            Assert.Equal(new[] { 1.0, 1, 1, 0, 0, 0, 0, 0 }, "abcdefgh".Select(c => clusters.InCoreness[v[c.ToString()]]));
            Assert.Null(clusters.VertexCohesion);
          }

          // The omnibus controller gives the same answers as the centrality and clusters controllers.
          var omnibusSettings = new OmnibusSettings
          {
            DoKCores = true, DoDegreeCentrality = true, DoClosenessCentrality = true, DoEigenvectorCentrality = true,
            EdgeCentralities = true, DirectedEdges = directed
          };
          var omnibus = new OmnibusResults<Actor, Edge<Actor>>(omnibusSettings, g.VertexCount, g.EdgeCount);
          new OmnibusController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(g, omnibusSettings, null, null, omnibus, NgCancellationToken.None)
            { ParallelInvoke = parallel }.Compute();
          var centrality = RunCentrality(g, new CentralitySettings
          {
            DoDegreeCentrality = true, DoClosenessCentrality = true, DoBetweennessCentrality = true,
            DoEigenvectorCentrality = true, EdgeCentralities = true, DirectedEdges = directed
          }, parallel);
          AssertSame(clusters.Coreness, omnibus.Coreness);
          AssertSame(clusters.InCoreness, omnibus.InCoreness);
          AssertSame(centrality.DegreeCentrality, omnibus.DegreeCentrality);
          AssertSame(centrality.InDegreeCentrality, omnibus.InDegreeCentrality);
          AssertSame(centrality.ClosenessCentrality, omnibus.ClosenessCentrality);
          AssertSame(centrality.InClosenessCentrality, omnibus.InClosenessCentrality);
          AssertSame(centrality.BetweennessCentrality, omnibus.BetweennessCentrality);
          AssertSame(centrality.EdgeBetweennessCentrality, omnibus.EdgeBetweennessCentrality);
          AssertSame(centrality.EigenvectorCentrality, omnibus.EigenvectorCentrality);
          AssertSame(centrality.HubCentrality, omnibus.HubCentrality);
          AssertSame(centrality.AuthorityCentrality, omnibus.AuthorityCentrality);
        }
    }

    [Fact]
    public void ControllersRejectSettingsOfTheOtherDirection()
    {
      var g = TwoComponents(false, out _);
      var centrality = new CentralitySettings { DoDegreeCentrality = true, DirectedEdges = true };
      Assert.Throws<SnaSettingsException>(() => new CentralityController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(
        g, centrality, null, null, new CentralityResults<Actor, Edge<Actor>>(centrality, 8, 7), NgCancellationToken.None));
      var clusters = new ClustersSettings { DoKCores = true, DirectedEdges = true };
      Assert.Throws<SnaSettingsException>(() => new ClustersController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(
        g, clusters, null, new ClustersResults<Actor, Edge<Actor>>(clusters, 8, 7), NgCancellationToken.None));
      var directed = TwoComponents(true, out _);
      var omnibus = new OmnibusSettings();
      Assert.Throws<SnaSettingsException>(() => new OmnibusController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(
        directed, omnibus, null, null, new OmnibusResults<Actor, Edge<Actor>>(omnibus, 8, 7), NgCancellationToken.None));
    }

    [Fact]
    public void SettingsRoundTripThroughTheirText()
    {
      var centrality = new CentralitySettings
      {
        DoDegreeCentrality = true, DoEigenvectorCentrality = true, DirectedEdges = true, EdgeLengths = true,
        Normalization = CentralityNormalization.Maximum, BlockStructure = false, BoundedDistance = true, MaxDistance = 3,
        ClosenessUnreachability = ClosenessUnreachability.Wasserman_Faust, ReportHitsErrors = false
      };
      Assert.True(CentralitySettings.TryParse(centrality.ToString(), out var centralityBack));
      Assert.Equal(centrality.ToString(), centralityBack.ToString());
      Assert.Equal(ClosenessUnreachability.Wasserman_Faust, centralityBack.ClosenessUnreachability);
      Assert.Equal(3.0, centralityBack.MaxDistance);

      var clusters = new ClustersSettings { DoCohesion = true, EdgeWeights = true, CohesionClusters = false };
      Assert.Equal("KCores=False;Cohesion=True;Directed=False;Weights=True;CohesionClusters=False", clusters.ToString());
      Assert.True(ClustersSettings.TryParse(clusters.ToString(), out var clustersBack));
      Assert.Equal(clusters.ToString(), clustersBack.ToString());

      var omnibus = new OmnibusSettings { DoKCores = true, DoBetweennessCentrality = false, Normalization = CentralityNormalization.Sum };
      Assert.True(OmnibusSettings.TryParse(omnibus.ToString(), out var omnibusBack));
      Assert.Equal(omnibus.ToString(), omnibusBack.ToString());

      // A name without a value, an unknown name or a value that is not a bool is refused, and the
      // defaults come back.
      Assert.False(OmnibusSettings.TryParse("KCores=True;Degree", out var refused));
      Assert.False(refused.DoKCores);
      Assert.False(ClustersSettings.TryParse("KCores=True;Colour=Red", out _));
      Assert.False(CentralitySettings.TryParse("Degree=maybe", out _));
    }
  

    [Fact]
    public void CentralityControllerNormalisationsWeightsAndLengths()
    {
      var g = TwoComponents(false, out var v);
      CentralityResults<Actor, Edge<Actor>> Run(CentralitySettings settings, Func<Edge<Actor>, double> length, Func<Edge<Actor>, double> weight)
      {
        var results = new CentralityResults<Actor, Edge<Actor>>(settings, g.VertexCount, g.EdgeCount);
        new CentralityController<HGraph<Actor, Edge<Actor>>, Actor, Edge<Actor>>(g, settings, length, weight, results, NgCancellationToken.None).Compute();
        return results;
      }
      // Degrees 2, 2, 2, 4, 1, 1, 1, 1 (sum 14).
      var none = Run(new CentralitySettings { DoDegreeCentrality = true, Normalization = CentralityNormalization.None }, null, null);
      var sum = Run(new CentralitySettings { DoDegreeCentrality = true, Normalization = CentralityNormalization.Sum }, null, null);
      var maximum = Run(new CentralitySettings { DoDegreeCentrality = true, Normalization = CentralityNormalization.Maximum }, null, null);
      Assert.Equal(4.0, none.DegreeCentrality[v["d"]]);
      Assert.Equal(2.0 / 14, sum.DegreeCentrality[v["a"]], 12);
      Assert.Equal(0.5, maximum.DegreeCentrality[v["a"]], 12);

      // Star edges weigh 2 and triangle edges are 2 long. A function is used only when its setting
      // is on; Standard degree divides by 7 times the heaviest connection, closeness multiplies
      // by 7 times the shortest edge, and an unreachable vertex counts 8 times the longest edge.
      Func<Edge<Actor>, double> starTwo = e => e.Vertex1 == v["d"] ? 2.0 : 1.0;
      Func<Edge<Actor>, double> triangleTwo = e => e.Vertex1 == v["d"] ? 1.0 : 2.0;
      var off = Run(new CentralitySettings { DoDegreeCentrality = true, DoClosenessCentrality = true }, triangleTwo, starTwo);
      Assert.Equal(4.0 / 7, off.DegreeCentrality[v["d"]], 12);
      Assert.Equal(7.0 / (2 + 5 * 8), off.ClosenessCentrality[v["a"]], 12);
      var on = Run(new CentralitySettings { DoDegreeCentrality = true, DoClosenessCentrality = true, EdgeWeights = true, EdgeLengths = true },
        triangleTwo, starTwo);
      Assert.Equal(8.0 / 14, on.DegreeCentrality[v["d"]], 12);
      Assert.Equal(2.0 / 14, on.DegreeCentrality[v["a"]], 12);
      Assert.Equal(7.0 / (4 + 5 * 16), on.ClosenessCentrality[v["a"]], 12);

      // Plain betweenness takes the distance rules from the settings: with paths of at most 1 step
      // no vertex lies between two others.
      var bounded = Run(new CentralitySettings { DoBetweennessCentrality = true, BlockStructure = false, BoundedDistance = true, MaxDistance = 1 }, null, null);
      Assert.Equal(0.0, bounded.BetweennessCentrality[v["d"]]);
      var scaled = Run(new CentralitySettings { DoBetweennessCentrality = true, BlockStructure = false, DistanceScaling = true }, null, null);
      Assert.Equal(6.0 / 2 / 21, scaled.BetweennessCentrality[v["d"]], 12);
    }
  }
}
