/*
 * Represents a directed or undirected edge of a GmpGraph: its endpoints, a sequence number taken
 * from the graph's EdgeIndex when built, an optional reversal partner and the face it borders.
 * FaceCycleSucc and FaceCyclePred step around a face through the endpoints' cyclic adjacency lists
 * and the reversal links. Each internal Move method first clears the reversal pairing through the
 * graph, then moves the edge from the old endpoint lists into the new ones: as out and in edges in
 * a directed graph, and as out edges at both ends otherwise.
 */
using System;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public sealed class GmpEdge : IEdge<GmpNode>, INgIdentifiable, INgSequenced
  {

    private GmpGraph mobjGraph;
    private int mlngIndex;
    private string mstrID;
    private GmpNode mobjSource;
    private GmpNode mobjTarget;
    private GmpEdge mobjReversal=null;
    private GmpFace mobjAdjFace=null;

#region IEdge<GmpNode> Members

    public GmpNode Vertex1 { get { return mobjSource;} }

    public GmpNode Vertex2 { get { return mobjTarget; } }

#endregion


    public string ID { get { return mstrID;} }

    // constructor
    internal GmpEdge(GmpGraph objGraph, string id, GmpNode objSource, GmpNode objTarget)
    {
      mobjGraph = objGraph;
      mlngIndex = objGraph.EdgeIndex;
      mstrID = id;
      mobjSource = objSource;
      mobjTarget = objTarget;
      mobjReversal = null;
      mobjAdjFace = null;
    }

    public GmpGraph Graph{get{return mobjGraph;}}

    public int SeqId{get{return mlngIndex;}}

    public GmpNode Source{get{return mobjSource;}}

    public GmpNode Target{get{return mobjTarget;}}

    public GmpNode Tail { get { return mobjSource; } }

    public GmpNode Head { get { return mobjTarget; } }

    /// <summary>
    /// Any node other than the source yields the source, even one that is not an endpoint; a
    /// self-loop returns its single node.
    /// </summary>
    public GmpNode Opposite(GmpNode Node)
    {
      if (!Node.Equals(mobjSource))
        return mobjSource;
      else
        return mobjTarget;
    }

    public bool IsSelfLoop { get { return mobjSource.Equals(mobjTarget); } }

    public GmpEdge Reversal{set{mobjReversal=value;} get{return mobjReversal;}}

    public GmpFace AdjFace{set{mobjAdjFace=value;} get{return mobjAdjFace;}}

    /// <summary>
    /// Needs Reversal set: the next edge around the face is the one just before the reversal in the
    /// target's cyclic list.
    /// </summary>
    public GmpEdge FaceCycleSucc { get { return mobjTarget.AdjEdges.CyclicPred(mobjReversal); } }

    /// <summary>
    /// Undoes FaceCycleSucc when every edge has a reversal: takes the edge after this one at the
    /// source, then its reversal.
    /// </summary>
    public GmpEdge FaceCyclePred { get { return mobjSource.AdjEdges.CyclicSucc(this).Reversal; } }

// moving edges

    internal void ReverseEdge()
    {
      // Works through MoveEdge, so the edge also loses its reversal and is re-appended at both
      // ends.
      this.MoveEdge(mobjTarget, mobjSource);
    }

    // Move the edge
    internal void MoveEdge(GmpNode objNewSource, GmpNode objNewTarget)
    {
      mobjGraph.ClearReversal(this);
      // Delete from incidentlists
      mobjSource.RemoveEdge(this);
      mobjTarget.RemoveEdge(this);

      // and insert again
      GmpNode objOldTarget = objNewTarget;
      mobjSource = objNewSource;
      mobjTarget = objOldTarget;
      if (mobjGraph.IsDirected)
      {
        mobjSource.AddOutEdge(this);
        mobjTarget.AddInEdge(this);
      }
      else
      {
        mobjSource.AddOutEdge(this);
        mobjTarget.AddOutEdge(this);
      }
    }

    // Will remove the edge from its incidentlists and add it again
    internal void MoveEdge2(GmpEdge objSourceEdge, GmpNode objTargetNode, GmpListPos sourcePos)
    {
      // Passing this edge as objSourceEdge keeps the source; otherwise the source becomes
      // objSourceEdge's source and the edge is placed at sourcePos beside it. The target moves
      // only if objTargetNode differs, and it is appended.
      mobjGraph.ClearReversal(this);
      if (objSourceEdge != this)
      {
        //remove previously origin-edge from list
        mobjSource.RemoveEdge(this);
        mobjSource = objSourceEdge.Source;
        if (mobjGraph.IsDirected)
        {
          mobjSource.AddOutEdgeAt(this, sourcePos,objSourceEdge);
        }
        else
        {
          mobjSource.AddOutEdgeAt(this,sourcePos, objSourceEdge);
        }
      }
      if (objTargetNode != mobjTarget)
      {
        //remove previously target-edge from list
        mobjTarget.RemoveEdge(this);
        mobjTarget = objTargetNode;
        if (mobjGraph.IsDirected)
        {
          mobjTarget.AddInEdge(this);
        }
        else
        {
          mobjTarget.AddOutEdge(this);
        }
      }

    }

    /// <summary>
    /// Mirrors MoveEdge2: the new source is appended, while the target becomes objTargetEdge's
    /// target at targetPos beside it.
    /// </summary>
    internal void MoveEdge3(GmpNode objSourceNode, GmpEdge objTargetEdge, GmpListPos targetPos)
    {
      mobjGraph.ClearReversal(this);
      if (objSourceNode != mobjSource)
      {
        //remove previous starting edge from list
        mobjSource.RemoveEdge(this);
        mobjSource = objSourceNode;
        if (mobjGraph.IsDirected)
        {
          mobjSource.AddOutEdge(this);
        }
        else
        {
          mobjSource.AddOutEdge(this);
        }
      }
      if (objTargetEdge != this)
      {
        //remove previous target edge from list
        mobjTarget.RemoveEdge(this);
        mobjTarget = objTargetEdge.Target;
        if (mobjGraph.IsDirected)
        {
          mobjTarget.AddInEdgeAt(this, targetPos,objTargetEdge);
        }
        else
        {
          mobjTarget.AddOutEdgeAt(this, targetPos,objTargetEdge);
        }
      }
    }

    /// <summary>
    /// Passing this edge for either side leaves that end untouched.
    /// </summary>
    internal void MoveEdge4(GmpEdge objSourceEdge, GmpEdge objTargetEdge, GmpListPos sourcePos, GmpListPos targetPos)
    {
      mobjGraph.ClearReversal(this);
      if (objSourceEdge != this)
      {
        //remove previously origin-edge from list
        mobjSource.RemoveEdge(this);
        mobjSource = objSourceEdge.Source;
        if (mobjGraph.IsDirected)
        {
          mobjSource.AddOutEdgeAt(this, sourcePos, objSourceEdge);
        }
        else
        {
          mobjSource.AddOutEdgeAt(this, sourcePos, objSourceEdge);
        }
      }
      if (objTargetEdge != this)
      {
        //remove previously target-edge from list
        mobjTarget.RemoveEdge(this);
        mobjTarget = objTargetEdge.Target;
        if (mobjGraph.IsDirected)
        {
          mobjTarget.AddInEdgeAt(this, targetPos, objTargetEdge);
        }
        else
        {
          mobjTarget.AddOutEdgeAt(this, targetPos, objTargetEdge);
        }
      }

    }

  }
}
