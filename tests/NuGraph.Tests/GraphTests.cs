using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraph;
using i2.Notebook.NuGraph.Exceptions;
using i2.Notebook.NuGraph.Representations;
using Xunit;

namespace NuGraph.Tests
{
  public class GraphTests
  {
    static Edge<string> E(string a, string b) { return new Edge<string>(a, b); }

    [Fact]
    public void HybridGraphWorksInBothModesAndRejectsTheOtherModesMembers()
    {
      var d = new HybridGraph<string, Edge<string>>(true, true);
      d.AddVertex("a"); d.AddVertex("b");
      var ab = E("a", "b");
      Assert.True(d.AddEdge(ab));
      Assert.Equal(new[] { ab }, d.OutEdges("a"));
      Assert.Equal(new[] { ab }, d.InEdges("b"));
      Assert.Empty(d.InEdges("a"));
      Assert.Throws<HybridGraphException>(() => d.UEdges("a"));

      var u = new HybridGraph<string, Edge<string>>(false, true);
      u.AddVertex("a"); u.AddVertex("b");
      u.AddEdge(ab);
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
      d.ReverseEdge(ab);
      Assert.Equal("b", d.Source(ab));
      Assert.Equal(new[] { ab }, d.OutEdges("b"));
      Assert.Equal(new[] { ab }, d.InEdges("a"));
      Assert.Throws<HybridGraphException>(() => d.UDegree("a"));

      var u = new HGraph<string, Edge<string>>(false);
      u.AddVertex("a");
      u.AddEdge(E("a", "a"));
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
      var removed = new List<Edge<string>>();
      g.EdgeRemoved += e => removed.Add(e);

      g.RemoveVertex("b");

      Assert.Equal(new[] { ca }, g.Edges);
      Assert.Equal(3, removed.Count);
      Assert.Empty(g.OutEdges("a"));
      Assert.Equal(new[] { ca }, g.InEdges("a"));
      Assert.Equal(1, g.Degree("c"));
    }

    [Fact]
    public void DirectedAndUndirectedGraphsApplyTheParallelEdgeAndSelfLoopRules()
    {
      var d = new DirectedGraph<string, Edge<string>>(false, false);
      d.AddVertex("a"); d.AddVertex("b");
      var ab = E("a", "b");
      Assert.True(d.AddEdge(ab));
      Assert.False(d.AddEdge(ab));
      Assert.Throws<ParallelEdgeNotAllowedException>(() => d.AddEdge(E("a", "b")));
      Assert.True(d.AddEdge(E("b", "a")));
      Assert.Throws<SelfLoopsNotAllowedException>(() => d.AddEdge(E("a", "a")));
      Assert.Throws<VertexNotFoundException>(() => d.AddEdge(E("a", "z")));
      Assert.Throws<ParallelEdgeNotAllowedException>(() => d.ReverseEdge(ab));

      var u = new UGraph<string, Edge<string>>(false);
      u.AddVertex("a"); u.AddVertex("b");
      u.AddEdge(ab);
      Assert.Throws<ParallelEdgeNotAllowedException>(() => u.AddEdge(E("b", "a")));
      Assert.Throws<SelfLoopsNotAllowedException>(() => u.AddEdge(E("a", "a")));
    }

    [Fact]
    public void ReversedEdgesRunFromVertex2ToVertex1()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      g.AddVertex("a"); g.AddVertex("b");
      var e = E("a", "b");
      g.AddEdge(e, true);
      Assert.Equal("b", g.Source(e));
      Assert.Equal("a", g.Target(e));
      Assert.Equal(new[] { e }, g.OutEdges("b", "a"));
      Assert.Empty(g.OutEdges("a", "b"));
      g.ReverseEdge(e);
      Assert.Equal("a", g.Source(e));
      Assert.Equal(new[] { e }, g.InEdges("b"));
      Assert.Empty(g.InEdges("a"));
    }

    [Fact]
    public void UGraphRemovingAVertexRemovesItsEdgesFromTheNeighbours()
    {
      var g = new UGraph<string, Edge<string>>(true, true);
      foreach (var v in new[] { "a", "b", "c" }) g.AddVertex(v);
      var ab = E("a", "b"); var bc = E("b", "c"); var bb = E("b", "b");
      g.AddEdges(new[] { ab, bc, bb });
      Assert.Equal(4, g.UDegree("b"));
      Assert.Equal(new[] { ab }, g.UEdges("b", "a"));
      g.RemoveVertex("b");
      Assert.Equal(0, g.EdgeCount);
      Assert.Empty(g.UEdges("a"));
      Assert.Empty(g.UEdges("c"));
    }
  }
}
