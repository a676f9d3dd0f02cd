/*
 * Checks the graph representations: directed, bidirectional, undirected and hybrid graphs, and a
 * vertex-and-edge-list graph, built directly or through their factories. It then covers predicates
 * used for bulk removal and the adaptor views laid over an existing graph: filtered, reversed,
 * undirected, augmented and per-component views. Each test builds a small graph whose vertices are
 * single-letter strings, often reusing the same edge objects, and checks the order in which edges
 * and vertices come back, degrees, removal events and the exceptions raised when a graph's rules
 * are broken. Vertices come back in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Graphs.Predicates;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Representations.Adaptors;
using i2.Notebook.NuGraphJ.Graphs.Representations.Factories;
using Xunit;

namespace NuGraphJ.Tests
{
  public class GraphTests
  {
    static Edge<string> E(string a, string b) { return new Edge<string>(a, b); }

    /// <summary>
    /// Adds one vertex per character, so "abc" gives a, b and c.
    /// </summary>
    static void AddVertices(IVertexMutableGraph<string, Edge<string>> g, string vertices)
    {
      foreach (char c in vertices) g.AddVertex(c.ToString());
    }

    [Fact]
    public void DGraphAddsReversesAndRemoves()
    {
      var g = new DGraph<string, Edge<string>>();
      AddVertices(g, "abc");
      Edge<string> ab = E("a", "b"), bc = E("b", "c"), cc = E("c", "c");
      // AddEdges returns the number of edges it added: 3 here, the loop cc included.
      Assert.Equal(3, g.AddEdges(new[] { ab, bc, cc }));
      // Adding an edge object that is already present returns false; it does not throw.
      Assert.False(g.AddEdge(ab));

      // Reversal flips the same object in place: ab now runs from b to a and is still in the
      // graph. In b's out edges it follows bc, which was there before.
      g.ReverseEdge(ab);
      Assert.False(g.AddEdge(ab));
      Assert.Equal("b", g.Source(ab));
      Assert.Equal(new[] { bc, ab }, g.OutEdges("b"));
      Assert.Empty(g.OutEdges("a"));
      g.ReverseEdge(cc);
      Assert.Equal("c", g.Source(cc));

      Edge<string> cb = E("c", "b");
      g.AddEdge(cb);
      var removed = new List<Edge<string>>();
      // From here on, each incident edge removed along with a vertex is recorded.
      g.EdgeRemoved += removed.Add;
      Assert.True(g.RemoveVertex("b"));
      // Removing b raises EdgeRemoved for its out edges bc and ab, in out-list order, and then for
      // its in edge cb.
      Assert.Equal(new[] { bc, ab, cb }, removed);
      Assert.Equal(new[] { cc }, g.Edges);
      Assert.Equal(1, g.EdgeCount);
      Assert.Equal(new[] { "a", "c" }, g.Vertices);
    }

    [Fact]
    public void DGraphRulesOnSelfLoopsAndParallelEdges()
    {
      // A graph from this factory accepts neither loops nor parallel edges.
      var g = new DGraphFactory<string, Edge<string>>(false).CreateGraph();
      AddVertices(g, "ab");
      Assert.Throws<SelfLoopsNotAllowedException>(() => g.AddEdge(E("a", "a")));
      g.AddEdge(E("a", "b"));
      Assert.Throws<ParallelEdgeNotAllowedException>(() => g.AddEdge(E("a", "b")));
      Edge<string> ba = E("b", "a");
      g.AddEdge(ba);
      // ba runs opposite to ab and is allowed, but reversing it would duplicate a->b.
      Assert.Throws<ParallelEdgeNotAllowedException>(() => g.ReverseEdge(ba));
      Assert.Throws<VertexNotFoundException>(() => g.AddEdge(E("a", "x")));
      Assert.Throws<VertexNotFoundException>(() => g.OutDegree("x"));
      // The failed adds left no trace: only ab and ba are counted.
      Assert.Equal(2, g.EdgeCount);
    }

    [Fact]
    public void BGraphKeepsInAndOutEdgesThroughReversal()
    {
      // This factory's graph also refuses both loops and parallel edges.
      var g = new BGraphFactory<string, Edge<string>>(false).CreateGraph();
      AddVertices(g, "abc");
      Edge<string> ab = E("a", "b"), cb = E("c", "b");
      g.AddEdges(new[] { ab, cb });
      Assert.Equal(2, g.InDegree("b"));

      // Reversal moves ab in both edge lists: it leaves b's in edges and joins b's out edges and
      // a's in edges.
      g.ReverseEdge(ab);
      Assert.False(g.AddEdge(ab));
      Assert.Equal(new[] { ab }, g.OutEdges("b"));
      Assert.Equal(new[] { ab }, g.InEdges("a"));
      Assert.Equal(new[] { cb }, g.InEdges("b"));
      // A new b->a object is refused because the reversed ab already joins that pair.
      Assert.Throws<ParallelEdgeNotAllowedException>(() => g.AddEdge(E("b", "a")));
      Assert.Throws<SelfLoopsNotAllowedException>(() => g.AddEdge(E("c", "c")));

      Assert.True(g.RemoveVertex("b"));
      Assert.Equal(0, g.EdgeCount);
      Assert.Equal(0, g.OutDegree("c"));
      Assert.Equal(0, g.InDegree("a"));
      // ToList forces the enumeration, so the missing-vertex exception is seen whether InEdges
      // throws at once or only when enumerated.
      Assert.Throws<VertexNotFoundException>(() => g.InEdges("b").ToList());
    }

    [Fact]
    public void UGraphCountsSelfLoopsTwiceAndRemovesIncidentEdges()
    {
      // Loops are allowed here, but parallel edges are not.
      var g = new UGraphFactory<string, Edge<string>>(true, false).CreateGraph();
      AddVertices(g, "abc");
      g.AddEdges(new[] { E("a", "b"), E("b", "c"), E("b", "b") });
      // The loop b-b counts at both of its ends, so b's degree is ab + bc + 2 = 4. The loop is
      // stored, and counted in EdgeCount, only once.
      Assert.Equal(4, g.UDegree("b"));
      Assert.Equal(3, g.EdgeCount);
      Assert.Equal(3, g.Edges.Count());
      // In an undirected graph b-a joins the same pair as a-b.
      Assert.Throws<ParallelEdgeNotAllowedException>(() => g.AddEdge(E("b", "a")));

      Assert.True(g.RemoveVertex("b"));
      Assert.Equal(0, g.EdgeCount);
      Assert.Equal(0, g.UDegree("a"));
      // Removing an absent vertex returns false, while adding an edge to one throws.
      Assert.False(g.RemoveVertex("b"));
      Assert.Throws<VertexNotFoundException>(() => g.AddEdge(E("a", "b")));
    }

    [Fact]
    public void HGraphServesTheMembersOfItsKindOnly()
    {
      // A hybrid graph built as directed answers directed queries and throws HybridGraphException
      // on undirected ones; the undirected one below does the reverse.
      var directed = new HGraphFactory<string, Edge<string>>(true).CreateGraph();
      AddVertices(directed, "ab");
      Edge<string> ab = E("a", "b");
      directed.AddEdge(ab);
      Assert.Equal(1, directed.InDegree("b"));
      directed.ReverseEdge(ab);
      Assert.Equal("b", directed.Source(ab));
      Assert.Throws<HybridGraphException>(() => directed.UDegree("a"));

      var undirected = new HGraphFactory<string, Edge<string>>(false).CreateGraph();
      AddVertices(undirected, "ab");
      undirected.AddEdge(E("a", "b"));
      Assert.Equal(1, undirected.UDegree("b"));
      Assert.Throws<HybridGraphException>(() => undirected.OutDegree("a"));
      Assert.True(undirected.RemoveVertex("a"));
      Assert.Equal(0, undirected.EdgeCount);

      var simple = new HGraphFactory<string, Edge<string>>(false, false, false).CreateGraph();
      AddVertices(simple, "ab");
      Assert.False(simple.AllowSelfLoops || simple.AllowParallelEdges);
      Assert.Throws<SelfLoopsNotAllowedException>(() => simple.AddEdge(E("a", "a")));
    }

    [Fact]
    public void VertexAndEdgeListGraphRemoveVertexRemovesItsEdgesWithEvents()
    {
      // Both removal handlers go on the same list, so the interleaving of edge and vertex events
      // can be checked.
      var g = new VertexAndEdgeListGraphFactory<string, Edge<string>>(true).CreateGraph();
      AddVertices(g, "abc");
      Edge<string> ab = E("a", "b"), bc = E("b", "c"), ca = E("c", "a");
      g.AddEdges(new[] { ab, bc, ca });
      var events = new List<string>();
      g.EdgeRemoved += e => events.Add(e.ToString());
      g.VertexRemoved += v => events.Add(v);

      Assert.True(g.RemoveVertex("b"));
      // The incident edges are reported before the vertex itself.
      Assert.Equal(new[] { "a->b", "b->c", "b" }, events);
      Assert.Equal(new[] { ca }, g.Edges);
      Assert.False(g.RemoveVertex("b"));
      Assert.True(g.RemoveEdge(ca));
      Assert.False(g.RemoveEdge(ca));
      // The failed second removals raised no events; only the first RemoveEdge added c->a.
      Assert.Equal(new[] { "a->b", "b->c", "b", "c->a" }, events);
    }

    [Fact]
    public void PredicatesSelectVerticesAndEdges()
    {
      var g = new BGraph<string, Edge<string>>();
      AddVertices(g, "abcd");
      g.AddEdges(new[] { E("a", "b"), E("b", "c"), E("c", "c"), E("a", "c") });
      Assert.True(new SinkVertexPredicate<string, Edge<string>>(g).Test("d"));
      // c's only out edge is its own loop, and that is enough to keep c from being a sink.
      Assert.False(new SinkVertexPredicate<string, Edge<string>>(g).Test("c"));
      // d is the only isolated vertex.
      Assert.Equal(1, g.RemoveVertexIf(new IsolatedVertexPredicate<string, Edge<string>>(g)));
      Assert.Equal(1, g.RemoveEdgeIf(new SelfEdgePredicate<string, Edge<string>>()));
      // Two edges touch a: a->b and a->c; only b->c is left after this.
      Assert.Equal(2, g.RemoveEdgeIf(new IncidentEdgePredicate<string, Edge<string>>("a")));
      Assert.Equal(1, g.EdgeCount);
      // Only b is a key in the dictionary, and it matches even though its value is 0.
      var inMap = new InDictionaryVertexPredicate<string, int>(new Dictionary<string, int> { { "b", 0 } });
      Assert.Equal(1, g.RemoveVertexIf(inMap));
      Assert.Equal(new[] { "a", "c" }, g.Vertices);
    }

    [Fact]
    public void AdaptorsFilterReverseAndUndirectABidirectionalGraph()
    {
      var g = new BGraph<string, Edge<string>>();
      AddVertices(g, "abc");
      Edge<string> ab = E("a", "b"), bc = E("b", "c"), ca = E("c", "a");
      g.AddEdges(new[] { ab, bc, ca });

      // Hiding c also hides bc and ca, so a keeps no in edges in the view.
      var filtered = new FilteredBidirectionalGraph<BGraph<string, Edge<string>>, string, Edge<string>>(g, v => v != "c", e => true);
      Assert.Equal(new[] { "a", "b" }, filtered.Vertices);
      Assert.Equal(new[] { ab }, filtered.OutEdges("a"));
      Assert.Equal(0, filtered.InDegree("a"));

      // The reversed view swaps the ends of each edge: ab's source is b, and ab counts as an in
      // edge of a. The edge count does not change.
      var reversed = new ReversedBidirectionalGraph<BGraph<string, Edge<string>>, string, Edge<string>>(g);
      Assert.Equal("b", reversed.Source(ab));
      Assert.Equal(new[] { ab }, reversed.InEdges("a"));
      Assert.Equal(3, reversed.EdgeCount);

      var undirected = new UndirectedBidirectionalGraph<BGraph<string, Edge<string>>, string, Edge<string>>(g);
      Assert.False(undirected.IsDirected);
      Assert.Equal(2, undirected.UDegree("a"));
      // a's undirected edges are its out edge ab followed by its in edge ca.
      Assert.Equal(new[] { ab, ca }, undirected.UEdges("a"));

      var edgeList = new BidirectionalEdgeListGraph<BGraph<string, Edge<string>>, string, Edge<string>>(g);
      Assert.True(edgeList.ContainsEdge(bc));
      Assert.Equal(3, edgeList.EdgeCount);

      var d = new DGraph<string, Edge<string>>();
      AddVertices(d, "abc");
      // The same three edge objects are added to a plain directed graph.
      d.AddEdges(new[] { ab, bc, ca });
      var bidirectional = new BidirectionalDirectedGraph<DGraph<string, Edge<string>>, string, Edge<string>>(d);
      Assert.Equal(new[] { ca }, bidirectional.InEdges("a"));
      // The two-argument form takes the target first: InEdges("b", "a") returns the edge a->b, and
      // the swapped call returns nothing.
      Assert.Equal(new[] { ab }, bidirectional.InEdges("b", "a"));
      Assert.Empty(bidirectional.InEdges("a", "b"));
    }

    [Fact]
    public void AugmentedGraphAddsToAFixedGraphAndRefusesToRemoveItsParts()
    {
      var g = new UGraph<string, Edge<string>>();
      AddVertices(g, "ab");
      Edge<string> ab = E("a", "b"), bx = E("b", "x");
      g.AddEdge(ab);
      var aug = new AugmentedUndirectedGraph<UGraph<string, Edge<string>>, string, Edge<string>>(g);
      // Adding bx brings in the new vertex x; ab is already in the base graph, so adding it
      // returns false.
      Assert.True(aug.AddEdge(bx));
      Assert.False(aug.AddEdge(ab));

      Assert.Equal(new[] { "a", "b", "x" }, aug.Vertices);
      Assert.Equal(new[] { ab, bx }, aug.Edges);
      // The degrees of a, b and x are 1, 2 and 1, counting both the base edge and the added edge.
      Assert.Equal(new[] { 1, 2, 1 }, aug.Vertices.Select(v => aug.UDegree(v)));
      Assert.Equal(new[] { bx }, aug.UEdges("x"));
      // Vertices and edges of the base graph can't be removed through the view; vertex x, which
      // the view added, can.
      Assert.Throws<InvalidVertexException>(() => aug.RemoveVertex("a"));
      Assert.Throws<InvalidEdgeException>(() => aug.RemoveEdge(ab));
      Assert.True(aug.RemoveVertex("x"));
      Assert.Equal(1, aug.EdgeCount);
      // The base graph itself never received bx, so b still has degree 1 there.
      Assert.Equal(1, g.UDegree("b"));
    }

    [Fact]
    public void FilteredViewsHideVerticesWithTheirEdges()
    {
      var u = new UGraph<string, Edge<string>>(true, true);
      AddVertices(u, "abc");
      Edge<string> ab = E("a", "b"), bc = E("b", "c"), cc = E("c", "c");
      u.AddEdges(new[] { ab, bc, cc, E("a", "c") });
      // Hiding a also hides a-b and a-c. c's degree of 3 is b-c plus the loop counted twice; the
      // unfiltered view below adds a-c and gives 4.
      var fu = new FilteredUndirectedGraph<UGraph<string, Edge<string>>, string, Edge<string>>(u, v => v != "a", e => true);
      Assert.Equal(new[] { bc, cc }, fu.Edges);
      Assert.Equal(3, fu.UDegree("c"));
      Assert.False(fu.ContainsEdge(ab));

      var d = new DGraph<string, Edge<string>>();
      AddVertices(d, "abc");
      d.AddEdges(new[] { E("a", "b"), E("a", "c"), E("b", "c") });
      // Only edges that end at c remain: a->c and b->c, so a has one visible out edge.
      var fd = new FilteredDirectedGraph<DGraph<string, Edge<string>>, string, Edge<string>>(d, v => true, e => e.Vertex2 == "c");
      Assert.Equal(1, fd.OutDegree("a"));
      Assert.Equal(2, fd.EdgeCount);
      var ud = new UndirectedEdgeListGraph<UGraph<string, Edge<string>>, string, Edge<string>>(u);
      Assert.Equal(4, ud.UDegree("c"));
    }

    [Fact]
    public void ComponentViewsShowOneComponentAtATimeLargestFirst()
    {
      var u = new UGraph<string, Edge<string>>();
      AddVertices(u, "fdeabc");
      u.AddEdges(new[] { E("d", "e"), E("a", "b"), E("b", "c") });
      // Components are numbered by size, largest first: {a,b,c} is 0, {d,e} is 1 and {f} is 2. The
      // view starts on component 0.
      var uc = new UndirectedComponentGraph<UGraph<string, Edge<string>>, string, Edge<string>>(u);
      Assert.Equal(3, uc.ComponentCount);
      Assert.Equal(new[] { "a", "b", "c" }, uc.Vertices);
      Assert.Equal(2, uc.EdgeCount);
      Assert.Equal(2, uc.VertexComponent("f"));
      // Changing CurrentComponent changes which vertices the view shows and contains.
      uc.CurrentComponent = 1;
      Assert.Equal(new[] { "d", "e" }, uc.Vertices);
      Assert.False(uc.ContainsVertex("a"));

      var d = new DGraph<string, Edge<string>>();
      AddVertices(d, "abcd");
      d.AddEdges(new[] { E("a", "b"), E("c", "b") });
      var dc = new DirectedComponentGraph<DGraph<string, Edge<string>>, string, Edge<string>>(d);
      // a->b<-c forms one component even though c cannot be reached from a, and d forms another,
      // so there are 2.
      Assert.Equal(2, dc.ComponentCount);
      Assert.Equal(new[] { "a", "b", "c" }, dc.Vertices);

      var b = new BGraph<string, Edge<string>>();
      AddVertices(b, "abcd");
      b.AddEdges(new[] { E("a", "b"), E("c", "b") });
      // The dictionary fixes the component numbers, so component 0 is {d} here. The last line lets
      // the view compute its own numbers, and d, in the smaller component, gets 1.
      var bc = new BidirectionalComponentGraph<BGraph<string, Edge<string>>, string, Edge<string>>(b, new Dictionary<string, int> { { "a", 1 }, { "b", 1 }, { "c", 1 }, { "d", 0 } });
      Assert.Equal(new[] { "d" }, bc.Vertices);
      bc.CurrentComponent = 1;
      Assert.Equal(2, bc.EdgeCount);
      Assert.Equal(2, bc.InDegree("b"));
      Assert.Equal(1, new BidirectionalComponentGraph<BGraph<string, Edge<string>>, string, Edge<string>>(b).VertexComponent("d"));
    }
  }
}
