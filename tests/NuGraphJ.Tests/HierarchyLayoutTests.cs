using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy.Tree;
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
    public void TreeLayoutPutsEachLevelFurtherFromTheRootForEveryRootLocation()
    {
      // 10 by 10 nodes, level gap 20, node gap 5: centres 15 apart along a level and 30 across.
      foreach (RootLocationEnum location in Enum.GetValues(typeof(RootLocationEnum)))
      {
        var nodes = new Dictionary<string, Node>();
        var tree = Tree(nodes, "R:A B", "A:C D");
        var alg = Run(tree, new Config { RootLocation = location, AlignmentInLevel = AlignmentInLevelEnum.Center });

        bool inY = (location == RootLocationEnum.Top || location == RootLocationEnum.Bottom);
        int sign = (location == RootLocationEnum.Top || location == RootLocationEnum.Left ? 1 : -1);
        Assert.Equal(inY, alg.LevelChangeInYAxis);
        Assert.Equal(sign, alg.LevelChangeSign);
        var expected = new Dictionary<string, double[]>
        {
          // breadth, level coordinate
          { "R", new[] { 0.0, 5 } }, { "A", new[] { -7.5, 35 } }, { "B", new[] { 7.5, 35 } },
          { "C", new[] { -15.0, 65 } }, { "D", new[] { 0.0, 65 } },
        };
        foreach (var pair in expected)
        {
          NgPoint p = alg.NodePositions[nodes[pair.Key]];
          Assert.Equal(pair.Value[0], inY ? p.X : p.Y, 9);
          Assert.Equal(sign * pair.Value[1], inY ? p.Y : p.X, 9);
        }
        Assert.Equal(sign * 30.0, alg.GetStartOfLevel(1), 9);
        Assert.Equal(sign * 60.0, alg.GetStartOfLevel(2), 9);
      }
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
  }
}
