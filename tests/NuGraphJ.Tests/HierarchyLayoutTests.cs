using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Grouped;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy.Tree;
using i2.Notebook.NuGraphJ.Layout.Controllers.Component;
using i2.Notebook.NuGraphJ.Layout.Controllers.Grouped;
using i2.Notebook.NuGraphJ.Layout.Controllers.Hierarchy;
using i2.Notebook.NuGraphJ.Layout.Controllers.Peacock;
using i2.Notebook.NuGraphJ.Layout.Enums;
using Xunit;

namespace NuGraphJ.Tests
{
  public class HierarchyLayoutTests
  {
    private class Node : INodeExtent<Node>
    {
      public string Name;
      public NgSize Size;
      public NgVector Origin;
      public Node(string name, double width = 10, double height = 10, double originY = 0)
      {
        Name = name;
        Size = new NgSize(width, height);
        Origin = new NgVector(0, originY);
      }
      public NgSize GetSize(Node node) { return node.Size; }
      public NgVector GetOrigin(Node node) { return node.Origin; }
    }

    private class Config : IConfiguration<Node>
    {
      public RootLocationEnum RootLocation { get; set; }
      public AlignmentInLevelEnum AlignmentInLevel { get; set; }
      public bool NormaliseLayout { get; set; }
      public double LevelSeparation(int nextLevel) { return 20; }
      public double NodeSeparation(Node node1, Node node2) { return 5; }
    }

    // Builds a tree from "parent:child child ..." lines; the first parent is the root.
    private static DefaultRootedTree<Node> Tree(Dictionary<string, Node> nodes, params string[] lines)
    {
      Func<string, Node> get = name =>
      {
        Node n;
        if (!nodes.TryGetValue(name, out n)) { nodes[name] = n = new Node(name); }
        return n;
      };
      var tree = new DefaultRootedTree<Node>(get(lines[0].Split(':')[0]));
      foreach (string line in lines)
      {
        string[] parts = line.Split(':');
        foreach (string child in parts[1].Split(' '))
        {
          tree.AddChild(get(parts[0]), get(child));
        }
      }
      return tree;
    }

    private static TreeLayoutAlgorithm<Node> Run(DefaultRootedTree<Node> tree, Config config)
    {
      var alg = new TreeLayoutAlgorithm<Node>(tree, tree.Root, config);
      alg.Compute();
      return alg;
    }

    [Fact]
    public void TreeLayoutSpreadsAMiddleSubtreeEvenlyBetweenPushedApartNeighbours()
    {
      // Y's children must clear X's, which pushes Y right; the leaf M between them is then
      // centred in the space left, not kept next to X.
      var nodes = new Dictionary<string, Node>();
      var tree = Tree(nodes, "R:X M Y", "X:x1 x2 x3", "Y:y1 y2 y3");
      var alg = Run(tree, new Config { RootLocation = RootLocationEnum.Top });
      double x0 = alg.NodePositions[nodes["x1"]].X;
      string[] names = { "x1", "x2", "x3", "y1", "y2", "y3", "X", "M", "Y", "R" };
      double[] expected = { 0, 15, 30, 45, 60, 75, 15, 37.5, 60, 37.5 };
      for (int i = 0; i < names.Length; i++)
      {
        Assert.Equal(expected[i], alg.NodePositions[nodes[names[i]]].X - x0, 9);
      }
    }

    [Fact]
    public void TreeLayoutAlignsNodesOfOneLevelAndNormalisesToTheOrigin()
    {
      // The children are 10 and 30 high; the second has its origin 10 below its centre.
      foreach (AlignmentInLevelEnum alignment in Enum.GetValues(typeof(AlignmentInLevelEnum)))
      {
        var nodes = new Dictionary<string, Node>();
        nodes["B"] = new Node("B", 10, 30, 10);
        var tree = Tree(nodes, "R:A B");
        var alg = Run(tree, new Config { RootLocation = RootLocationEnum.Bottom, AlignmentInLevel = alignment, NormaliseLayout = true });
        double a = alg.NodePositions[nodes["A"]].Y;
        double b = alg.NodePositions[nodes["B"]].Y;
        double r = alg.NodePositions[nodes["R"]].Y;
        // Root at the bottom: the level of A and B runs from y 0 to 30, then the gap, then R.
        Assert.Equal(15, b, 9);
        Assert.Equal(55, r, 9);
        Assert.Equal(30, alg.GetStartOfLevel(1), 9);
        Assert.Equal(0, alg.NodePositions[nodes["A"]].X - 5, 9);
        switch (alignment)
        {
          case AlignmentInLevelEnum.Center: Assert.Equal(15, a, 9); break;
          case AlignmentInLevelEnum.TowardsRoot: Assert.Equal(25, a, 9); break;
          case AlignmentInLevelEnum.AwayFromRoot: Assert.Equal(5, a, 9); break;
          case AlignmentInLevelEnum.Origin: Assert.Equal(25, a, 9); break;
        }
      }
    }

    // Graph and layout as a caller builds them: "ab bc" gives the edges a-b and b-c; every vertex
    // is 20 by 20 (c, when bigC, 40 by 40) and starts at (0, 0).
    private static UGraph<string, Edge<string>> U(string edges)
    {
      var g = new UGraph<string, Edge<string>>(true, true);
      foreach (char c in edges.Replace(" ", "").Distinct()) { g.AddVertex(c.ToString()); }
      foreach (string pair in edges.Split(' ')) { g.AddEdge(new Edge<string>(pair[0].ToString(), pair[1].ToString())); }
      return g;
    }

    private static Layout<string, Edge<string>> L(UGraph<string, Edge<string>> g, bool bigC = false)
    {
      var layout = LayoutUtilities.CreateLayout<UGraph<string, Edge<string>>, string, Edge<string>>(g);
      foreach (string v in g.Vertices)
      {
        double side = (bigC && v == "c" ? 40 : 20);
        layout[v] = new VertexGeometry(new NgPoint(), new NgSize(side, side));
      }
      return layout;
    }

    private static NgPoint C(Layout<string, Edge<string>> layout, string v) { return layout.Geometry(v).Center; }

    private static double Dist(NgPoint p, NgPoint q) { return Math.Sqrt((p.X - q.X) * (p.X - q.X) + (p.Y - q.Y) * (p.Y - q.Y)); }

    private static void AssertNoOverlap(Layout<string, Edge<string>> layout, IEnumerable<string> vertices)
    {
      var list = vertices.ToList();
      foreach (string v in list)
      {
        foreach (string w in list.Where(w => string.CompareOrdinal(v, w) < 0))
        {
          NgRect a = layout.Geometry(v).BoundingBox, b = layout.Geometry(w).BoundingBox;
          Assert.True(a.Right <= b.Left || b.Right <= a.Left || a.Bottom <= b.Top || b.Bottom <= a.Top, v + " overlaps " + w);
        }
      }
    }

    private static HierarchyLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>> Hierarchy(UGraph<string, Edge<string>> g, Layout<string, Edge<string>> layout)
    {
      return new HierarchyLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, new List<string> { "a" }, StringComparer.Ordinal);
    }

    [Fact]
    public void HierarchyLayoutPlacesLevelsByOrientationAndAlignsThemByJustification()
    {
      // Root a, children b and c (c is 40 by 40), d under b; separations 80. Along a level b and
      // c are 10 + 80 + 20 apart, around a; across, level 2 starts 20 + 80 from the root side.
      foreach (LayoutOrientationEnum orientation in Enum.GetValues(typeof(LayoutOrientationEnum)))
      {
        foreach (LayerJustificationEnum justification in Enum.GetValues(typeof(LayerJustificationEnum)))
        {
          var g = U("ab ac bd");
          var layout = L(g, true);
          var alg = Hierarchy(g, layout);
          alg.LayoutOrientation = orientation;
          alg.LayerJustification = justification;
          alg.Compute();

          // b's distance from the root side: top edges aligned, bottom edges aligned, or centres
          // aligned (Middle aligns the origins, here the centres).
          double b = (justification == LayerJustificationEnum.Top ? 110 : justification == LayerJustificationEnum.Bottom ? 130 : 120);
          var expected = new Dictionary<string, double[]>
          {
            { "a", new[] { 0.0, 10 } }, { "b", new[] { -55.0, b } }, { "c", new[] { 55.0, 120 } }, { "d", new[] { -55.0, 230 } },
          };
          foreach (var pair in expected)
          {
            NgPoint p = C(layout, pair.Key);
            double along = pair.Value[0], across = pair.Value[1];
            switch (orientation)
            {
              case LayoutOrientationEnum.TopToBottom: Assert.Equal(new NgPoint(along, across), p); break;
              case LayoutOrientationEnum.BottomToTop: Assert.Equal(new NgPoint(along, -across), p); break;
              case LayoutOrientationEnum.LeftToRight: Assert.Equal(new NgPoint(across, along), p); break;
              case LayoutOrientationEnum.RightToLeft: Assert.Equal(new NgPoint(-across, along), p); break;
            }
          }
        }
      }
    }

    [Fact]
    public void HierarchyLayoutOptionsGroupSiblingsBendTreeAndFlatEdgesAndReduceCrossings()
    {
      // a over b and c; b over d and e, c over f; d-f is a flat edge two places long.
      var g = U("ab ac bd be cf df");
      var layout = L(g);
      var alg = Hierarchy(g, layout);
      alg.GroupSiblings = true;
      alg.InsertCorners = true;
      alg.BendFlatEdges = true;
      alg.Compute();
      // Siblings d and e are 20 + 40 apart, cousins e and f 20 + 80.
      Assert.Equal(60, C(layout, "e").X - C(layout, "d").X, 9);
      Assert.Equal(100, C(layout, "f").X - C(layout, "e").X, 9);
      // The tree edge a-b turns twice at y 60, halfway through the gap before level 2 (100).
      Edge<string> ab = g.Edges.First(e => e.Vertex2 == "b");
      Assert.Equal(new[] { new NgPoint(C(layout, "a").X, 60), new NgPoint(C(layout, "b").X, 60) }, layout.Geometry(ab).GetControlPoints());
      // The flat edge d-f gets one bend midway, a quarter separation before level 3 (200).
      Edge<string> df = g.Edges.First(e => e.Vertex1 == "d" && e.Vertex2 == "f");
      Assert.Equal(new[] { new NgPoint(0.5 * (C(layout, "d").X + C(layout, "f").X), 180) }, layout.Geometry(df).GetControlPoints());

      // w is reached first from b, so b-z and the non-tree edge c-w cross; reducing crossings
      // hangs w under c instead. The parallel edge c-w changes nothing.
      foreach (bool reduce in new[] { false, true })
      {
        g = U("ab ac bz bw cw cw");
        layout = L(g);
        alg = Hierarchy(g, layout);
        alg.ReduceCrossings = reduce;
        alg.Compute();
        if (reduce)
        {
          Assert.Equal(C(layout, "c").X, C(layout, "w").X, 9);
          Assert.Equal(C(layout, "b").X, C(layout, "z").X, 9);
        }
        else
        {
          Assert.Equal(C(layout, "b").X, 0.5 * (C(layout, "w").X + C(layout, "z").X), 9);
        }
      }
    }

    [Fact]
    public void CompactPeacockWithAndWithoutBarnesHutSeparatesVerticesStartingOnOnePoint()
    {
      // Without phase 0 the Barnes-Hut tree is first built over items that all share one point.
      foreach (bool barnesHut in new[] { true, false })
        foreach (bool phase0 in new[] { true, false })
        {
          var g = U("ab ac bd be cf df fg gh hi ij jk kl");
          var layout = L(g);
          var alg = new CompactPeacockLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout);
          alg.UseBarnesHut = barnesHut;
          alg.RunPhase0 = phase0;
          alg.Compute();
          AssertNoOverlap(layout, g.Vertices);
        }

      // The controller's compact style on a two-vertex component, both vertices selected and at
      // one point: it finishes, and selected vertices are held where they were.
      var pair = U("ab");
      var pairLayout = L(pair);
      new PeacockLayoutController<UGraph<string, Edge<string>>, string, Edge<string>>(pair, pairLayout, StringComparer.Ordinal, new List<string> { "a", "b" },
        new PeacockLayoutSettings { PeacockStyle = PeacockStyleEnum.Compact }, new ComponentLayoutSettings(), NgCancellationToken.None).Compute();
      Assert.All(pair.Vertices, v => Assert.Equal(new NgPoint(), C(pairLayout, v)));
    }

    [Fact]
    public void GroupedLayoutKeepsEachBlockOnItsOwnCircleAndGroupsApart()
    {
      // Triangles abc and def joined by c-d, and the tail f-g-h: groups abc, def, g and h.
      var g = U("ab bc ca cd de ef fd fg gh");
      var layout = L(g);
      var alg = new GroupedLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal, NgCancellationToken.None);
      alg.UseCentralVertex = true;
      alg.CentralVertex = "e";
      alg.Compute();

      // Each triangle has sides of the separation 80, so a radius of 80 / sqrt(3); def is centred.
      string[][] groups = { new[] { "a", "b", "c" }, new[] { "d", "e", "f" }, new[] { "g" }, new[] { "h" } };
      NgPoint centre = new NgPoint(groups[1].Average(v => C(layout, v).X), groups[1].Average(v => C(layout, v).Y));
      Assert.Equal(0, Dist(centre, new NgPoint()), 9);
      foreach (string[] triangle in groups.Take(2))
      {
        for (int i = 0; i < 3; i++)
        {
          Assert.Equal(80, Dist(C(layout, triangle[i]), C(layout, triangle[(i + 1) % 3])), 9);
        }
      }
      foreach (string[] group in groups)
      {
        foreach (string v in group)
        {
          foreach (string w in groups.Where(other => other != group).SelectMany(other => other))
          {
            Assert.True(Dist(C(layout, v), C(layout, w)) >= 80 - 1e-9, v + " too near " + w);
          }
        }
      }
    }

    [Fact]
    public void ControllersLayOutTwoComponentsApart()
    {
      // Components abcd (a triangle abc with tail a-d) and xyz; selected: a and x.
      string edges = "ab bc ca ad xy xz";
      var components = new[] { "abcd", "xyz" };
      var selected = new List<string> { "a", "x" };
      Action<Layout<string, Edge<string>>> apart = layout =>
      {
        var boxes = components.Select(c => c.Select(v => layout.Geometry(v.ToString()).BoundingBox).ToList()).ToList();
        double[] x = boxes.Select(b => b.Min(r => r.Left)).ToArray(), xr = boxes.Select(b => b.Max(r => r.Right)).ToArray();
        double[] y = boxes.Select(b => b.Min(r => r.Top)).ToArray(), yb = boxes.Select(b => b.Max(r => r.Bottom)).ToArray();
        // separated by at least the component separation of 20 in x or y
        Assert.True(xr[0] + 20 <= x[1] + 1e-9 || xr[1] + 20 <= x[0] + 1e-9 || yb[0] + 20 <= y[1] + 1e-9 || yb[1] + 20 <= y[0] + 1e-9);
      };

      var g = U(edges);
      var layout = L(g);
      new HierarchyLayoutController<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal, selected,
        new HierarchyLayoutSettings(), new ComponentLayoutSettings(), NgCancellationToken.None).Compute();
      apart(layout);
      // Each root is one level (10 + 80 + 10) above its children.
      Assert.Equal(100, C(layout, "b").Y - C(layout, "a").Y, 9);
      Assert.Equal(100, C(layout, "z").Y - C(layout, "x").Y, 9);

      foreach (PeacockStyleEnum style in Enum.GetValues(typeof(PeacockStyleEnum)))
      {
        g = U(edges);
        layout = L(g);
        for (int i = 0; i < components[0].Length; i++)
        {
          layout.Geometry(components[0][i].ToString()).Center = new NgPoint(50 * i, 30 * i);
        }
        new PeacockLayoutController<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal, new List<string> { "b" },
          new PeacockLayoutSettings { PeacockStyle = style }, new ComponentLayoutSettings(), NgCancellationToken.None).Compute();
        apart(layout);
        AssertNoOverlap(layout, g.Vertices);
        // the first selected vertex is put back where it was
        Assert.Equal(50, C(layout, "b").X, 9);
        Assert.Equal(30, C(layout, "b").Y, 9);
      }

      g = U(edges);
      layout = L(g);
      new GroupedLayoutController<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal, selected,
        new GroupedLayoutSettings { UseCentralGroup = true }, new ComponentLayoutSettings(), NgCancellationToken.None).Compute();
      apart(layout);
      // The central group abc has d alone beside it, and y and z lie on either side of x.
      Assert.Equal(80, Dist(C(layout, "a"), C(layout, "b")), 9);
      Assert.Equal(C(layout, "x").X, 0.5 * (C(layout, "y").X + C(layout, "z").X), 9);
      Assert.Equal(C(layout, "x").Y, 0.5 * (C(layout, "y").Y + C(layout, "z").Y), 9);
    }
  }
}
