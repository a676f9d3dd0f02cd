using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Algorithms.Connectivity;
using i2.Notebook.NuGraph.Algorithms.Search;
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

    private static Edge<string> Find(UGraph<string, Edge<string>> g, string a, string b)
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
  }
}
