/*
 * Wraps a GmpNode with its own SeqId, a parent block, a beyond count and an ordered list of
 * GmpBlock objects without repeats. The graph is taken from the node. ParentBlock and BeyondCount
 * can be changed only from inside the assembly.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
   public class GmpArtic : INgSequenced
   {
      #region Instance Data

      private GmpGraph mobjGraph;
      private int mlngIndex;
      private GmpNode mobjNode;
      private GmpBlockList mobjBlockList;
      private GmpBlock mobjParentBlock;
      private int mlngBeyondCount;

      #endregion

      #region Properties and Constructors

      public GmpGraph Graph
      {
         get { return mobjGraph; }
      }

      public int SeqId
      {
         get { return mlngIndex; }
      }

      public GmpNode Node
      {
         get { return mobjNode; }
      }

      public INgCursor<GmpBlock> Blocks
      {
         get { return mobjBlockList; }
      }

      public int BlockCount
      {
         get { return mobjBlockList.Count; }
      }

      public GmpBlock ParentBlock
      {
         get { return mobjParentBlock; }
         internal set { mobjParentBlock = value; }
      }

      public int BeyondCount
      {
         get { return mlngBeyondCount; }
         internal set { mlngBeyondCount = value; }
      }

      /// <summary>
      /// SeqId comes from lngIndex, not from the node.
      /// </summary>
      public GmpArtic(GmpNode objNode, int lngIndex)
      {
         mobjGraph = objNode.Graph;
         mlngIndex = lngIndex;
         mobjNode = objNode;
         mobjParentBlock = null;
         mlngBeyondCount = 0;
         mobjBlockList = new GmpBlockList();
      }

      #endregion

      #region Methods

      internal void AddBlock(GmpBlock objBlock)
      {
         // A block that is already listed is skipped, so adding it twice leaves one entry.
         if (!mobjBlockList.Contains(objBlock))
            mobjBlockList.AddLast(objBlock);
      }

      public void SortBlocks(IComparer<GmpBlock> CompareBlocks)
      {
         // The list order is set entirely by the supplied comparer.
         mobjBlockList.Sort(CompareBlocks);
      }

      #endregion
   }
}
