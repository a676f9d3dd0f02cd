/*
 * Runs the graph algorithms on small graphs spelled as strings of letter pairs. Fill turns such a
 * string into vertices and edges, and U and B wrap it in the two graph types used here. B graphs
 * act as directed, as the acyclic, strong-component and reachability tests show. Name turns an
 * edge back into its two letters; the weight tables W and Yen's lambdas, and several assertions,
 * are keyed by those letters. Each test builds its graph, runs one algorithm or helper, and checks
 * component numbers, DFS event order, distances, tree edges, sort orders or ranked paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.RankedShortestPath;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Search;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Graphs.Paths;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using Xunit;

namespace NuGraphJ.Tests
{
  public class AlgorithmTests
  {
    // "ab bc" builds the edges a-b and b-c; every letter becomes a vertex.
    static List<Edge<string>> Fill(IMutableGraph<string, Edge<string>> g, string edges, string extraVertices = "")
    {
      var list = new List<Edge<string>>();
      // Each distinct letter is added once, in order of first appearance, so "ab bc" plus "x"
      // gives vertex order a, b, c, x. The component numbers and sort orders asserted below depend
      // on this order.
      foreach (char c in (edges + extraVertices).Replace(" ", "").Distinct())
        g.AddVertex(c.ToString());
      foreach (string pair in edges.Split(' ', StringSplitOptions.RemoveEmptyEntries))
      {
        // The first letter becomes Vertex1 and the second Vertex2, which gives the edge its
        // direction in B graphs.
        var e = new Edge<string>(pair[0].ToString(), pair[1].ToString());
        g.AddEdge(e);
        list.Add(e);
      }
      return list;
    }

    static UGraph<string, Edge<string>> U(string edges, string extra = "")
    {
      var g = new UGraph<string, Edge<string>>(true, true);
      Fill(g, edges, extra);
      return g;
    }

    static BGraph<string, Edge<string>> B(string edges, string extra = "")
    {
      var g = new BGraph<string, Edge<string>>(true, true);
      Fill(g, edges, extra);
      return g;
    }

    /// <summary>
    /// Order is kept, so edges ab and ba get different names and can carry different weights.
    /// </summary>
    static string Name(Edge<string> e) { return e.Vertex1 + e.Vertex2; }

    [Fact]
    public void BowtieHasTwoBlocksJoinedAtItsArticulationPoint()
    {
      // Two triangles sharing c, a self-loop on a, and an isolated vertex x.
      var g = U("ab bc ca cd de ec aa", "x");
      var edgeBlocks = new Dictionary<Edge<string>, int>();
      var vertexBlocks = new Dictionary<string, int>();
      var articulationPoints = new List<string>();
      // Fills the edge-to-block map, the vertex-to-block map and the articulation list, and
      // returns the number of blocks.
      int count = AlgorithmUtilities.BiconnectedComponents<UGraph<string, Edge<string>>, string, Edge<string>>(
        g, edgeBlocks, vertexBlocks, articulationPoints);

      Assert.Equal(2, count);
      Assert.Equal(new[] { "c" }, articulationPoints);
      var byName = edgeBlocks.ToDictionary(p => Name(p.Key), p => p.Value);
      Assert.Equal(byName["ab"], byName["bc"]);
      Assert.Equal(byName["ab"], byName["ca"]);
      Assert.Equal(byName["cd"], byName["de"]);
      Assert.Equal(byName["cd"], byName["ec"]);
      Assert.NotEqual(byName["ab"], byName["cd"]);
      // The self-loop on a is placed in a's block, not in a block of its own.
      Assert.Equal(byName["ab"], byName["aa"]);
      Assert.Equal(byName["ab"], vertexBlocks["a"]);
      Assert.Equal(byName["cd"], vertexBlocks["e"]);
      // An isolated vertex gets -2. An articulation point, shared by several blocks, gets -1, as
      // the next test shows.
      Assert.Equal(-2, vertexBlocks["x"]);
    }

    [Fact]
    public void BiconnectedRootRulesAndConnectedComponentNumbers()
    {
      // A path a-b-c: every edge is its own block. From the end a, a has one child and is not an
      // articulation point; from the middle b, b has two children and is one.
      var g = U("ab bc de");
      foreach (string root in new[] { "a", "b" })
      {
        // A new algorithm for each root, so nothing left from one run affects the next.
        var alg = new BiconnectedComponentsAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g);
        // With this map set before Compute, the run also numbers connected components; here
        // {a,b,c} and {d,e}.
        alg.ConnectedComponents = new Dictionary<string, int>();
        alg.Compute(root);
        // Three blocks: ab, bc and de, each edge alone.
        Assert.Equal(3, alg.ComponentCount);
        Assert.Equal(new[] { "b" }, alg.VertexComponents.Where(p => p.Value == -1).Select(p => p.Key));
        Assert.Equal(2, alg.ConnectedComponentCount);
        Assert.Equal(alg.ConnectedComponents["a"], alg.ConnectedComponents["c"]);
        Assert.NotEqual(alg.ConnectedComponents["a"], alg.ConnectedComponents["d"]);
      }
    }

    [Fact]
    public void ConnectedComponentsNumberFromTheRootAndSplitTheGraph()
    {
      var g = U("ab cd", "e");
      var components = new Dictionary<string, int>();
      // The root's component is numbered 0. The rest follow vertex order: {a,b} is 1 and {e} is 2.
      int count = AlgorithmUtilities.ConnectedComponents<UGraph<string, Edge<string>>, string, Edge<string>>(g, "c", components);
      Assert.Equal(3, count);
      Assert.Equal(0, components["c"]);
      Assert.Equal(0, components["d"]);
      Assert.Equal(1, components["a"]);
      Assert.Equal(2, components["e"]);

      // Builds one subgraph per component number through the factory. The assertions show the list
      // in number order: {c,d}, {a,b}, {e}.
      var graphs = AlgorithmUtilities.ConnectedComponents<UGraph<string, Edge<string>>, string, Edge<string>, UGraph<string, Edge<string>>>(
        g, components, new i2.Notebook.NuGraphJ.Graphs.Representations.Factories.UGraphFactory<string, Edge<string>>());
      Assert.Equal(new[] { 2, 2, 1 }, graphs.Select(c => c.VertexCount));
      Assert.Equal(new[] { 1, 1, 0 }, graphs.Select(c => c.EdgeCount));

      Assert.False(AlgorithmUtilities.IsConnected<UGraph<string, Edge<string>>, string, Edge<string>>(g));
      Assert.True(AlgorithmUtilities.IsConnected<UGraph<string, Edge<string>>, string, Edge<string>>(U("ab bc")));
    }

    [Fact]
    public void CancellationThroughTheTokenStopsTheComputation()
    {
      var source = new NgCancellationTokenSource();
      // The token is cancelled before Compute even starts. ThrowsAny also accepts types derived
      // from OperationCanceledException.
      source.Cancel();
      var g = U("ab");
      var alg = new ConnectedComponentsAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(
        g, new Dictionary<string, int>(), source.Token);
      Assert.ThrowsAny<OperationCanceledException>(() => alg.Compute());
    }

    [Fact]
    public void IncrementalComponentsPutTheRootInComponentZero()
    {
      var g = U("ab cd", "e");
      var alg = new IncrementalConnectedComponentsAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g);
      alg.Compute("c");
      Assert.Equal(3, alg.ComponentCount);
      // Numbered the same way as the static helper from the same root c.
      Assert.Equal(new[] { 1, 1, 0, 0, 2 }, new[] { "a", "b", "c", "d", "e" }.Select(v => alg.Components[v]));
    }

    [Fact]
    public void DepthFirstSearchReportsTreeAndBackEdgesOnBothKindsOfGraph()
    {
      // a→b→c plus a→c has no directed cycle; turning the last edge into c→a closes one.
      Assert.True(AlgorithmUtilities.IsDirectedAcyclicGraph<BGraph<string, Edge<string>>, string, Edge<string>>(B("ab bc ac")));
      Assert.False(AlgorithmUtilities.IsDirectedAcyclicGraph<BGraph<string, Edge<string>>, string, Edge<string>>(B("ab bc ca")));

      // Undirected path a-b-c from b: two tree edges, each seen again from the child as a back edge.
      var dfs = new DepthFirstSearchAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(U("ab bc", "d"));
      var events = new List<string>();
      dfs.AddStartVertexObserver(v => events.Add("start " + v));
      dfs.AddTreeEdgeObserver((v, e) => events.Add("tree " + Name(e)));
      dfs.AddBackEdgeObserver((v, e) => events.Add("back " + Name(e)));
      dfs.AddFinishVertexObserver(v => events.Add("finish " + v));
      // Each undirected tree edge is reported again as a back edge when it is seen from the child.
      // After b's tree is finished, d, which b cannot reach, gets its own start.
      dfs.Compute("b");
      Assert.Equal(new[] { "start b", "tree ab", "back ab", "finish a", "tree bc", "back bc", "finish c", "finish b",
                           "start d", "finish d" }, events);
    }

    [Fact]
    public void StrongAndWeakComponentsOfADirectedGraph()
    {
      // Strong components are {a,b,c}, {d,e} and {f}: c→d leads out of the first, but nothing
      // leads back.
      var g = B("ab bc ca cd de ed", "f");
      var strong = new Dictionary<string, int>();
      Assert.Equal(3, AlgorithmUtilities.StronglyConnectedComponents<BGraph<string, Edge<string>>, string, Edge<string>>(g, strong));
      Assert.Equal(strong["a"], strong["c"]);
      Assert.Equal(strong["d"], strong["e"]);
      Assert.Equal(3, new[] { strong["a"], strong["d"], strong["f"] }.Distinct().Count());

      var weak = new Dictionary<string, int>();
      // Weak components ignore direction, so b←a... rather a, b and c join through ba and cb, and
      // d stays alone.
      Assert.Equal(2, AlgorithmUtilities.WeaklyConnectedComponents<BGraph<string, Edge<string>>, string, Edge<string>>(B("ba cb", "d"), weak));
      Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { "a", "b", "c", "d" }.Select(v => weak[v]));
    }

    static readonly Dictionary<string, double> Weights = new Dictionary<string, double>
    {
      { "ab", 1 }, { "bc", 2 }, { "ac", 5 }, { "cd", 1 }, { "da", 3 }, { "bd", 4 },
    };

    /// <summary>
    /// An edge with no entry in Weights makes the lookup throw.
    /// </summary>
    static double W(Edge<string> e) { return Weights[Name(e)]; }

    [Fact]
    public void DijkstraFindsDistancesAndPredecessors()
    {
      var g = B("ab bc ac cd", "x");
      var predecessors = new Dictionary<string, Edge<string>>();
      var distances = new Dictionary<string, double>();
      AlgorithmUtilities.DijkstraShortestPath<BGraph<string, Edge<string>>, string, Edge<string>>(g, "a", W, predecessors, distances);
      // From a: b = 1, c = min(ac 5, 1 + bc 2) = 3, d = 3 + cd 1 = 4. x is unreachable and keeps
      // infinity.
      Assert.Equal(new[] { 0, 1, 3, 4, double.PositiveInfinity }, new[] { "a", "b", "c", "d", "x" }.Select(v => distances[v]));
      Assert.Equal("bc", Name(predecessors["c"]));
      // The root gets no predecessor entry.
      Assert.False(predecessors.ContainsKey("a"));

      var costs = g.Edges.ToDictionary(e => e, W);
      // Walks back from d through cd, bc and ab: 1 + 2 + 1 = 4.
      Assert.Equal(4.0, AlgorithmUtilities.ComputePredecessorCost(predecessors, costs, "d"));
    }

    [Fact]
    public void PrimFindsTheMinimumSpanningTree()
    {
      var g = U("ab bc ac cd da");
      var tree = AlgorithmUtilities.PrimMinimumSpanningTree<UGraph<string, Edge<string>>, string, Edge<string>>(g, W);
      // The two weight-1 edges ab and cd come first, then bc at 2 joins the two pairs for a total
      // of 4. da at 3 and ac at 5 would close cycles. Sorting the names ignores the order the tree
      // is returned in.
      Assert.Equal(new[] { "ab", "bc", "cd" }, tree.Select(Name).OrderBy(n => n));
    }

    [Fact]
    public void TopologicalSortsOrderADagAndRejectACycle()
    {
      var dag = B("ca cb ab bd", "e");
      var order = AlgorithmUtilities.TopologicalSort<BGraph<string, Edge<string>>, string, Edge<string>>(dag);
      var sourceFirst = AlgorithmUtilities.SourceFirstTopologicalSort<BGraph<string, Edge<string>>, string, Edge<string>>(dag);
      foreach (var list in new[] { order, sourceFirst })
      {
        Assert.Equal(5, list.Count);
        foreach (var e in dag.Edges)
          Assert.True(list.IndexOf(e.Vertex1) < list.IndexOf(e.Vertex2), Name(e));
      }
      // Sources c and e come first in vertex order. Then a, freed by c; then b, which needs both c
      // and a; then d.
      Assert.Equal(new[] { "c", "e", "a", "b", "d" }, sourceFirst);

      var cycle = B("ab bc cb");
      // The cycle b↔c makes both sorts throw instead of returning a partial order.
      Assert.Throws<InvalidGraphTypeException>(() => AlgorithmUtilities.TopologicalSort<BGraph<string, Edge<string>>, string, Edge<string>>(cycle));
      Assert.Throws<InvalidGraphTypeException>(() => AlgorithmUtilities.SourceFirstTopologicalSort<BGraph<string, Edge<string>>, string, Edge<string>>(cycle));
    }

    [Fact]
    public void ReversalMapPairsOpposedEdges()
    {
      // Built with the default constructor, unlike U and B.
      var g = new BGraph<string, Edge<string>>();
      var edges = Fill(g, "ab ba bc");
      Dictionary<Edge<string>, Edge<string>> map;
      // ab and ba are paired, and the map holds both directions, hence two entries. bc has no
      // opposite and is returned.
      var rest = AlgorithmUtilities.MakeReversalMap<BGraph<string, Edge<string>>, string, Edge<string>>(g, out map);
      Assert.Equal(new[] { "bc" }, rest.Select(Name));
      Assert.Equal(2, map.Count);
      Assert.Same(edges[1], map[edges[0]]);
    }

    [Fact]
    public void PathGrowsAtBothEndsAndSplits()
    {
      var edges = Fill(new UGraph<string, Edge<string>>(), "ab bc cd");
      var path = new Path<string, Edge<string>>("b", W);
      path.Add(edges[1]);
      // Add extends the target end and Insert the source end, so starting at b gives a-b-c-d with
      // weight 1 + 2 + 1 = 4.
      path.Insert(edges[0]);
      path.Add(edges[2]);
      Assert.Equal(new[] { "a", "b", "c", "d" }, path.Vertices);
      Assert.Equal(4.0, path.Weight);

      Path<string, Edge<string>> left, right;
      // Splitting at c gives a-b-c and c-d; joining them again restores target d and weight 4.
      path.Split("c", out left, out right);
      left.Add(right);
      Assert.Equal("d", left.Target);
      Assert.Equal(4.0, left.Weight);
      // The split left the original path whole, so it can still be reversed here.
      path.Reverse();
      Assert.Equal(new[] { "d", "c", "b", "a" }, path.Vertices);
    }

    [Fact]
    public void YenListsTheShortestPathsInOrder()
    {
      var g = B("ab bd ac cd ad bc");
      var weights = new Dictionary<string, double> { { "ab", 1 }, { "bd", 1 }, { "ac", 1 }, { "cd", 2 }, { "ad", 5 }, { "bc", 1 } };
      var yen = new YenRankedShortestPathAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(g, e => weights[Name(e)]);
      yen.ShortestPathCount = 3;
      yen.Compute("a", "d");
      // Weights: abd 2, acd 3, abcd 1 + 1 + 2 = 4; the direct edge ad at 5 comes fourth, so a
      // count of 3 leaves it out.
      Assert.Equal(new[] { "abd", "acd", "abcd" },
                   yen.ComputedShortestPaths.Select(p => string.Concat(p.Vertices)));
      Assert.Equal(new[] { 2.0, 3.0, 4.0 }, yen.ComputedShortestPaths.Select(p => p.Weight));

      // d reaches nothing, so there is no path back to a.
      yen.Compute("d", "a");
      Assert.Empty(yen.ComputedShortestPaths);
    }

    [Fact]
    public void YenHidesOnlyTheEdgesOfPathsSharingThePrefix()
    {
      // After abd and abed, the spur at b behind the prefix acb must still be able to take b-e,
      // and acbd, found from both abd and abed, must be listed once.
      var g = B("ab bd be ed ac cb");
      var weights = new Dictionary<string, double> { { "ab", 1 }, { "bd", 1 }, { "be", 1 }, { "ed", 1 }, { "ac", 2 }, { "cb", 1 } };
      var yen = new YenRankedShortestPathAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(g, e => weights[Name(e)]);
      yen.ShortestPathCount = 10;
      yen.Compute("a", "d");
      // These are the only four simple paths from a to d, weighing 2, 3, 4 and 5. A count of 10
      // therefore lists each of them exactly once.
      Assert.Equal(new[] { "abd", "abed", "acbd", "acbed" },
                   yen.ComputedShortestPaths.Select(p => string.Concat(p.Vertices)));
    }

    [Fact]
    public void HoffmanPavleyRanksLooplessPathsAndStopsAtTheShortest()
    {
      // Two shortest paths of weight 2, then a-b-c-d and a loop c-e-c that must not appear.
      var g = B("ab bd ac cd bc ce ec");
      var hp = new HoffmanPavleyRankedShortestPathAlgorithm<BGraph<string, Edge<string>>, string, Edge<string>>(
        g, e => 1, DistanceRelaxers.ShortestDistance, NgCancellationToken.None);
      hp.SetRootVertex("a");
      hp.SetGoalVertex("d");
      hp.ShortestPathCount = 10;
      hp.Compute();
      Assert.Equal(new[] { "abd", "acd", "abcd" },
                   hp.ComputedShortestPaths.Select(p => string.Concat(p.Vertices)).OrderBy(s => s.Length).ThenBy(s => s));

      // Keeps only the paths of the least weight, 2.
      hp.ShortestPathsOnly = true;
      hp.Compute();
      Assert.Equal(new[] { "abd", "acd" }, hp.ComputedShortestPaths.Select(p => string.Concat(p.Vertices)).OrderBy(s => s));

      // d reaches nothing, so there is no path back to a.
      hp.SetRootVertex("d");
      hp.SetGoalVertex("a");
      hp.Compute();
      Assert.Empty(hp.ComputedShortestPaths);
    }
  }
}
