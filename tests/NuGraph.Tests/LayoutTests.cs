/*
 * Checks layouts of small undirected int graphs: splitting a layout by connected component,
 * bounding boxes under translation and mirroring, packing components with a mapper, axial
 * alignment, animating between two layouts, and an algorithm that moves nothing. Graph builds a
 * graph from a flat list of end pairs, and EdgeOf picks an edge by its first end. Each test sets
 * vertex geometry, runs a utility or algorithm, then checks centres, control points and boxes.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms;
using i2.Notebook.NuGraph.Geometry;
using i2.Notebook.NuGraph.Layout;
using i2.Notebook.NuGraph.Layout.Algorithms.Component;
using i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper;
using i2.Notebook.NuGraph.Layout.Algorithms.Miscellaneous;
using i2.Notebook.NuGraph.Representations;
using Xunit;

namespace NuGraph.Tests
{
  public class LayoutTests
  {
    /// <summary>
    /// A bare size, used to rerun the mapper on the padded component sizes the layout is expected
    /// to work with.
    /// </summary>
    private class Box : IComponentInfo
    {
      public double Width { get; set; }
      public double Height { get; set; }
    }

    // An undirected graph on the given vertices with the given edges, each a pair of vertices.
    private static UGraph<int, Edge<int>> Graph(int vertexCount, params int[] ends)
    {
      var g = new UGraph<int, Edge<int>>(true);
      for (int v = 0; v < vertexCount; v++)
        g.AddVertex(v);
      // ends is read two at a time, so it must have an even length; an odd length ends with an
      // index out of range.
      for (int i = 0; i < ends.Length; i += 2)
        g.AddEdge(new Edge<int>(ends[i], ends[i + 1]));
      return g;
    }

    private static Edge<int> EdgeOf(UGraph<int, Edge<int>> g, int v1)
    {
      // Returns the first edge whose Vertex1 is v1, or null when there is none.
      foreach (var e in g.Edges)
        if (e.Vertex1 == v1)
          return e;
      return null;
    }

    [Fact]
    public void SplittingIntoComponentsSharesTheGeometry()
    {
      // The edges 0-1 and 2-3 give two components.
      var g = Graph(4, 0, 1, 2, 3);
      var layout = LayoutUtilities.CreateLayout<UGraph<int, Edge<int>>, int, Edge<int>>(g);
      List<UGraph<int, Edge<int>>> graphs;
      List<Layout<int, Edge<int>>> layouts;
      Dictionary<int, int> components;
      // Returns the component count and fills in a graph and a layout for each component, plus a
      // map from each vertex to its component index.
      int n = LayoutUtilities.ConnectedComponents<UGraph<int, Edge<int>>, int, Edge<int>>(
        g, layout, out graphs, out layouts, out components);

      Assert.Equal(2, n);
      Assert.Equal(components[0], components[1]);
      Assert.NotEqual(components[0], components[2]);
      var piece = graphs[components[2]];
      Assert.Equal(new[] { 2, 3 }, piece.Vertices);
      Assert.Equal(1, piece.EdgeCount);
      Assert.Equal(1, layouts[components[2]].EdgeCount);
      // The component layout writes through to the full layout, so the two share vertex geometry.
      layouts[components[3]].SetCenter(3, 7, 8);
      Assert.Equal(7, layout.GetCentre(3).X);
    }

    [Fact]
    public void BoundingBoxTranslateAndInvertCoverControlPoints()
    {
      var g = Graph(2, 0, 1);
      var e = EdgeOf(g, 0);
      var layout = LayoutUtilities.CreateLayout<UGraph<int, Edge<int>>, int, Edge<int>>(g);
      // As the assertions below bear out, the values are left, top, width and height: vertex 0
      // spans x 0 to 2 with centre (1, 1), and vertex 1 spans x 10 to 12.
      layout[0] = new VertexGeometry(0, 0, 2, 2);
      layout[1] = new VertexGeometry(10, 0, 2, 2);
      // The bend at y = -7 lifts the box top to -7, above both vertices.
      layout.AddControlPoint(e, new Point(5, -7));
      // The end point is an offset from vertex 0's centre: (1, 1) + (1, 0) = (2, 1), which becomes
      // (3, 2) after the move below.
      layout[e].EndPoint1 = new Vector(1, 0);

      Rect box = layout.BoundingBox(g);
      Assert.Equal(new[] { 0.0, -7, 12, 2 }, new[] { box.Left, box.Top, box.Right, box.Bottom });

      // Every centre, bend and end point moves by (1, 1), so the box goes from (0, -7, 12, 2) to
      // (1, -6, 13, 3).
      layout.Translate(new Vector(1, 1));
      box = layout.BoundingBox();
      Assert.Equal(new[] { 1.0, -6, 13, 3 }, new[] { box.Left, box.Top, box.Right, box.Bottom });
      Assert.Equal(new Point(3, 2), layout.GetEndPoint1(e));

      // Mirrors about the box centre x = 7 and y = -1.5.
      layout.InvertX();
      layout.InvertY();
      // Vertex 0's centre (2, 2) mirrors to 14 - 2 = 12 and -3 - 2 = -5; the bend (6, -6) goes to
      // (8, 3), and the end offset flips to (-1, 0), which gives (11, -5).
      Assert.Equal(new Point(12, -5), layout.GetCentre(0));
      Assert.Equal(new Point(8, 3), layout.GetControlPoint(e, 0));
      Assert.Equal(new Point(11, -5), layout.GetEndPoint1(e));

      var empty = new Layout<int, Edge<int>>();
      // An empty layout's box is the empty rectangle, and mirroring the layout does not throw.
      Assert.Equal(Rect.Empty, empty.BoundingBox());
      empty.InvertX();
      Assert.Equal(0, empty.VertexCount);
    }

    [Fact]
    public void ComponentLayoutPacksComponentsAsTheMapperPlacesThem()
    {
      // A three-vertex chain 70 wide and a two-vertex column 40 high, far apart; with the default
      // offset of 40 each is padded by 20 on every side.
      var g = Graph(5, 0, 1, 1, 2, 3, 4);
      var layout = LayoutUtilities.CreateLayout<UGraph<int, Edge<int>>, int, Edge<int>>(g);
      // The chain spans x 100 to 170 and y 100 to 110; the column spans x -50 to -40 and y -50 to
      // -10.
      layout[0] = new VertexGeometry(100, 100, 10, 10);
      layout[1] = new VertexGeometry(130, 100, 10, 10);
      layout[2] = new VertexGeometry(160, 100, 10, 10);
      layout[3] = new VertexGeometry(-50, -50, 10, 10);
      layout[4] = new VertexGeometry(-50, -20, 10, 10);
      // The first function puts vertices 0 to 2 in component 0 and vertices 3 and 4 in component
      // 1.
      var algorithm = new ComponentLayoutAlgorithm<UGraph<int, Edge<int>>, int, Edge<int>>(
        g, layout, v => v < 3 ? 0 : 1, v => 0, (a, b) => a.CompareTo(b));
      algorithm.Compute();

      // The larger component comes first.
      var chain = new Box { Width = 110, Height = 50 };
      // Padding by 20 on each side gives the chain 70 + 40 = 110 by 10 + 40 = 50, and the column
      // 10 + 40 = 50 by 40 + 40 = 80.
      var column = new Box { Width = 50, Height = 80 };
      // The test expects the algorithm's placement to match what this mapper gives for the padded
      // sizes.
      var mapping = new MapperOptimalTileToRows<ComponentMapping>(1.0)
        .Mapping(new List<IComponentInfo> { chain, column });
      var chainBox = layout.BoundingBox(new[] { 0, 1, 2 }, new Edge<int>[0]);
      var columnBox = layout.BoundingBox(new[] { 3, 4 }, new Edge<int>[0]);
      foreach (var placed in mapping.MappedComponents)
      {
        var box = placed.ComponentInfo == chain ? chainBox : columnBox;
        // Each box sits 20 inside its slot, the width of the padding.
        Assert.Equal(placed.X + 20, box.Left, 9);
        Assert.Equal(placed.Y + 20, box.Top, 9);
      }
      // The shapes are kept and the boxes lie at least the offset apart.
      Assert.Equal(new Point(chainBox.Left + 35, chainBox.Top + 5), layout.GetCentre(1));
      // Two paddings of 20 put at least 40 between the boxes in at least one direction.
      Assert.True(chainBox.Right + 40 <= columnBox.Left || chainBox.Bottom + 40 <= columnBox.Top
        || columnBox.Right + 40 <= chainBox.Left || columnBox.Bottom + 40 <= chainBox.Top);
    }

    [Fact]
    public void AxialAlignmentTurnsADiagonalChainHorizontal()
    {
      var g = Graph(3, 0, 1, 1, 2);
      var layout = LayoutUtilities.CreateLayout<UGraph<int, Edge<int>>, int, Edge<int>>(g);
      // The centres (0, 0), (1, 1) and (2, 2) lie on a diagonal.
      for (int v = 0; v < 3; v++)
        layout.SetCenter(v, v, v);
      new AxialAlignmentLayoutAlgorithm<UGraph<int, Edge<int>>, int, Edge<int>>(g, layout).Compute();

      // Turned by -45 degrees about the weighted centroid (1,1).
      double r = Math.Sqrt(2);
      // The end vertices lie sqrt(2) from (1, 1), so after turning they sit that far left and
      // right of x = 1, on y = 1.
      double[] expectedX = { 1 - r, 1, 1 + r };
      for (int v = 0; v < 3; v++)
      {
        Assert.Equal(expectedX[v], layout.GetCentre(v).X, 9);
        Assert.Equal(1, layout.GetCentre(v).Y, 9);
      }
    }

    [Fact]
    public void AnimationPassesHalfwayAndEndsOnTheSecondLayout()
    {
      var g = Graph(3, 0, 1, 1, 2);
      var first = EdgeOf(g, 0);
      var second = EdgeOf(g, 1);
      var layout1 = LayoutUtilities.CreateLayout<UGraph<int, Edge<int>>, int, Edge<int>>(g);
      var layout2 = LayoutUtilities.CreateLayout<UGraph<int, Edge<int>>, int, Edge<int>>(g);
      for (int v = 0; v < 3; v++)
      {
        // Only y differs between the layouts: 0 in layout1 and 10 in layout2.
        layout1.SetCenter(v, 10 * v, 0);
        layout2.SetCenter(v, 10 * v, 10);
      }
      // One edge gains a bend and the other loses one.
      layout2.AddControlPoint(first, new Point(5, 20));
      layout1.AddControlPoint(second, new Point(15, 20));

      // Animates from layout1 to layout2 and shows each frame in algorithm.Layout.
      var algorithm = new AnimatedLayoutAlgorithm<UGraph<int, Edge<int>>, int, Edge<int>>(g, layout1, layout2);
      algorithm.SmoothAnimation = false;
      var frames = new List<double>();
      // Records vertex 0's y after each frame.
      algorithm.IterationEnded += (sender, args) => frames.Add(algorithm.Layout.GetCentre(0).Y);
      algorithm.Compute();

      // Frames run evenly over time, so the middle one is about halfway from y = 0 to y = 10.
      Assert.InRange(frames[frames.Count / 2], 3.0, 7.0);
      // At the end algorithm.Layout matches layout2, bends included: first has layout2's one bend
      // and second has none.
      Assert.Equal(new Point(10, 10), algorithm.Layout.GetCentre(1));
      Assert.Equal(new Point(5, 20), algorithm.Layout.GetControlPoint(first, 0));
      Assert.Equal(1, algorithm.Layout.ControlPointCount(first));
      Assert.Equal(0, algorithm.Layout.ControlPointCount(second));
      Assert.Equal(new Point(10, 0), layout1.GetCentre(1)); // the inputs are left alone
      Assert.Equal(1, layout1.ControlPointCount(second));
    }

    [Fact]
    public void DummyLayoutLeavesTheLayoutAsItIs()
    {
      var g = Graph(1);
      var layout = LayoutUtilities.CreateLayout<UGraph<int, Edge<int>>, int, Edge<int>>(g);
      layout.SetCenter(0, 3, 4);
      // Nothing is moved: the run ends in the Finished state and vertex 0 stays at (3, 4).
      var algorithm = new DummyLayoutAlgorithm<UGraph<int, Edge<int>>, int, Edge<int>>(g, layout);
      algorithm.Compute();
      Assert.Equal(ComputationState.Finished, algorithm.State);
      Assert.Equal(new Point(3, 4), layout.GetCentre(0));
    }
  }
}
