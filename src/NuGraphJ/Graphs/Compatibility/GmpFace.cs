/*
 * Represents one face of a combinatorial embedding as the cycle of edges reached by following
 * FaceCycleSucc from a start edge, with a sequence number taken from the graph's FaceIndex.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  /// <summary>
  /// Encapsulates a face in a combinatorial embedding.
  /// </summary>
  public sealed class GmpFace : i2.Notebook.NuGraphJ.INgSequenced
  {

    private GmpGraph mobjGraph;
    private int mlngIndex;
    private GmpEdgeList mobjAdjEdgeList;

    // constructor
    public GmpFace(GmpEdge firstEdge)
    {
      mobjGraph = firstEdge.Graph;
      mlngIndex = mobjGraph.FaceIndex;
      mobjAdjEdgeList = new GmpEdgeList();
      Initialise(firstEdge);
    }

    public GmpGraph Graph { get { return mobjGraph; } }
    public int SeqId { get { return mlngIndex; } }
    /// <summary>
    /// A face with index 3 is labelled f3.
    /// </summary>
    public string Label { get { return "f" + mlngIndex; } }

    public void Initialise(GmpEdge firstEdge)
    {
      // Clearing first lets a face be rebuilt; the walk sets each edge's AdjFace, needs every
      // Reversal set, and stops only on returning to firstEdge.
      mobjAdjEdgeList.Clear();
      GmpEdge e = firstEdge;
      do
      {
        mobjAdjEdgeList.AddLast(e);
        e.AdjFace = this;
        e=e.FaceCycleSucc;
      } while (e != firstEdge);
    }

    public i2.Notebook.NuGraphJ.Collections.INgCursor<GmpEdge> AdjEdges { get { return mobjAdjEdgeList; } }
  }
}
