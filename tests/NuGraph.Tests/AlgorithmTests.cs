using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Algorithms.ConnectingNetwork;
using i2.Notebook.NuGraph.Algorithms.Connectivity;
using i2.Notebook.NuGraph.Algorithms.Observers;
using i2.Notebook.NuGraph.Algorithms.RankedShortestPath;
using i2.Notebook.NuGraph.Algorithms.Search;
using i2.Notebook.NuGraph.Algorithms.ShortestPath;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Exceptions;
using i2.Notebook.NuGraph.Paths;
using i2.Notebook.NuGraph.Representations;
using Xunit;

namespace NuGraph.Tests
{
  public class AlgorithmTests
  {
    // Builds an undirected graph from edges written "a-b"; a lone name adds an isolated vertex.
    private static UGraph<string, Edge<string>> Undirected(params string[] edges)
    {
      var g = new UGraph<string, Edge<string>>(true, true);
      foreach (string s in edges)
      {
        string[] ends = s.Split('-');
        foreach (string v in ends)
          g.AddVertex(v);
        if (ends.Length == 2)
          g.AddEdge(new Edge<string>(ends[0], ends[1]));
      }
      return g;
    }

    // Builds a directed graph from edges written "a-b" (a to b); a lone name adds a vertex. A
    // vertex is added once only: adding it again would drop its in-edges.
    private static BidirectionalGraph<string, Edge<string>> Directed(params string[] edges)
    {
      var g = new BidirectionalGraph<string, Edge<string>>(true, true);
      foreach (string s in edges)
      {
        string[] ends = s.Split('-');
        foreach (string v in ends)
          if (!g.ContainsVertex(v))
            g.AddVertex(v);
        if (ends.Length == 2)
          g.AddEdge(new Edge<string>(ends[0], ends[1]));
      }
      return g;
    }

    // Edge weights written into the edge names: the weight of a-b is weights["a-b"].
    private static i2.Notebook.NuGraph.Func<Edge<string>, double> Weights(Dictionary<string, double> weights)
    {
      return e => weights[e.Vertex1 + "-" + e.Vertex2];
    }

    private static Edge<string> Find(i2.Notebook.NuGraph.Concepts.IEdgeListGraph<string, Edge<string>> g, string a, string b)
    {
      foreach (Edge<string> e in g.Edges)
        if (e.Vertex1 == a && e.Vertex2 == b)
          return e;
      throw new ArgumentException(a + "-" + b);
    }

    [Fact]
    public void BiconnectedComponentsSplitABowtieAtItsCentre()
    {
      // Two triangles a-b-c and c-d-e sharing c.
      var g = Undirected("a-b", "b-c", "c-a", "c-d", "d-e", "e-c");
      var edgeComponents = new Dictionary<Edge<string>, int>();
      var vertexComponents = new Dictionary<string, int>();
      var articulationPoints = new List<string>();
      int n = AlgorithmUtilities.BiconnectedComponents<UGraph<string, Edge<string>>, string, Edge<string>>(
        g, edgeComponents, vertexComponents, articulationPoints);
      Assert.Equal(2, n);
      Assert.Equal(new[] { "c" }, articulationPoints);
      Assert.Equal(edgeComponents[Find(g, "a", "b")], edgeComponents[Find(g, "c", "a")]);
      Assert.Equal(edgeComponents[Find(g, "d", "e")], edgeComponents[Find(g, "e", "c")]);
      Assert.NotEqual(edgeComponents[Find(g, "a", "b")], edgeComponents[Find(g, "d", "e")]);
      Assert.Equal(vertexComponents["a"], edgeComponents[Find(g, "a", "b")]);
    }

    [Fact]
    public void BiconnectedComponentsHandleRootsBridgesParallelEdgesAndLoops()
    {
      // Rooted at the middle of the path a-b-c: the root b has two children, so it is an
      // articulation point; a root with one child (a) is not. A doubled edge d=e forms one block
      // of its own, and the loop at d joins d's block. Vertex f is isolated.
      var g = Undirected("a-b", "b-c", "d-e", "d-e", "d-d", "f");
      var bca = new BiconnectedComponentsAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g);
      bca.ConnectedComponents = new Dictionary<string, int>();
      bca.Compute("b");
      Assert.Equal(3, bca.ComponentCount);
      Assert.Equal(-1, bca.VertexComponents["b"]);
      Assert.NotEqual(-1, bca.VertexComponents["a"]);
      Assert.Equal(-2, bca.VertexComponents["f"]);
      Assert.Equal(bca.EdgeComponents[Find(g, "d", "d")], bca.VertexComponents["d"]);
      Assert.Equal(3, bca.ConnectedComponentCount);

      bca.Compute("a");
      Assert.Equal(bca.VertexComponents["a"], bca.EdgeComponents[Find(g, "a", "b")]);
      Assert.Equal(-1, bca.VertexComponents["b"]);
    }

    [Fact]
    public void ConnectedComponentsAreNumberedFromZeroStartingAtTheRoot()
    {
      var g = Undirected("a-b", "c-d", "d-e", "f");
      var components = new Dictionary<string, int>();
      Assert.Equal(3, AlgorithmUtilities.ConnectedComponents<UGraph<string, Edge<string>>, string, Edge<string>>(g, components));
      Assert.Equal(new[] { 0, 0, 1, 1, 1, 2 }, new[] { components["a"], components["b"], components["c"], components["d"], components["e"], components["f"] });

      Assert.Equal(3, AlgorithmUtilities.ConnectedComponents<UGraph<string, Edge<string>>, string, Edge<string>>(g, "d", components));
      Assert.Equal(0, components["e"]);
      Assert.Equal(1, components["a"]);
      Assert.Equal(6, components.Count);

      Assert.False(AlgorithmUtilities.IsConnected<UGraph<string, Edge<string>>, string, Edge<string>>(g));
      Assert.True(AlgorithmUtilities.IsConnected<UGraph<string, Edge<string>>, string, Edge<string>>(Undirected("a-b", "b-c")));
    }

    [Fact]
    public void ConnectedComponentsSplitsTheGraphIntoComponentGraphs()
    {
      var g = Undirected("a-b", "c-d", "d-e");
      List<UGraph<string, Edge<string>>> parts = AlgorithmUtilities.ConnectedComponents<UGraph<string, Edge<string>>, string, Edge<string>, UGraph<string, Edge<string>>>(
        g, () => new UGraph<string, Edge<string>>());
      Assert.Equal(2, parts.Count);
      Assert.Equal(new[] { 2, 3 }, new[] { parts[0].VertexCount, parts[1].VertexCount });
      Assert.Equal(new[] { 1, 2 }, new[] { parts[0].EdgeCount, parts[1].EdgeCount });
    }

    [Fact]
    public void CancellingBeforeComputeAbortsTheRunAndResetsForTheNext()
    {
      var g = Undirected("a-b", "c");
      var cca = new ConnectedComponentsAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g);
      var events = new List<string>();
      cca.Started += (s, e) => events.Add("started");
      cca.Finished += (s, e) => events.Add("finished");
      cca.Aborted += (s, e) => events.Add("aborted");
      cca.Abort();
      cca.Compute();
      Assert.Equal(ComputationState.Aborted, cca.State);
      Assert.Equal(0, cca.ComponentCount);
      Assert.False(cca.Services.CancelManager.IsCanceling);
      cca.Compute();
      Assert.Equal(ComputationState.Finished, cca.State);
      Assert.Equal(2, cca.ComponentCount);
      Assert.Equal(new[] { "started", "aborted", "started", "finished" }, events);
    }

    [Fact]
    public void DepthFirstSearchClassifiesEdgesAndStopsWhenCancelledMidway()
    {
      // Undirected: the way back to the parent is a back edge; the triangle's closing edge is seen
      // once as a back edge and once as a forward edge.
      var g = Undirected("a-b", "b-c", "c-a");
      var dfs = new DepthFirstSearchAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g);
      var log = new List<string>();
      dfs.DiscoverVertex += v => log.Add("d" + v);
      dfs.TreeEdge += (u, e) => log.Add("t" + u);
      dfs.BackEdge += (u, e) => log.Add("b" + u);
      dfs.ForwardOrCrossEdge += (u, e) => log.Add("f" + u);
      dfs.FinishVertex += v => log.Add("F" + v);
      dfs.Compute("a");
      Assert.Equal("da ta db bb tb dc bc bc Fc Fb fa Fa", string.Join(" ", log));

      // A cancel request from a handler stops the search at the next step.
      log.Clear();
      dfs.DiscoverVertex += v => { if (v == "b") dfs.Abort(); };
      dfs.Compute("a");
      Assert.Equal("da ta db", string.Join(" ", log));
      Assert.Equal(ComputationState.Aborted, dfs.State);
    }
  
    [Fact]
    public void StronglyAndWeaklyConnectedComponentsOfADirectedGraph()
    {
      // Cycle a->b->c->a feeds d, d<->e is a second cycle, f is alone.
      var g = Directed("a-b", "b-c", "c-a", "c-d", "d-e", "e-d", "f");
      var strong = new Dictionary<string, int>();
      Assert.Equal(3, AlgorithmUtilities.StronglyConnectedComponents<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, strong));
      // Components close in reverse topological order: {d,e} before {a,b,c}.
      Assert.Equal(new[] { 1, 1, 1, 0, 0, 2 }, new[] { strong["a"], strong["b"], strong["c"], strong["d"], strong["e"], strong["f"] });

      var weak = new Dictionary<string, int>();
      Assert.Equal(2, AlgorithmUtilities.WeaklyConnectedComponents<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, weak));
      Assert.Equal(new[] { 0, 0, 1 }, new[] { weak["a"], weak["e"], weak["f"] });
    }

    [Fact]
    public void TopologicalSortsOrderADagAndRejectACycle()
    {
      var dag = Directed("a-c", "b-c", "c-d", "a-d");
      Assert.True(AlgorithmUtilities.IsDirectedAcyclicGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(dag));
      Assert.Equal(new[] { "b", "a", "c", "d" }, AlgorithmUtilities.TopologicalSort<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(dag));
      Assert.Equal(new[] { "a", "b", "c", "d" }, AlgorithmUtilities.SourceFirstTopologicalSort<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(dag));

      var cyclic = Directed("a-b", "b-c", "c-b");
      Assert.False(AlgorithmUtilities.IsDirectedAcyclicGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(cyclic));
      Assert.Throws<InvalidGraphTypeException>(() => AlgorithmUtilities.TopologicalSort<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(cyclic));
      Assert.Throws<InvalidGraphTypeException>(() => AlgorithmUtilities.SourceFirstTopologicalSort<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(cyclic));
      Assert.False(AlgorithmUtilities.IsDirectedAcyclicGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(Directed("a-a")));
    }

    [Fact]
    public void DijkstraFindsShortestDistancesAndPredecessors()
    {
      // a-b 4, a-c 1, c-b 2, b-d 1, c-d 5; e is unreachable.
      var g = Undirected("a-b", "a-c", "c-b", "b-d", "c-d", "e");
      var w = Weights(new Dictionary<string, double> { { "a-b", 4 }, { "a-c", 1 }, { "c-b", 2 }, { "b-d", 1 }, { "c-d", 5 } });
      var predecessors = new Dictionary<string, Edge<string>>();
      var distances = new Dictionary<string, double>();
      AlgorithmUtilities.DijkstraShortestPath<UGraph<string, Edge<string>>, string, Edge<string>>(g, "a", w, predecessors, distances);
      Assert.Equal(new[] { 0, 3, 1, 4, double.PositiveInfinity }, new[] { distances["a"], distances["b"], distances["c"], distances["d"], distances["e"] });
      Assert.Same(Find(g, "c", "b"), predecessors["b"]);
      Assert.Same(Find(g, "b", "d"), predecessors["d"]);
      Assert.False(predecessors.ContainsKey("a"));

      var costs = new Dictionary<Edge<string>, double>();
      foreach (Edge<string> e in g.Edges)
        costs[e] = w(e);
      Assert.Equal(4, AlgorithmUtilities.ComputePredecessorCost<string, Edge<string>>(predecessors, costs, "d"));

      var dijkstra = new DijkstraShortestPathAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, w);
      Assert.Throws<InvalidOperationException>(() => dijkstra.Compute());
    }

    [Fact]
    public void ObserversRecordTheTreeDistancesAndDiscoveryOrder()
    {
      var g = Undirected("a-b", "a-c", "c-b", "b-d", "c-d");
      var w = Weights(new Dictionary<string, double> { { "a-b", 4 }, { "a-c", 1 }, { "c-b", 2 }, { "b-d", 1 }, { "c-d", 5 } });
      var dijkstra = new DijkstraShortestPathAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, w);
      var edges = new EdgeRecorderObserver<string, Edge<string>>();
      var distances = new VertexDistanceRecorderObserver<string, Edge<string>>(w);
      using (edges.Attach(dijkstra))
      using (distances.Attach(dijkstra))
        dijkstra.Compute("a");
      Assert.Equal(new[] { Find(g, "a", "c"), Find(g, "c", "b"), Find(g, "b", "d") }, edges.Edges);
      Assert.Equal(4, distances.Distances["d"]);

      // Detached observers no longer record.
      dijkstra.Compute("d");
      Assert.Equal(3, edges.Edges.Count);

      var dfs = new DepthFirstSearchAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g);
      var vertices = new VertexRecorderObserver<string, Edge<string>>();
      using (vertices.Attach(dfs))
        dfs.Compute("d");
      Assert.Equal(new[] { "d", "b", "a", "c" }, vertices.Vertices);
    }

    [Fact]
    public void PrimSpansTheRootComponentWithTheLightestTree()
    {
      // Square a-b-c-d with diagonal a-c; f-g is another component.
      var g = Undirected("a-b", "b-c", "c-d", "d-a", "a-c", "f-g");
      var w = Weights(new Dictionary<string, double> { { "a-b", 1 }, { "b-c", 3 }, { "c-d", 1 }, { "d-a", 4 }, { "a-c", 2 }, { "f-g", 1 } });
      IList<Edge<string>> tree = AlgorithmUtilities.PrimMinimumSpanningTree<UGraph<string, Edge<string>>, string, Edge<string>>(g, w);
      double total = 0;
      foreach (Edge<string> e in tree)
        total += w(e);
      Assert.Equal(3, tree.Count);
      Assert.Equal(4, total);
      Assert.Contains(Find(g, "a", "c"), tree);
    }

    [Fact]
    public void FibonacciQueueDequeuesInPriorityOrderAfterUpdates()
    {
      var priorities = new Dictionary<string, double>();
      var queue = new FibonacciQueue<string, double>(v => priorities[v]);
      string[] names = { "a", "b", "c", "d", "e", "f", "g", "h" };
      for (int i = 0; i < names.Length; ++i)
      {
        priorities[names[i]] = 10 + i;
        queue.Enqueue(names[i]);
      }
      // The first dequeue links the trees, so the later updates work on cells with parents.
      Assert.Equal("a", queue.Dequeue());
      priorities["h"] = 1;
      queue.Update("h");
      priorities["b"] = 30;
      queue.Update("b");
      priorities["g"] = 11.5;
      queue.Update("g");
      Assert.True(queue.Contains("c"));
      Assert.False(queue.Contains("a"));
      Assert.Equal(7, queue.ToArray().Length);
      var order = new List<string>();
      while (queue.Count > 0)
        order.Add(queue.Dequeue());
      Assert.Equal(new[] { "h", "g", "c", "d", "e", "f", "b" }, order);
    }
  
    private static string Show(IEnumerable<Path<string, Edge<string>>> paths)
    {
      var parts = new List<string>();
      foreach (Path<string, Edge<string>> p in paths)
        parts.Add(string.Join("", p.Vertices) + ":" + p.Weight);
      return string.Join(" ", parts);
    }

    // Paths a to d: a-b-d weighs 2, a-c-d and a-b-c-d weigh 3, a-d weighs 5.
    private static readonly Dictionary<string, double> RankedWeights = new Dictionary<string, double>
    {
      { "a-b", 1 }, { "b-d", 1 }, { "a-c", 2 }, { "c-d", 1 }, { "b-c", 1 }, { "a-d", 5 },
    };

    [Fact]
    public void YenListsTheShortestLooplessPathsInOrderOfWeight()
    {
      var g = Directed("a-b", "b-d", "a-c", "c-d", "b-c", "a-d");
      var yen = new YenRankedShortestPathAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, Weights(RankedWeights));
      // More paths asked for than exist: each of the four is listed once.
      yen.ShortestPathCount = 10;
      yen.Compute("a", "d");
      Assert.Equal("abd:2 acd:3 abcd:3 ad:5", Show(yen.ComputedShortestPaths));

      yen.Compute("d", "a");
      Assert.Equal(0, yen.ComputedShortestPathCount);

      yen.ShortestPathsOnly = true;
      yen.Compute("a", "d");
      Assert.Equal("abd:2", Show(yen.ComputedShortestPaths));

      // c is reached by a-c and by a-b-c. The detour at c of a-b-c-d may still take c-e, although
      // the listed a-c-e-d uses it, because only routes starting a-b-c hide their edge out of c.
      g = Directed("a-b", "a-c", "b-c", "c-d", "c-e", "e-d");
      yen = new YenRankedShortestPathAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g,
        Weights(new Dictionary<string, double> { { "a-b", 2 }, { "a-c", 3 }, { "b-c", 3 }, { "c-d", 1 }, { "c-e", 1 }, { "e-d", 1 } }));
      yen.ShortestPathCount = 10;
      yen.Compute("a", "d");
      Assert.Equal("acd:4 aced:5 abcd:6 abced:7", Show(yen.ComputedShortestPaths));
    }

    [Fact]
    public void HoffmanPavleyRanksPathsByDeviationAndKeepsTies()
    {
      var g = Directed("a-b", "b-d", "a-c", "c-d", "b-c", "a-d");
      var hp = new HoffmanPavleyRankedShortestPathAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, Weights(RankedWeights));
      hp.ShortestPathCount = int.MaxValue;
      hp.Compute("a", "d");
      Assert.Equal("abd:2 acd:3 abcd:3 ad:5", Show(hp.ComputedShortestPaths));

      // With a-b raised to 2, a-b-d and a-c-d tie at 3 and are the only shortest paths.
      var tied = new Dictionary<string, double>(RankedWeights);
      tied["a-b"] = 2;
      hp = new HoffmanPavleyRankedShortestPathAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, Weights(tied));
      hp.ShortestPathsOnly = true;
      hp.ShortestPathCount = int.MaxValue;
      hp.Compute("a", "d");
      Assert.Equal("abd:3 acd:3", Show(hp.ComputedShortestPaths));

      // The goal cannot be reached backwards from the root: no path.
      hp.Compute("d", "a");
      Assert.Equal(0, hp.ComputedShortestPathCount);
    }

    [Fact]
    public void AHostsCancelManagerStopsTheAlgorithmsItRuns()
    {
      var g = Directed("a-b", "b-d", "a-c", "c-d", "b-c", "a-d");
      var host = new ConnectingNetworkAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, null, null, new[] { "a", "d" });
      var hp = new HoffmanPavleyRankedShortestPathAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(
        host, g, Weights(RankedWeights), DistanceRelaxers.ShortestDistance);
      host.Abort();
      hp.Compute("a", "d");
      Assert.Equal(ComputationState.Aborted, hp.State);
      Assert.Equal(0, hp.ComputedShortestPathCount);
      // The cancel request belongs to the host, so the hosted run leaves it set.
      Assert.True(host.Services.CancelManager.IsCanceling);
    }

    [Fact]
    public void ConnectingNetworkJoinsTwoTerminalsByTheirShortestPath()
    {
      // Edges both ways; s-a-t is the shortest way between the terminals, s-b-y-t a longer one.
      var g = Directed("s-a", "a-s", "a-t", "t-a", "s-b", "b-s", "b-y", "y-b", "y-t", "t-y");
      var cn = new ConnectingNetworkAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, null, null, new[] { "s", "t" });
      cn.Compute();
      Assert.Equal(new[] { "a" }, cn.ConnectingNetworkVertices);
      var edges = new List<string>();
      foreach (Edge<string> e in cn.ConnectingNetworkEdges)
        edges.Add(e.Vertex1 + e.Vertex2);
      Assert.Equal(new[] { "sa", "at" }, edges);
      // t-a-s ties with s-a-t, so it is taken too, but adds no new edge.
      Assert.Equal(2, cn.PathsRequired);
      // The two shortest paths (s to t and t to s) both pass a.
      Assert.Equal(100, cn.TerminalBetweenVertex["a"]);
      Assert.Equal(0, cn.TerminalBetweenVertex["b"]);

      // Terminals a, c, e: a-b-c and a-b-y-e are taken, so a-x-c and c-d-e, found both ways
      // round, are outer context; each vertex is listed once, also after a second run.
      var h = Directed("a-b", "b-a", "b-c", "c-b", "a-x", "x-a", "x-c", "c-x", "c-d", "d-c", "d-e", "e-d", "b-y", "y-b", "y-e", "e-y");
      var outer = new ConnectingNetworkAlgorithm<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(h, null, null, new[] { "a", "c", "e" });
      outer.OuterContext = true;
      outer.Compute();
      outer.Compute();
      Assert.Equal(new[] { "x", "d" }, outer.ContextVertices);
    }
  
    [Fact]
    public void MakeReversalMapPairsOppositeEdgesAndReturnsTheRest()
    {
      var g = Directed("a-b", "b-a", "c-a", "d-d");
      Assert.Equal(2, AlgorithmUtilities.CreateVertexIndexer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g)("c"));
      PropertyMap<Edge<string>, Edge<string>> reversals;
      List<Edge<string>> unpaired = AlgorithmUtilities.MakeReversalMap<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, out reversals);
      Assert.Equal(2, reversals.Count);
      Assert.Same(Find(g, "b", "a"), reversals[Find(g, "a", "b")]);
      Assert.Same(Find(g, "a", "b"), reversals[Find(g, "b", "a")]);
      // c->a is taken off each sorted list unmatched but listed once; the loop d->d matches
      // itself and is left out.
      Assert.Equal(new[] { Find(g, "c", "a") }, unpaired);
    }
  }
}
