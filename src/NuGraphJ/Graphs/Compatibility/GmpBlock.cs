/*
 * Holds one block of a graph's block decomposition: the nodes, edges and articulation entries
 * added to it, plus a per-node map that is null for plain nodes and points to the GmpArtic for
 * articulation nodes. A builder fills it through the internal Add methods, which ignore
 * duplicates. AddNode must come before AddArtic for the same node, because a first-time AddNode
 * resets that node's map entry to null. SortNodes reorders nodes and artics with one comparer, and
 * MakeGraph copies the block into a standalone graph.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public class GmpBlock : INgSequenced
  {
    private GmpGraph mobjGraph;
    private int mlngIndex = 0;
    private GmpNodeList mobjNodeList;
    private GmpNodeMap<GmpArtic> mobjNodeArtic;
    private GmpEdgeList mobjEdgeList;
    private GmpArticList mobjArticList;
    private GmpArtic mobjParentArtic;

    public GmpGraph Graph { get { return mobjGraph; } }
    public int SeqId { get { return mlngIndex; } }

    public INgCursor<GmpNode> Nodes { get { return mobjNodeList; } }
    public int NodeCount { get { return mobjNodeList.Count; } }
    public INgCursor<GmpEdge> Edges { get { return mobjEdgeList; } }
    public int EdgeCount { get { return mobjEdgeList.Count; } }
    /// <summary>
    /// Gives null for a block node that is not an articulation node.
    /// </summary>
    public GmpArtic NodeArtic(GmpNode node) { return this.mobjNodeArtic[node]; }
    public INgCursor<GmpArtic> Artics { get { return mobjArticList; } }
    public int ArticCount { get { return mobjArticList.Count; } }

    public GmpArtic ParentArtic { get { return mobjParentArtic; } internal set { mobjParentArtic = value; } }

    /// <summary>
    /// True only for a block of exactly two nodes where both are articulation nodes.
    /// </summary>
    public bool IsBridgeBlock { get { return NodeCount == 2 & ArticCount == 2; } }
    public bool IsLeafBlock { get { return ArticCount <= 1; } }

    public GmpBlock(GmpGraph objGraph, int lngIndex)
    {

      mobjGraph = objGraph;
      mlngIndex = lngIndex;

      mobjNodeList = new GmpNodeList();
      mobjNodeArtic = new GmpNodeMap<GmpArtic>();
      mobjEdgeList = new GmpEdgeList();
      mobjArticList = new GmpArticList();
      mobjParentArtic = null;

    }

    internal void AddNode(GmpNode objNode)
    {
      if (!mobjNodeList.Contains(objNode))
      {
        mobjNodeList.AddLast(objNode);
        mobjNodeArtic[objNode] = null;
      }
    }
    internal void AddEdge(GmpEdge objEdge)
    {
      if (!mobjEdgeList.Contains(objEdge))
      {
        mobjEdgeList.AddLast(objEdge);
      }
    }
    internal void AddArtic(GmpArtic objArtic)
    {
      if (!mobjArticList.Contains(objArtic))
      {
        mobjArticList.AddLast(objArtic);
        mobjNodeArtic[objArtic.Node] = objArtic;
      }
    }

    public void SortNodes(IComparer<GmpNode> CompareNodes)
    {

      mobjNodeList.Sort(CompareNodes);

      // Artics are reordered through their nodes: the list is emptied, the nodes are sorted, and
      // each artic is looked up again in the node map, so artics on nodes C and A come back as A,
      // C.
      List<GmpNode> lstArticNodes = new List<GmpNode>(mobjArticList.Count);
      while (mobjArticList.Count > 0)
      {
        GmpArtic objArtic1 = mobjArticList.RemoveFirst();
        lstArticNodes.Add(objArtic1.Node);
      }

      NgList.Sort<GmpNode>(lstArticNodes, CompareNodes);

      foreach (GmpNode objArticNode in lstArticNodes)
      {
        GmpArtic objArtic = mobjNodeArtic[objArticNode];
        mobjArticList.AddLast(objArtic);
      }

    }

    public GmpGraph MakeGraph()
    {
      GmpGraph objNewGraph = new GmpGraph();
      // The copy's GraphProp points back to this block, linking it to its origin.
      objNewGraph.GraphProp = this;
      if (!mobjGraph.IsDirected)
      {
        objNewGraph.MakeUnDirected();
      }

      GmpNodeMap<GmpNode> nodeCopy = new GmpNodeMap<GmpNode>();

      foreach (GmpNode node in mobjNodeList)
      {
        nodeCopy[node] = objNewGraph.CreateNodeWithData(node);
      }

      GmpEdgeMap<GmpEdge> edgeCopy = new GmpEdgeMap<GmpEdge>();

      // Runs after every node copy exists, so nodeCopy lookups succeed; each edge between two
      // block nodes is copied once, from its source's side.
      foreach (GmpNode node in mobjNodeList)
      {
        foreach (GmpEdge edge in node.AdjEdges)
        {
          if ((object)edge.Source == (object)node && mobjNodeList.Contains(edge.Target))
          {
            edgeCopy[edge] = objNewGraph.CreateEdgeWithData(nodeCopy[edge.Source], nodeCopy[edge.Target],edge);
          }
        }
      }
      // Reversal pairs are restored in a second pass because both edges of a pair must already
      // have copies.
      foreach (GmpEdge edge in mobjEdgeList)
      {
        if (edge.Reversal != null)
        {
          objNewGraph.SetReversal(edgeCopy[edge], edgeCopy[edge.Reversal]);
        }
      }
      return objNewGraph;
    }


  }
}
