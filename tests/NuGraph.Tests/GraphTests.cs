/*
 * Checks the graph types and adaptor views by building small graphs of string vertices joined by
 * Edge<string>, then asserting on the edges, degrees, counts, events and exceptions they report.
 * Sequence assertions compare in order, so they also pin the order in which each graph or view
 * lists its vertices and edges. The helpers are shared across tests: E makes edges, Triangle gives
 * a fresh bidirectional graph for each test, and Names turns an edge sequence into a string using
 * the ends each edge was built with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraph;
using i2.Notebook.NuGraph.Exceptions;
using i2.Notebook.NuGraph.Predicates;
using i2.Notebook.NuGraph.Representations;
using i2.Notebook.NuGraph.Representations.Adaptors;
using Xunit;

namespace NuGraph.Tests
{
  public class GraphTests
  {
    /// <summary>
    /// The first argument becomes Vertex1 and the second Vertex2, and a plain AddEdge runs the edge
    /// from Vertex1 to Vertex2.
    /// </summary>
    static Edge<string> E(string a, string b) { return new Edge<string>(a, b); }

    [Fact]
    public void HybridGraphWorksInBothModesAndRejectsTheOtherModesMembers()
    {
      // With true as the first argument the graph answers the directed members, and with false
      // (below) it answers the undirected ones; a member of the other mode throws
      // HybridGraphException.
      var d = new HybridGraph<string, Edge<string>>(true, true);
      d.AddVertex("a"); d.AddVertex("b");
      var ab = E("a", "b");
      Assert.True(d.AddEdge(ab));
      Assert.Equal(new[] { ab }, d.OutEdges("a"));
      Assert.Equal(new[] { ab }, d.InEdges("b"));
      // a has no in-edges because ab runs from a into b.
      Assert.Empty(d.InEdges("a"));
      Assert.Throws<HybridGraphException>(() => d.UEdges("a"));

      var u = new HybridGraph<string, Edge<string>>(false, true);
      u.AddVertex("a"); u.AddVertex("b");
      u.AddEdge(ab);
      // In undirected mode ab is also listed at its second end b, yet EdgeCount below still counts
      // it once.
      Assert.Equal(new[] { ab }, u.UEdges("b"));
      Assert.Equal(1, u.EdgeCount);
      Assert.Throws<HybridGraphException>(() => u.OutEdges("a"));
    }

    [Fact]
    public void HGraphWorksInBothModesAndRejectsTheOtherModesMembers()
    {
      var d = new HGraph<string, Edge<string>>(true);
      d.AddVertex("a"); d.AddVertex("b");
      var ab = E("a", "b");
      d.AddEdge(ab);
      // Reversing swaps source and target in place, so the same edge object now leaves b and
      // enters a.
      d.ReverseEdge(ab);
      Assert.Equal("b", d.Source(ab));
      Assert.Equal(new[] { ab }, d.OutEdges("b"));
      Assert.Equal(new[] { ab }, d.InEdges("a"));
      Assert.Throws<HybridGraphException>(() => d.UDegree("a"));

      var u = new HGraph<string, Edge<string>>(false);
      u.AddVertex("a");
      u.AddEdge(E("a", "a"));
      // A self-loop touches its vertex at both ends, so one loop gives an undirected degree of 2.
      Assert.Equal(2, u.UDegree("a"));
      Assert.Throws<HybridGraphException>(() => u.InDegree("a"));
    }

    [Fact]
    public void BidirectionalGraphRemovingAVertexRemovesItsEdges()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      foreach (var v in new[] { "a", "b", "c" }) g.AddVertex(v);
      var ab = E("a", "b"); var bc = E("b", "c"); var bb = E("b", "b"); var ca = E("c", "a");
      g.AddEdges(new[] { ab, bc, bb, ca });
      // Adding a vertex that is already there keeps its in-edges.
      g.AddVertex("b");
      // Both in-edges of b, ab and the loop bb, are listed in the order they were added.
      Assert.Equal(new[] { ab, bb }, g.InEdges("b"));
      var removed = new List<Edge<string>>();
      // The handler is attached after the edges are added, so only removals caused by RemoveVertex
      // are recorded.
      g.EdgeRemoved += e => removed.Add(e);

      g.RemoveVertex("b");

      Assert.Equal(new[] { ca }, g.Edges);
      // Removing b drops ab, bc and bb, and the loop is reported once, which gives three events;
      // only ca is left.
      Assert.Equal(3, removed.Count);
      Assert.Empty(g.OutEdges("a"));
      Assert.Equal(new[] { ca }, g.InEdges("a"));
      // c keeps only its out-edge ca, since its in-edge bc went with b.
      Assert.Equal(1, g.Degree("c"));
    }

    [Fact]
    public void DirectedAndUndirectedGraphsApplyTheParallelEdgeAndSelfLoopRules()
    {
      // Built with both flags false, this graph rejects parallel edges and self-loops, as the
      // throws below show.
      var d = new DirectedGraph<string, Edge<string>>(false, false);
      d.AddVertex("a"); d.AddVertex("b");
      var ab = E("a", "b");
      Assert.True(d.AddEdge(ab));
      // Adding the same edge object again returns false, while a new object with the same ends is
      // a parallel edge and throws.
      Assert.False(d.AddEdge(ab));
      Assert.Throws<ParallelEdgeNotAllowedException>(() => d.AddEdge(E("a", "b")));
      // In a directed graph the opposite direction is not parallel, so b to a is accepted.
      Assert.True(d.AddEdge(E("b", "a")));
      Assert.Throws<SelfLoopsNotAllowedException>(() => d.AddEdge(E("a", "a")));
      // z was never added, so an edge to it throws rather than adding the vertex.
      Assert.Throws<VertexNotFoundException>(() => d.AddEdge(E("a", "z")));
      // Reversing ab would make it run from b to a, parallel to the edge just added.
      Assert.Throws<ParallelEdgeNotAllowedException>(() => d.ReverseEdge(ab));

      var b = new BidirectionalGraph<string, Edge<string>>(false, false);
      b.AddVertex("a"); b.AddVertex("b");
      b.AddEdges(new[] { ab, E("b", "a") });
      Assert.Throws<ParallelEdgeNotAllowedException>(() => b.ReverseEdge(ab));
      // The rejected reversal leaves ab where it was, still an in-edge of b.
      Assert.Equal(new[] { ab }, b.InEdges("b"));

      var u = new UGraph<string, Edge<string>>(false);
      u.AddVertex("a"); u.AddVertex("b");
      u.AddEdge(ab);
      // In an undirected graph, b to a joins the same pair as ab and counts as parallel.
      Assert.Throws<ParallelEdgeNotAllowedException>(() => u.AddEdge(E("b", "a")));
      Assert.Throws<SelfLoopsNotAllowedException>(() => u.AddEdge(E("a", "a")));
    }

    [Fact]
    public void ReversedEdgesRunFromVertex2ToVertex1()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      g.AddVertex("a"); g.AddVertex("b");
      var e = E("a", "b");
      // The true argument adds e reversed, so it runs from Vertex2 b to Vertex1 a.
      g.AddEdge(e, true);
      Assert.False(g.AddEdge(e));
      Assert.Equal("b", g.Source(e));
      Assert.Equal("a", g.Target(e));
      // The two-argument OutEdges keeps only edges that run from the first vertex to the second.
      Assert.Equal(new[] { e }, g.OutEdges("b", "a"));
      Assert.Empty(g.OutEdges("a", "b"));
      // Reversing an edge that was added reversed brings it back to a to b.
      g.ReverseEdge(e);
      Assert.Equal("a", g.Source(e));
      Assert.Equal(new[] { e }, g.InEdges("b"));
      Assert.Empty(g.InEdges("a"));
    }

    [Fact]
    public void UGraphRemovingAVertexRemovesItsEdgesFromTheNeighbours()
    {
      // This graph accepts the self-loop bb added below.
      var g = new UGraph<string, Edge<string>>(true, true);
      foreach (var v in new[] { "a", "b", "c" }) g.AddVertex(v);
      var ab = E("a", "b"); var bc = E("b", "c"); var bb = E("b", "b");
      g.AddEdges(new[] { ab, bc, bb });
      // b has ab and bc once each plus the loop bb counted twice: 1 + 1 + 2 = 4.
      Assert.Equal(4, g.UDegree("b"));
      Assert.Equal(new[] { ab }, g.UEdges("b", "a"));
      // Removing b takes all three edges with it, including their entries at the neighbours a and
      // c.
      g.RemoveVertex("b");
      Assert.Equal(0, g.EdgeCount);
      Assert.Empty(g.UEdges("a"));
      Assert.Empty(g.UEdges("c"));
    }

    // a -> b -> c, c -> a, b -> b
    static BidirectionalGraph<string, Edge<string>> Triangle()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      foreach (var v in new[] { "a", "b", "c" }) g.AddVertex(v);
      // Each call builds a new graph, so tests that reverse edges or add vertices on it don't
      // affect one another.
      g.AddEdges(new[] { E("a", "b"), E("b", "c"), E("c", "a"), E("b", "b") });
      return g;
    }

    static string Names(IEnumerable<Edge<string>> edges)
    {
      // Edges are named by Vertex1 and Vertex2, not by Source and Target, so a reversed edge keeps
      // its name.
      return string.Join(" ", edges.Select(e => e.Vertex1 + e.Vertex2));
    }

    [Fact]
    public void FilteredViewsHideVerticesAndEdgesThatFailThePredicates()
    {
      var g = Triangle();
      // The vertex predicate hides c, and with it bc and ca; null is passed for the edge
      // predicate, and ab and bb still show.
      var noC = new FilteredBidirectionalGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, v => v != "c", null);
      Assert.Equal(new[] { "a", "b" }, noC.Vertices);
      Assert.Equal("ab bb", Names(noC.Edges));
      // a's only in-edge, ca, is hidden along with c, so its in-degree is 0.
      Assert.Equal(0, noC.InDegree("a"));

      // The edge predicate drops the loop bb, which leaves 3 of the 4 edges and only bc out of b.
      var noLoops = new FilteredDirectedGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, e => e.Vertex1 != e.Vertex2);
      Assert.Equal(3, noLoops.EdgeCount);
      Assert.Equal("bc", Names(noLoops.OutEdges("b")));

      // Only edges whose Vertex1 is b pass: bc and bb.
      var list = new FilteredVertexAndEdgeListGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, e => e.Vertex1 == "b");
      Assert.Equal("bc bb", Names(list.Edges));

      var u = new UGraph<string, Edge<string>>(true, true);
      foreach (var v in new[] { "a", "b", "c" }) u.AddVertex(v);
      u.AddEdges(new[] { E("a", "b"), E("b", "c"), E("b", "b") });
      var fu = new FilteredUndirectedGraph<UGraph<string, Edge<string>>, string, Edge<string>>(u, v => v != "a", null);
      // With a hidden, b keeps bc (1) and the loop bb (2) for a degree of 3, and the view holds 2
      // edges.
      Assert.Equal(3, fu.UDegree("b"));
      Assert.Equal("bc bb", Names(fu.UEdges("b")));
      Assert.Equal(2, fu.EdgeCount);
    }

    [Fact]
    public void ReversedAndUndirectedViewsOfABidirectionalGraph()
    {
      var g = Triangle();
      var r = new ReversedBidirectionalGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g);
      var ab = g.OutEdges("a").Single();
      // The reversed view swaps each edge's ends, so ab starts at b, b to a finds ab, and the
      // in-edges of c are c's out-edges in g.
      Assert.Equal("b", r.Source(ab));
      Assert.Equal("ab", Names(r.OutEdges("b", "a")));
      Assert.Equal("ca", Names(r.InEdges("c")));

      var u = new UndirectedBidirectionalGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g);
      Assert.False(u.IsDirected);
      // Ignoring direction, b has ab, bc and the loop counted twice: 4. The listing gives b's
      // out-edges bc and bb first, then its in-edge ab, with the loop listed only once.
      Assert.Equal(4, u.UDegree("b"));
      Assert.Equal("bc bb ab", Names(u.UEdges("b")));
      // The undirected view counts the same 4 edges as g.
      Assert.Equal(4, u.EdgeCount);
    }

    [Fact]
    public void BidirectionalViewOfADirectedGraphFindsInEdges()
    {
      var d = new DirectedGraph<string, Edge<string>>();
      foreach (var v in new[] { "a", "b", "c" }) d.AddVertex(v);
      d.AddEdges(new[] { E("a", "c"), E("b", "c"), E("c", "a") });
      var b = new BidirectionalDirectedGraph<DirectedGraph<string, Edge<string>>, string, Edge<string>>(d);
      // The view finds the in-edges of c, ac and bc, over a graph that stores only out-edges; c's
      // degree is 2 in plus 1 out, which is 3.
      Assert.Equal("ac bc", Names(b.InEdges("c")));
      Assert.Equal(3, b.Degree("c"));
      Assert.Equal("bc", Names(b.InEdges("c", "b")));
      Assert.Equal(3, b.EdgeCount);
    }

    [Fact]
    public void EdgeListViewsListEachEdgeOnce()
    {
      var g = Triangle();
      var d = new DirectedEdgeListGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g);
      // The edges come out vertex by vertex in out-edge order: a gives ab, b gives bc and bb, and
      // c gives ca.
      Assert.Equal("ab bc bb ca", Names(d.Edges));
      var b = new BidirectionalEdgeListGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g);
      Assert.Equal("ab", Names(b.InEdges("b", "a")));
      var ug = new UndirectedBidirectionalGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g);
      var u = new UndirectedEdgeListGraph<UndirectedBidirectionalGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>, string, Edge<string>>(ug);
      // Each edge is counted once, even though the undirected view lists a non-loop edge at both
      // of its ends.
      Assert.Equal(4, u.EdgeCount);
      Assert.True(u.ContainsEdge(g.OutEdges("c").Single()));
    }

    [Fact]
    public void AugmentedGraphAddsEdgesWithoutChangingTheVisitedGraph()
    {
      var g = new UGraph<string, Edge<string>>();
      g.AddVertex("a"); g.AddVertex("b"); g.AddVertex("c");
      var ab = E("a", "b");
      g.AddEdge(ab);
      var bd = E("b", "d");
      // bd names d, which g lacks, so the view adds d as an augmentation vertex while g keeps only
      // a, b and c.
      var aug = new AugmentedUndirectedGraph<UGraph<string, Edge<string>>, string, Edge<string>>(g, bd);
      Assert.Equal(new[] { "a", "b", "c", "d" }, aug.Vertices);
      Assert.Equal(new[] { "d" }, aug.AugmentationVertices);
      Assert.Equal("ab bd", Names(aug.UEdges("b")));
      // a has ab, c gains nothing, and d has only bd.
      Assert.Equal(1, aug.UDegree("a"));
      Assert.Equal(0, aug.UDegree("c"));
      Assert.Equal(1, aug.UDegree("d"));
      Assert.Equal(2, aug.EdgeCount);
      // ab is already in g, so adding it returns false.
      Assert.False(aug.AddEdge(ab));
      // g still holds its single edge, because bd lives only in the view.
      Assert.Equal(1, g.EdgeCount);
      // Removing an edge of the visited graph through the view throws.
      Assert.Throws<InvalidEdgeException>(() => aug.RemoveEdge(ab));
    }

    [Fact]
    public void BidirectionalMatrixGraphHoldsOneEdgePerDirection()
    {
      // This is a matrix graph on vertices 0, 1 and 2, set up so that it takes at most one edge
      // per direction between two vertices and no self-loops.
      var g = new BidirectionalMatrixGraph<Edge<int>>(3, false);
      var e01 = new Edge<int>(0, 1);
      Assert.True(g.AddEdge(e01));
      Assert.True(g.AddEdge(new Edge<int>(1, 0)));
      Assert.Throws<ParallelEdgeNotAllowedException>(() => g.AddEdge(new Edge<int>(0, 1)));
      Assert.Throws<SelfLoopsNotAllowedException>(() => g.AddEdge(new Edge<int>(2, 2)));
      // 3 lies outside the range 0 to 2.
      Assert.Throws<VertexNotFoundException>(() => g.AddEdge(new Edge<int>(0, 3)));
      Assert.Throws<ParallelEdgeNotAllowedException>(() => g.ReverseEdge(e01));
      Assert.Equal(new[] { e01 }, g.InEdges(1, 0));
      // Vertex 0 has the out-edge 0 to 1 and the in-edge 1 to 0, which gives a degree of 2.
      Assert.Equal(2, g.Degree(0));
      Assert.True(g.RemoveEdge(e01));
      // Removing 0 to 1 leaves vertex 1 with no in-edges and the graph with only the edge 1 to 0.
      Assert.Equal(0, g.InDegree(1));
      Assert.Equal(1, g.EdgeCount);
    }

    [Fact]
    public void SparseMatrixGraphsCopyAGraph()
    {
      var u = new UGraph<string, Edge<string>>(true, true);
      foreach (var v in new[] { "a", "b", "c" }) u.AddVertex(v);
      u.AddEdges(new[] { E("a", "b"), E("b", "c"), E("b", "b") });
      // FromGraph copies u, and b's degree of 4 again counts the loop twice.
      var us = UndirectedSparseMatrixGraph<string, Edge<string>>.FromGraph(u);
      Assert.Equal(3, us.EdgeCount);
      Assert.Equal(4, us.UDegree("b"));
      Assert.Equal("ab", Names(us.UEdges("b", "a")));
      Assert.Equal("bc", Names(us.UEdges("c")));

      var g = Triangle();
      // ab now runs from b to a, and the copy keeps that direction.
      g.ReverseEdge(g.OutEdges("a").Single());
      var bs = BidirectionalSparseMatrixGraph<string, Edge<string>>.FromGraph(g);
      Assert.Equal(new[] { "a", "b", "c" }, bs.Vertices);
      Assert.Equal(4, bs.EdgeCount);
      // b's out-edges are bc, bb and the reversed ab, which Names still calls ab.
      Assert.Equal("bc bb ab", Names(bs.OutEdges("b")));
      Assert.Equal("ab ca", Names(bs.InEdges("a")));
      Assert.Equal("ab", Names(bs.InEdges("a", "b")));
      Assert.Equal("b", bs.Source(bs.InEdges("a").First()));
      // b has the out-edges bc, bb and ab plus the in-edge bb: 3 + 1 = 4.
      Assert.Equal(4, bs.Degree("b"));
    }

    [Fact]
    public void VertexAndEdgeListGraphRemovesAVertexWithItsEdgesAndRaisesEvents()
    {
      var g = new VertexAndEdgeListGraph<string, Edge<string>>(true);
      foreach (var v in new[] { "a", "b", "c" }) g.AddVertex(v);
      var ab = E("a", "b"); var bc = E("b", "c"); var ca = E("c", "a");
      g.AddEdges(new[] { ab, bc, ca });
      var removed = new List<string>();
      g.EdgeRemoved += e => removed.Add(e.Vertex1 + e.Vertex2);
      g.VertexRemoved += v => removed.Add(v);

      // Removing b raises EdgeRemoved for ab and then bc before VertexRemoved for b; a second
      // removal returns false.
      Assert.True(g.RemoveVertex("b"));
      Assert.False(g.RemoveVertex("b"));
      Assert.Equal(new[] { "ab", "bc", "b" }, removed);
      Assert.Equal(new[] { ca }, g.Edges);
      Assert.True(g.RemoveEdge(ca));
      // Removing an edge directly raises EdgeRemoved as well.
      Assert.Equal("ca", removed.Last());
    }

    [Fact]
    public void PredicatesTestVerticesAndEdges()
    {
      var g = Triangle();
      g.AddVertex("d"); g.AddVertex("e");
      var ce = E("c", "e");
      g.AddEdge(ce);
      var ab = g.OutEdges("a").Single();
      // d has no edges, while e has the in-edge ce, so e is not isolated.
      Assert.True(new IsolatedVertexPredicate<string, Edge<string>>(g).Test("d"));
      Assert.False(new IsolatedVertexPredicate<string, Edge<string>>(g).Test("e"));
      // e has no out-edges, so it is a sink; a has the out-edge ab, so it is not.
      Assert.True(new SinkVertexPredicate<string, Edge<string>>(g).Test("e"));
      Assert.False(new SinkVertexPredicate<string, Edge<string>>(g).Test("a"));
      // Only bb has the same vertex at both ends.
      Assert.Equal("bb", Names(g.Edges.Where(new SelfEdgePredicate<string, Edge<string>>().Test)));

      var residual = new Dictionary<Edge<string>, double> { { ab, 0 }, { ce, 2 } };
      var reverse = new Dictionary<Edge<string>, Edge<string>> { { ab, ce }, { ce, ab } };
      // ce, with a residual of 2, passes; ab, with 0, is dropped.
      Assert.Equal(new[] { ce }, new[] { ab, ce }.Where(new ResidualEdgePredicate<string, Edge<string>>(residual).Test).ToArray());
      // ab's own residual is 0, so the true result comes from its reverse ce, which has 2.
      Assert.True(new ReversedResidualEdgePredicate<string, Edge<string>>(residual, reverse).Test(ab));
      // KeepAllPredicate passes anything, even null.
      Assert.True(new KeepAllPredicate<string>().Test(null));
    }

    [Fact]
    public void ComponentViewsShowOneComponentAtATimeLargestFirst()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      foreach (var v in new[] { "f", "d", "e", "a", "b", "c" }) g.AddVertex(v);
      // Direction is ignored when grouping: a, b and c form one component through ab and cb, d and
      // e form another, and f forms a third.
      g.AddEdges(new[] { E("d", "e"), E("a", "b"), E("c", "b") });
      var directed = new DirectedComponentGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g);
      var bidirectional = new BidirectionalComponentGraph<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g);
      foreach (var view in new ComponentAdaptorGraphBase<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>[] { directed, bidirectional })
      {
        // Component 0, the one shown first, is the largest (a, b, c); component 1 is d and e, and
        // f falls in component 2.
        Assert.Equal(3, view.ComponentCount);
        Assert.Equal(new[] { "a", "b", "c" }, view.Vertices);
        Assert.Equal("ab cb", Names(view.Edges));
        view.CurrentComponent = 1;
        Assert.Equal(new[] { "d", "e" }, view.Vertices);
        // Only vertices of the current component are contained.
        Assert.False(view.ContainsVertex("a"));
        Assert.Equal(2, view.VertexComponent("f"));
      }
      Assert.Equal("cb", Names(bidirectional.InEdges("b", "c")));

      var u = new UGraph<string, Edge<string>>();
      foreach (var v in new[] { "x", "a", "b", "c" }) u.AddVertex(v);
      u.AddEdges(new[] { E("a", "b"), E("b", "c") });
      var uc = new UndirectedComponentGraph<UGraph<string, Edge<string>>, string, Edge<string>>(u);
      // x on its own and the chain a, b, c make two components; the larger one comes first with
      // its 2 edges, and x, in component 1, has none.
      Assert.Equal(2, uc.ComponentCount);
      Assert.Equal(2, uc.EdgeCount);
      Assert.Equal(new[] { "a", "b", "c" }, uc.Vertices);
      uc.CurrentComponent = 1;
      Assert.Equal(new[] { "x" }, uc.Vertices);
      Assert.Equal(0, uc.EdgeCount);
    }
  }
}
