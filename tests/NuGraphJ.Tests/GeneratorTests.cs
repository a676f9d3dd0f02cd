/*
 * Checks the random graph generators by running a generator's Compute into an empty graph and
 * counting what it leaves behind: vertices, edges, self-loops and distinct end pairs. Every
 * generator gets its vertices from one counter on the test instance and its edges from one
 * factory. Several tests also check which option combinations are refused at construction, and
 * that a second Compute on the same graph leaves the counts of a single run. Two cases run inside
 * a task with a 10-second wait, so a Compute that never returns fails the test instead of blocking
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using Xunit;

namespace NuGraphJ.Tests
{
  public class GeneratorTests
  {
    /// <summary>
    /// Counter behind NewVertex; it is never reset, so later generators in the same test get higher
    /// ids.
    /// </summary>
    int next;
    /// <summary>
    /// Returns the current counter value and then increments it, giving 0, 1, 2 and so on.
    /// </summary>
    int NewVertex() { return next++; }
    static Edge<int> NewEdge(int s, int t) { return new Edge<int>(s, t); }

    static int SelfLoops(IEdgeListGraph<int, Edge<int>> g)
    {
      return g.Edges.Count(e => e.Vertex1 == e.Vertex2);
    }

    // Distinct end pairs, unordered for an undirected graph.
    static int DistinctPairs(IEdgeListGraph<int, Edge<int>> g)
    {
      // An undirected edge is stored with its smaller end first, so (3,1) and (1,3) both count as
      // (1,3). The result equals EdgeCount exactly when no two edges join the same pair.
      return g.Edges.Select(e => g.IsDirected || e.Vertex1 < e.Vertex2 ? (e.Vertex1, e.Vertex2) : (e.Vertex2, e.Vertex1))
                    .Distinct().Count();
    }

    [Fact]
    public void ErdosRenyiAddsExactlyTheRequestedSimpleEdges()
    {
      var g = new UGraph<int, Edge<int>>(true, true);
      // 10 vertices can hold 10*9/2 = 45 simple undirected pairs, so 30 distinct ones are
      // possible.
      new ErdosRenyiGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(g, 10, 30, false, false, NewVertex, NewEdge, new Random(1)).Compute();
      Assert.Equal(10, g.VertexCount);
      Assert.Equal(30, g.EdgeCount);
      Assert.Equal(0, SelfLoops(g));
      Assert.Equal(30, DistinctPairs(g));
    }

    [Fact]
    public void GilbertWithProbabilityOneOrZeroGivesTheCompleteOrEmptyGraph()
    {
      var u = new UGraph<int, Edge<int>>();
      // With probability 1 every pair of the 6 vertices is joined: 6*5/2 = 15 edges.
      new GilbertGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(u, 6, 1.0, false, NewVertex, NewEdge, new Random(1)).Compute();
      Assert.Equal(15, u.EdgeCount);
      Assert.Equal(15, DistinctPairs(u));
      Assert.Equal(0, SelfLoops(u));

      var d = new BGraph<int, Edge<int>>();
      // Directed, with the flag set to true: 16 = 4*4, so each ordered pair gets an arc, the four
      // loops included.
      new GilbertGraphGenerator<BGraph<int, Edge<int>>, int, Edge<int>>(d, 4, 1.0, true, NewVertex, NewEdge, new Random(1)).Compute();
      Assert.Equal(16, d.EdgeCount);

      // The same graph is reused with probability 0, and the test expects it to hold only this
      // run's 4 vertices and no edges afterwards.
      new GilbertGraphGenerator<BGraph<int, Edge<int>>, int, Edge<int>>(d, 4, 0.0, true, NewVertex, NewEdge, new Random(1)).Compute();
      Assert.Equal(4, d.VertexCount);
      Assert.Equal(0, d.EdgeCount);
    }

    [Fact]
    public void BarabasiAlbertGivesEachVertexItsEdgeEnds()
    {
      var g = new UGraph<int, Edge<int>>(true, true);
      // 20 vertices that bring 2 edge ends each give 20*2 = 40 edges when nothing is rejected.
      new BarabasiAlbertGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(g, 20, 2, true, true, NewVertex, NewEdge, new Random(3)).Compute();
      Assert.Equal(20, g.VertexCount);
      Assert.Equal(40, g.EdgeCount);

      // Without loops and parallel edges the rejected draws are dropped: the first one is always
      // the loop on vertex 0.
      var simple = new UGraph<int, Edge<int>>(true, true);
      new BarabasiAlbertGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(simple, 20, 2, false, false, NewVertex, NewEdge, new Random(3)).Compute();
      // Because the first draw is always rejected, at most 39 of the 40 edges can remain.
      Assert.InRange(simple.EdgeCount, 1, 39);
      Assert.Equal(0, SelfLoops(simple));
      Assert.Equal(simple.EdgeCount, DistinctPairs(simple));

      var directed = new BGraph<int, Edge<int>>();
      Assert.Throws<NotImplementedException>(() =>
        new BarabasiAlbertGraphGenerator<BGraph<int, Edge<int>>, int, Edge<int>>(directed, 5, 1, false, false, NewVertex, NewEdge, new Random(3)).Compute());
    }

    [Fact]
    public void WattsStrogatzKeepsTheRingDegreeWithoutLoopsOrParallelEdges()
    {
      var g = new UGraph<int, Edge<int>>(false, true);
      // A ring of 20 vertices with semi-degree 2 links each vertex to two neighbours on each side:
      // 20*2 = 40 edges. Rewiring keeps that count.
      new WattsBetaSmallWorldGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(g, 20, 2, 0.3, false, NewVertex, NewEdge, new Random(5)).Compute();
      Assert.Equal(20, g.VertexCount);
      Assert.Equal(40, g.EdgeCount);
      Assert.Equal(0, SelfLoops(g));
      Assert.Equal(40, DistinctPairs(g));
      // Some edge was rewired away from the ring.
      Assert.Contains(g.Edges, e => Math.Min(Math.Abs(e.Vertex1 - e.Vertex2), 20 - Math.Abs(e.Vertex1 - e.Vertex2)) > 2);

      // Beta 1.0 is refused by the constructor, before Compute is ever called.
      Assert.Throws<ArgumentOutOfRangeException>(() =>
        new WattsBetaSmallWorldGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(g, 20, 2, 1.0, false, NewVertex, NewEdge, new Random(5)));

      // With five vertices and semi-degree two every other vertex is a ring neighbour, so no link
      // can be rewired and the ring stays as it is.
      var ring = new UGraph<int, Edge<int>>(false, true);
      // Compute runs on a task so the wait below can bound it to 10 seconds.
      var task = Task.Run(() => new WattsBetaSmallWorldGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(ring, 5, 2, 0.5, false, NewVertex, NewEdge, new Random(5)).Compute());
      Assert.True(task.Wait(TimeSpan.FromSeconds(10)), "the generator never returned");
      // 5*2 = 10 ring edges, which is every one of the 5*4/2 = 10 pairs, so there is no unused
      // pair for a link to move to.
      Assert.Equal(10, ring.EdgeCount);
    }

    [Fact]
    public void RmatDrawsTheRequestedEdgesAndTheirReverses()
    {
      var g = new BGraph<int, Edge<int>>();
      // 16 vertices and 30 drawn edges; the four quadrant probabilities 0.45, 0.15, 0.15 and 0.25
      // sum to 1.
      var generator = new RmatGraphGenerator<BGraph<int, Edge<int>>, int, Edge<int>>(g, 16, 30, 0.45, 0.15, 0.15, 0.25,
        false, false, true, true, NewVertex, NewEdge, new Random(7));
      // A second Compute of the same generator gives as valid a graph as the first.
      for (int run = 0; run < 2; run++)
      {
        // Compute runs twice on the same generator and graph, and the expected counts are those of
        // a single run.
        generator.Compute();
        Assert.Equal(16, g.VertexCount);
        // 60 = the 30 drawn arcs plus one reverse for each.
        Assert.Equal(60, g.EdgeCount);
        Assert.Equal(0, SelfLoops(g));
        Assert.Equal(60, DistinctPairs(g));
        // For every arc u->v, there is also an arc v->u among v's out edges.
        Assert.All(g.Edges, e => Assert.Contains(g.OutEdges(e.Vertex2), r => r.Vertex2 == e.Vertex1));
      }

      // With loops allowed, a drawn loop is its own reverse and is stored once.
      var loops = new BGraph<int, Edge<int>>(true, false);
      new RmatGraphGenerator<BGraph<int, Edge<int>>, int, Edge<int>>(loops, 16, 30, 0.45, 0.15, 0.15, 0.25,
        true, false, true, true, NewVertex, NewEdge, new Random(7)).Compute();
      // With this seed at least one drawn arc is a loop.
      Assert.InRange(SelfLoops(loops), 1, 30);
      // A loop is counted once instead of twice, so the total is 60 less the number of loops.
      Assert.Equal(60 - SelfLoops(loops), loops.EdgeCount);
      Assert.Equal(loops.EdgeCount, DistinctPairs(loops));
    }

    [Fact]
    public void GeneratorsRejectRulesTheGraphCannotHold()
    {
      // The graph allows neither loops nor parallel edges, so each generator below that asks for
      // one of them must throw at construction.
      var g = new UGraph<int, Edge<int>>(false, false);
      Assert.Throws<InvalidGraphTypeException>(() =>
        new ErdosRenyiGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(g, 5, 3, true, false, NewVertex, NewEdge, new Random(1)));
      Assert.Throws<InvalidGraphTypeException>(() =>
        new ErdosRenyiGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(g, 5, 3, false, true, NewVertex, NewEdge, new Random(1)));

      // One vertex without loops has no pair to draw an edge on.
      var task = Task.Run(() => Assert.Throws<InvalidOperationException>(() =>
        new ErdosRenyiGraphGenerator<UGraph<int, Edge<int>>, int, Edge<int>>(g, 1, 1, false, false, NewVertex, NewEdge, new Random(1)).Compute()));
      // If Compute throws a different exception, the failed Assert.Throws inside the task surfaces
      // through Wait. If Compute never returns, Wait returns false after 10 seconds.
      Assert.True(task.Wait(TimeSpan.FromSeconds(10)), "the generator never returned");
    }
  }
}
