using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Layout.Algorithms.Component.Mapper
{
  /// <summary>
  /// Packs components into a binary tree of free rectangles, growing the enclosing rectangle right
  /// or down to stay near the desired width to height ratio.
  /// </summary>
  public class MapperGrowingRectangle<TMapping> : IComponentMapper<TMapping> where TMapping : class, IComponentMapping, new()
  {
    // core area component being mapped
    Node mRoot;
    // goal aspect ratio of the mapping area
    private double mDesiredAspectRatio;

    public double DesiredAspectRatio => mDesiredAspectRatio;

    public MapperGrowingRectangle(double desiredAspectRatio)
    {
      mDesiredAspectRatio = desiredAspectRatio;
    }

    public TMapping Mapping(IEnumerable<IComponentInfo> compInfos)
    {
      // get first node
      mRoot = null;
      // The first component sizes the starting root, so it fills it exactly and is then placed at
      // the origin by the main loop.
      foreach (IComponentInfo compInfo in compInfos)
      {
        mRoot = new Node(compInfo.Width, compInfo.Height);
        break;
      }

      if (mRoot == null)
      {
        // With no components the result is null, not an empty mapping.
        return null;
      }

      // build the result
      TMapping mapping = new TMapping();
      foreach (IComponentInfo compInfo in compInfos)
      {
        // this is the goal, mapping the comp info to the mRoot node
        // FindNode() descends over nodes looking for a hole
        // SplitNode() or GrowNode() change the size of the mRoot node
        Node node = FindNode(mRoot, compInfo.Width, compInfo.Height);
        if (node != null)
        {
          node = SplitNode(node, compInfo.Width, compInfo.Height);
        }
        else
        {
          // GrowNode enlarges the root, first making it as tall as the component when the component
          // is both wider and taller than the current root.
          node = GrowNode(compInfo.Width, compInfo.Height);
        }
        MappedComponentInfo mappedCompInfo = new MappedComponentInfo(node.X, node.Y, compInfo);
        mapping.AddMappedComponent(mappedCompInfo);
      }

      return mapping;
    }

    /// <summary>
    /// Used nodes are searched right before down, so placement favours filling across before
    /// downward.
    /// </summary>
    private Node FindNode(Node root, double w, double h)
    {
      if (root.Used)
      {
        Node found = FindNode(root.Right, w, h);
        if (found == null)
        {
          found = FindNode(root.Down, w, h);
        }

        return found;
      }
      else if (w <= root.W && h <= root.H)
      {
        // this node is free
        return root;
      }
      else
      {
        return null;
      }
    }

    private Node SplitNode(Node node, double w, double h)
    {
      // mark the spot
      node.Used = true;

      // split the node to create the holes for other children
      node.Down = new Node(node.X, node.Y + h, node.W, node.H - h);
      // The right free part is only as tall as the placed component, while the down part spans the
      // full node width.
      node.Right = new Node(node.X + w, node.Y, node.W - w, h);

      return node;
    }

    private Node GrowNode(double w, double h)
    {
      // is this a candidate?
      bool canGrow_RIGHT = w <= mRoot.W;
      bool canGrow_DOWN = h <= mRoot.H;

      // should be canGrow_RIGHT?
      bool shouldGrow_RIGHT = canGrow_DOWN && (DesiredAspectRatio * mRoot.H >= mRoot.W + w);

      // should be canGrow_DOWN?
      bool shouldGrow_DOWN = canGrow_RIGHT && (mRoot.W >= DesiredAspectRatio * (mRoot.H + h));

      Node grownNode = null;
      if (shouldGrow_RIGHT)
      {
        grownNode = GrowRight(w, h);
      }
      else if (shouldGrow_DOWN)
      {
        grownNode = GrowDown(w, h);
      }
      else if (canGrow_DOWN)
      {
        grownNode = GrowRight(w, h);
      }
      else if (canGrow_RIGHT)
      {
        grownNode = GrowDown(w, h);
      }
      else
      {
        // make the root as tall as the component, then grow it to the right
        mRoot = new Node(true, 0, 0, mRoot.W, h, new Node(0, mRoot.H, mRoot.W, h - mRoot.H), mRoot);
        grownNode = GrowRight(w, h);
      }

      return grownNode;
    }

    private Node GrowRight(double w, double h)
    {
      // grow the root to the right
      Node newRight = new Node(mRoot.W, 0, w, mRoot.H);
      // The new root's down child is the old root and its right child is the new strip.
      mRoot = new Node(true, 0, 0, mRoot.W + w, mRoot.H, mRoot, newRight);

      // find into the free parts
      Node node = FindNode(mRoot, w, h);
      if (node != null)
      {
        return SplitNode(node, w, h);
      }
      else
      {
        return null;
      }
    }

    private Node GrowDown(double w, double h)
    {
      // grow the root down
      Node newDown = new Node(0, mRoot.H, mRoot.W, h);
      mRoot = new Node(true, 0, 0, mRoot.W, mRoot.H + h, newDown, mRoot);

      // find into the free parts
      Node node = FindNode(mRoot, w, h);
      if (node != null)
      {
        return SplitNode(node, w, h);
      }
      else
      {
        return null;
      }
    }

    private class Node
    {
      // state
      public bool Used;

      // hole width
      public double W, H;

      // top left coords
      public double X, Y;

      // children nodes
      public Node Right, Down;

      public Node()
        : this(false, 0, 0, 0, 0, null, null)
      {
      }

      public Node(double w, double h)
        : this(false, 0, 0, w, h, null, null)
      {
      }

      public Node(double x, double y, double w, double h)
        : this(false, x, y, w, h, null, null)
      {
      }

      public Node(bool used, double x, double y, double w, double h, Node down, Node right)
      {
        Used = used;
        X = x;
        Y = y;
        W = w;
        H = h;
        Down = down;
        Right = right;
      }
    }
  }
}
