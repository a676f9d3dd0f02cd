/*
 * Checks a network simplex min-cost flow solver, and two lower-level engines from the same utility
 * area, on small hand-built or seeded networks. Arcs carry their own cost and capacity, and every
 * solver is made through one factory, so the tests differ only in pivot rule, heuristics flag and
 * supplies. The flow tests check the result's status, its total cost, the flow on each arc and
 * flow conservation at each vertex. The engine tests fill node and arc slots numbered from 1
 * before Run and then read the results back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.MinimumCostFlow;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.PlanarSubGraph;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using Xunit;

namespace NuGraphJ.Tests
{
  public class FlowTests
  {
    /// <summary>
    /// Edge type that carries the cost and capacity the solver reads through the lambdas passed in
    /// Solver.
    /// </summary>
    sealed class Arc : Edge<string>
    {
      public readonly int Cost, Capacity;
      public Arc(string s, string t, int cost, int capacity) : base(s, t) { Cost = cost; Capacity = capacity; }
    }

    /// <summary>
    /// Puts each arc's two end vertices into the graph before the arc itself, so that both ends
    /// exist when the arc is added.
    /// </summary>
    static BGraph<string, Arc> Network(params Arc[] arcs)
    {
      var g = new BGraph<string, Arc>();
      foreach (var a in arcs)
      {
        g.AddVertex(a.Vertex1);
        g.AddVertex(a.Vertex2);
        g.AddEdge(a);
      }
      return g;
    }

    static NetworkSimplexAlgorithm<BGraph<string, Arc>, string, Arc> Solver(
      BGraph<string, Arc> g, Func<string, int> supply, PivotTypeEnum rule, bool heuristics = false)
    {
      // Every test uses the GEQ supply type and takes cost and capacity from the arc; only the
      // graph, the supplies, the pivot rule and the heuristics flag vary.
      return new NetworkSimplexAlgorithm<BGraph<string, Arc>, string, Arc>(
        g, SupplyTypeEnum.GEQ, supply, a => a.Cost, null, a => a.Capacity, rule, heuristics, false, NgCancellationToken.None);
    }

    /// <summary>
    /// Every value of PivotTypeEnum, so the loops below also cover any rule added to the enum.
    /// </summary>
    static readonly PivotTypeEnum[] Rules = (PivotTypeEnum[])Enum.GetValues(typeof(PivotTypeEnum));

    [Fact]
    public void EveryPivotRuleFindsTheOptimalFlow()
    {
      // Four units from s to t. The cheap route s-a-b-t (cost 3) takes only 2 because of a-b;
      // the other 2 go s-b-t (cost 5) rather than s-a-t (cost 6): 2*3 + 2*5 = 16.
      Arc sa = new Arc("s", "a", 1, 3), sb = new Arc("s", "b", 4, 5), ab = new Arc("a", "b", 1, 2),
          at = new Arc("a", "t", 5, 3), bt = new Arc("b", "t", 1, 5);
      var g = Network(sa, sb, ab, at, bt);
      // Supplies sum to zero: +4 at s, -4 at t and 0 at a and b.
      Func<string, int> supply = v => v == "s" ? 4 : v == "t" ? -4 : 0;
      foreach (var rule in Rules)
      {
        // Each rule runs twice, once without heuristics and once with them.
        foreach (bool heuristics in new[] { false, true })
        {
          // A new solver is built for each combination, so no solver state carries from one run to
          // the next.
          var nsa = Solver(g, supply, rule, heuristics);
          nsa.Compute();
          Assert.Equal(ProblemTypeEnum.Optimal, nsa.ProblemType);
          Assert.Equal(16, nsa.TotalCost);
          // Tracing the expected flows in the order sa, sb, ab, at, bt gives 2, 2, 2, 0, 4. a
          // receives 2 and forwards both over ab, which is full at capacity 2, so at stays empty
          // and b collects 2+2=4 for bt. The cost is 2*1 + 2*4 + 2*1 + 4*1 = 16.
          Assert.Equal(new[] { 2, 2, 2, 0, 4 }, new[] { sa, sb, ab, at, bt }.Select(nsa.ArcFlow));
        }
      }
    }

    [Fact]
    public void PivotRulesAgreeOnALargerNetwork()
    {
      // A ring in both directions keeps every supply routable; random chords give choices.
      var rnd = new Random(11);
      var arcs = new List<Arc>();
      int n = 40;
      for (int i = 0; i < n; i++)
      {
        // Ring arcs cost 20, more than any chord (1 to 9), and their capacity of 1000 exceeds any
        // total supply, so chords are used where they help and the ring absorbs the rest.
        arcs.Add(new Arc("v" + i, "v" + (i + 1) % n, 20, 1000));
        arcs.Add(new Arc("v" + (i + 1) % n, "v" + i, 20, 1000));
      }
      for (int k = 0; k < 150; k++)
        arcs.Add(new Arc("v" + rnd.Next(n), "v" + rnd.Next(n), rnd.Next(1, 10), rnd.Next(1, 8)));
      // Chords whose two random ends coincide would be self-loops, so they are dropped before the
      // graph is built.
      var g = Network(arcs.Where(a => a.Vertex1 != a.Vertex2).ToArray());
      // Vertices v0 to v19 supply 0 to 5 each, and v20 to v39 start at 0.
      var supplies = Enumerable.Range(0, n).ToDictionary(i => "v" + i, i => i < n / 2 ? rnd.Next(0, 6) : 0);
      int total = supplies.Values.Sum();
      // The demand is split between v39 and v20, both of which had zero supply, so the supplies
      // sum to zero. With total 45, for example, v39 gets -22 and v20 gets -23.
      supplies["v" + (n - 1)] = -total / 2;
      supplies["v" + (n / 2)] = -(total - total / 2);

      var costs = Rules.Select(rule =>
      {
        var nsa = Solver(g, v => supplies[v], rule);
        nsa.Compute();
        Assert.Equal(ProblemTypeEnum.Optimal, nsa.ProblemType);
        // Flow is conserved at every vertex.
        foreach (string v in g.Vertices)
          Assert.Equal(supplies[v], g.OutEdges(v).Sum(nsa.ArcFlow) - g.InEdges(v).Sum(nsa.ArcFlow));
        // Optimal flows need not be unique, so only the cost is collected for comparison across
        // rules.
        return nsa.TotalCost;
      }).ToList();
      Assert.Single(costs.Distinct());
    }

    [Fact]
    public void InfeasibleProblemsAreReported()
    {
      // A single arc s to t with capacity 1.
      var g = Network(new Arc("s", "t", 1, 1));
      // s offers 2 and t demands 2, more than the arc's capacity of 1 can carry.
      var tooMuch = Solver(g, v => v == "s" ? 2 : -2, PivotTypeEnum.BlockSearch);
      tooMuch.Compute();
      Assert.Equal(ProblemTypeEnum.Infeasible, tooMuch.ProblemType);

      // GEQ needs the supplies to sum to at most zero.
      var surplus = Solver(g, v => v == "s" ? 2 : 0, PivotTypeEnum.BlockSearch);
      // Here the supplies sum to +2, because s offers 2 and t demands nothing.
      surplus.Compute();
      Assert.Equal(ProblemTypeEnum.Infeasible, surplus.ProblemType);
    }

    [Fact]
    public void NetworkSimplexEngineRanksADag()
    {
      // Arcs 1->2, 2->3, 1->3 and 1->4, 4->3 with weight 1 and length 1: the ranks 0, 1, 2 for
      // nodes 1, 2, 3 are forced, and node 4 can sit on rank 1 as well.
      var engine = new NetworkSimplexEngine();
      // Sizes the engine for 4 nodes and 5 arcs; the loops below use ids 1 to 4 and 1 to 5.
      engine.Initialise(4, 5);
      int[,] arcs = { { 1, 2 }, { 2, 3 }, { 1, 3 }, { 1, 4 }, { 4, 3 } };
      for (int k = 1; k <= 5; k++)
      {
        // Arc k is taken from row k-1 of the zero-based table.
        engine.AddArc(k, arcs[k - 1, 0], arcs[k - 1, 1]);
        engine.SetArcWeight(k, 1);
        engine.SetArcDelta(k, 1);
      }
      engine.Run();
      int[] ranks = Enumerable.Range(1, 4).Select(engine.GetNodeRank).ToArray();
      // Ranks are compared relative to node 1, so only the differences between ranks matter.
      int shift = ranks[0];
      Assert.Equal(new[] { 0, 1, 2, 1 }, ranks.Select(r => r - shift));
    }

    /// <summary>
    /// Numbers the edges from 1 in the order given, requires Run to report success, and returns the
    /// engine so its PaleCount can be read.
    /// </summary>
    static PlanarSubGraphEngine Planarize(int n, params (int, int)[] edges)
    {
      var engine = new PlanarSubGraphEngine();
      engine.Initialise(n, edges.Length);
      for (int k = 0; k < edges.Length; k++)
        engine.SetEdge(k + 1, edges[k].Item1, edges[k].Item2);
      Assert.True(engine.Run());
      return engine;
    }

    [Fact]
    public void PlanarSubGraphDropsOneEdgeOfK5AndK33AndNoneOfAPlanarGraph()
    {
      // K5 has 10 edges, but a planar graph on 5 vertices holds at most 3*5-6 = 9, and K3,3 has 9
      // edges against the bipartite limit of 2*6-4 = 8, so each loses exactly one edge. K4 is
      // planar and keeps all 6.
      var k5 = Planarize(5, (1, 2), (1, 3), (1, 4), (1, 5), (2, 3), (2, 4), (2, 5), (3, 4), (3, 5), (4, 5));
      Assert.Equal(1, k5.PaleCount);
      var k33 = Planarize(6, (1, 4), (1, 5), (1, 6), (2, 4), (2, 5), (2, 6), (3, 4), (3, 5), (3, 6));
      Assert.Equal(1, k33.PaleCount);
      var k4 = Planarize(4, (1, 2), (1, 3), (1, 4), (2, 3), (2, 4), (3, 4));
      Assert.Equal(0, k4.PaleCount);
    }
  }
}
