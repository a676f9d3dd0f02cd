/*
 * Builds the block–articulation tree of a graph. Biconnected components become GmpBlock objects,
 * articulation nodes become GmpArtic objects, and each block and artic is linked to those it
 * touches. The constructor computes the components and distributes every edge, its endpoints and
 * any artics into blocks. It then gives each isolated node its own block and picks a root block
 * near the centre. CalculateBeyonds walks the tree from a root, setting parent links and each
 * artic's count of nodes beyond it; WalkToCentralBlock uses those counts to move toward a balanced
 * root.
 */
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
  public class GmpBlockArticTree
  {

    private GmpGraph mobjGraph;
    private object mvarTreeProp;
    private GmpBlock mobjRootBlock;
    private GmpBlockList mobjBlockList;
    private GmpBlockMap<object> mobjBlockMap;
    private GmpArticList mobjArticList;
    private GmpArticMap<object> mobjArticMap;

    private GmpNodeMap<GmpArtic> mobjNodeArtic;
    private GmpNodeMap<GmpBlock> mobjNodeBlock;
    private GmpEdgeMap<GmpBlock> mobjEdgeBlock;

    public GmpGraph Graph { get { return mobjGraph; } }

    public object TreeProp { get { return mvarTreeProp; } set { mvarTreeProp = value; } }

    public GmpBlockArticTree(GmpGraph Graph)
    {
      mobjGraph = Graph;
      mobjRootBlock = null;
      mobjBlockList = new GmpBlockList();
      mobjBlockMap = new GmpBlockMap<object>();
      mobjArticList = new GmpArticList();
      mobjArticMap = new GmpArticMap<object>();
      mobjNodeArtic = new GmpNodeMap<GmpArtic>();
      mobjNodeBlock = new GmpNodeMap<GmpBlock>();
      mobjEdgeBlock = new GmpEdgeMap<GmpBlock>();
      Initialise();
    }

    private void Initialise()
    {
      GmpEdgeMap<int> objEdgeBlockNr = new GmpEdgeMap<int>();
      GmpNodeList objArticNodes = new GmpNodeList();
      // Fills the edge-to-block-number map and the articulation node list and returns the block
      // count; numbers serve as indexes 1 to lngBlocks, and slot 0 of objBlockNr stays unused.
      int lngBlocks = MComponents.BiConnectedComponents(mobjGraph,objEdgeBlockNr,objArticNodes);
      int lngI = 0;
      // Every node starts with a null artic, so only listed articulation nodes get one.
      mobjNodeArtic.Initialise(mobjGraph.AllNodes,null);
      GmpArtic objArtic;
      foreach(GmpNode n in objArticNodes)
      {
        lngI++;
        objArtic = new GmpArtic(n,lngI);
        mobjNodeArtic[n] = objArtic;
        mobjArticList.AddLast(objArtic);
      }

      GmpBlock[] objBlockNr = new GmpBlock[lngBlocks+1];
      GmpBlock objBlock;
      for (lngI = 1; lngI <= lngBlocks; lngI++)
      {
        objBlockNr[lngI] = new GmpBlock(mobjGraph,lngI);
        mobjBlockList.AddLast(objBlockNr[lngI]);
      }

      // Both endpoints of each edge join its block. A node in several blocks ends up with the last
      // block seen, which is corrected for articulation nodes after this loop.
      foreach(GmpEdge e in mobjGraph.AllEdges)
      {
        objBlock = objBlockNr[objEdgeBlockNr[e]];
        objBlock.AddEdge(e);
        mobjEdgeBlock[e] = objBlock;
        GmpNode n = e.Source;
        objBlock.AddNode(n);
        mobjNodeBlock[n] = objBlock;
        objArtic = mobjNodeArtic[n];
        if (objArtic != null)
        {
          objBlock.AddArtic(objArtic);
          objArtic.AddBlock(objBlock);
        }
        n = e.Target;
        objBlock.AddNode(n);
        mobjNodeBlock[n] = objBlock;
        objArtic = mobjNodeArtic[n];
        if (objArtic != null)
        {
          objBlock.AddArtic(objArtic);
          objArtic.AddBlock(objBlock);
        }
      }

      // Nodes without edges take blocks counting down from the highest number, one each, so the
      // component count must include a block for every isolated node.
      lngI = lngBlocks;
      foreach(GmpNode n in mobjGraph.AllNodes)
      {
         if(n.UEdges.Count == 0)
         {
           objBlock = objBlockNr[lngI];
           objBlock.AddNode(n);
           mobjNodeBlock[n] = objBlock;
           lngI--;
         }
      }

      // An articulation node's NodeBlock is pinned to the first block in its own list rather than
      // to whichever edge came last.
      foreach(GmpArtic a in mobjArticList)
      {
        GmpNode n = a.Node;
        GmpBlock b = a.Blocks.First;
        mobjNodeBlock[n] = b;
      }
      FindCentralBlock();
    }

    public INgCursor<GmpBlock> Blocks { get { return mobjBlockList; } }
    public int BlockCount { get { return mobjBlockList.Count; } }

    public GmpBlock RootBlock
    {
      get { return mobjRootBlock; }
      // A new root re-runs CalculateBeyonds from it, so ParentArtic, ParentBlock and BeyondCount
      // all match that root; assigning the current root does nothing.
      set 
      {
        if (value != mobjRootBlock)
        {
          mobjRootBlock = value;
          CalculateBeyonds(mobjRootBlock, null);
        }
      }
    }

    public GmpBlock NodeBlock(GmpNode node) { return mobjNodeBlock[node]; }
    public GmpBlock EdgeBlock(GmpEdge edge) { return mobjEdgeBlock[edge]; }
    public object this[GmpBlock block] { get { return mobjBlockMap[block]; } set { mobjBlockMap[block] = value; } }

    public INgCursor<GmpArtic> Artics { get { return mobjArticList; } }
    public int ArticCount { get { return mobjArticList.Count; } }
    public GmpArtic NodeArtic(GmpNode node) { return mobjNodeArtic[node]; }
    public object this[GmpArtic artic] { get { return mobjArticMap[artic]; } set { mobjArticMap[artic] = value; } }

    private void FindCentralBlock()
    {
      // Calculate the rootblock, given the current ParentArtic settings.
      // If node sizes are not uniform this may not give the optimum tree

      if (mobjBlockList.Count == 0)
      {
        mobjRootBlock = null;
        return;
      }

      // The walk starts from the first block in list order; the closing CalculateBeyonds also
      // replaces BeyondCount values that the walk rewrote.
      GmpBlock objStartBlock = mobjBlockList.First;
      if (mobjBlockList.Count == 1)
      {
        // Only one block, so it is rootblock
        mobjRootBlock = objStartBlock;
      }
      else
      {
        // Calculate the number of beyond nodes
        CalculateBeyonds(objStartBlock, null);
        // Start finding resultblock
        mobjRootBlock = WalkToCentralBlock(objStartBlock);
      }
      // calculate the beyondcounts, account for possibly new parentartics by setting new rootblock
      CalculateBeyonds(mobjRootBlock, null);
    }

    private int CalculateBeyonds(GmpBlock objBlock, GmpArtic objPreviousArtic)
    {
      // Calculate beyond nodecounts of all artics recursively
      // Result: number of nodes of problem with objBlock as root.

      objBlock.ParentArtic = objPreviousArtic;
      int lngNrOfBeyonds = 0;
      foreach (GmpArtic objArtic in objBlock.Artics)
      {
        if (objArtic != objPreviousArtic)
        {
          objArtic.ParentBlock = objBlock;
          int lngBeyondCount = 0;
          foreach (GmpBlock objNextBlock in objArtic.Blocks)
          {
            if (objNextBlock != objBlock)
            {
              // Subtracting 1 drops the shared articulation node, which the child block already
              // counts. Example: root {a,b,c} and child {c,d} via c: the child returns 2, c gets
              // BeyondCount 1, and the root returns 1 + 3 = 4, the distinct nodes a to d.
              lngBeyondCount += CalculateBeyonds(objNextBlock, objArtic) - 1;
            }
          }
          objArtic.BeyondCount = lngBeyondCount;
          lngNrOfBeyonds += lngBeyondCount;
        }
      }

      lngNrOfBeyonds += objBlock.NodeCount;
      return lngNrOfBeyonds;
    }

    private GmpBlock WalkToCentralBlock(GmpBlock objStartBlock)
    {
      // Walks in the direction of the block with more beyond nodes than the current block
      // Stops when the center of the tree seems to be reached.
      // (surrounding beyond nodecounts comparable).
      GmpBlock obj1 = objStartBlock;
      GmpBlock obj2 = null;
      GmpArtic objArticOld = null;
      int lngBeyondCountOld = 0;
      int lngVarPrev = 0;
      while (true)
      {
        int lngMaxBeyondCount = 0;
        GmpArtic objArticStart = null;
        int lngBeyondCount = 0;
        int lngVar;
        // Sums the current block's artic counts and picks the artic with the largest positive
        // count as the direction to move.
        foreach (GmpArtic objArtic in obj1.Artics)
        {
          lngBeyondCount += objArtic.BeyondCount;
          if (objArtic.BeyondCount > lngMaxBeyondCount)
          {
            objArticStart = objArtic;
            lngMaxBeyondCount = objArtic.BeyondCount;
          }
        }
        int lngWaarde;
        int lngMean = 0;
        // The spread is the mean absolute deviation of artic counts with integer division; a leaf
        // uses its single count. Counts 10 and 2 give mean 6 and spread 4.
        if (obj1.ArticCount > 1)
        {
          // Calculate the mean deviation
          lngMean = lngBeyondCount / obj1.ArticCount;
          lngVar = 0;
          foreach (GmpArtic objArtic in obj1.Artics)
          {
            if (objArtic.BeyondCount >= lngMean)
            {
              lngVar += objArtic.BeyondCount - lngMean;
            }
            else
            {
              lngVar += lngMean - objArtic.BeyondCount;
            }
          }
          lngVar = lngVar / obj1.ArticCount;
        }
        else
        {
          // Special case, leaf block
          lngMean = 0;
          lngVar = lngBeyondCount;
        }
        // Once a step fails to lower the spread, the previous block is taken as central, and the
        // artic crossed last gets its old count back.
        if (obj2 != null && lngVar >= lngVarPrev)
        {
          // The currentblock is the central block
          objArticOld.BeyondCount = lngBeyondCountOld;
          return obj2;
        }
        if (objArticStart == null)
        {
          break;
        }
        GmpBlock objNextBlock = null;
        int lngNextBeyondCount = 0;
        // Scores each other block at that artic by its nodes minus the shared one plus its other
        // artics' counts, and keeps the highest.
        foreach (GmpBlock objBlock in objArticStart.Blocks)
        {
          if (objBlock != obj1)
          {
            lngWaarde = objBlock.NodeCount - 1;
            foreach (GmpArtic objArtic in objBlock.Artics)
            {
              if (objArtic != objArticStart)
              {
                lngWaarde += objArtic.BeyondCount;
              }
            }
            if (lngWaarde > lngNextBeyondCount)
            {
              lngNextBeyondCount = lngWaarde;
              objNextBlock = objBlock;
            }
          }
        }
        if (objNextBlock == obj2)
        {
          break;
        }
        objArticOld = objArticStart;
        lngBeyondCountOld = objArticStart.BeyondCount;
        // Re-points the crossed artic's count to the current side. A 4-node block with counts 10
        // and 2, stepping into a block scoring 10, gives 12 - 10 + 4 - 1 = 5.
        objArticStart.BeyondCount = lngBeyondCount - lngNextBeyondCount + obj1.NodeCount - 1;
        lngVarPrev = lngVar;
        obj2 = obj1;
        obj1 = objNextBlock;
      }
      return obj1;
    }

  }
}
