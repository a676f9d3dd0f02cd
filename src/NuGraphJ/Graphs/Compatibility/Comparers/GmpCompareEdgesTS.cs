using System;
using System.Collections.Generic;
using Compat = i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility.Comparers
{
   /// <summary>
   ///   An IComparer&lt;GmpEdge&gt; that can be used to sort the elements of a
   ///   collection into there <strong>gmpTgt\gmpSrc</strong> (target-source) 
   ///   index ordering.
   /// </summary>
   /// <seealso cref="GmpCompareEdgesST"/>
   /// <seealso cref="Collections.NgLinkedList{T}|NgLinkedList&lt;GmpEdge>.Sort"/>
   /// <seealso cref="Collections.NgList.Sort{T}(IList{T}, IComparer{T})|NgList.Sort&lt;GmpEdge>"/>
   public class GmpCompareEdgesTS : IComparer<GmpEdge>
   { 
      #region Constructors

      /// <summary>
      ///   Creates a new GmpCompareEdgesTS.
      /// </summary>
      public GmpCompareEdgesTS()
      {
      }

      #endregion

      #region Public Methods

      #region IComparer<GmpEdge> Members

      /// <summary>
      ///   Compares two <see cref="Graphs.Compatibility.GmpEdge">GmpEdges</see> for 
      ///   ordering based on their <strong>GmpTgt\GmpSrc</strong> (target\source) indexes.
      /// </summary>
      /// <param name="objEdge1">
      ///   A reference to the first edge of the comparison.
      /// </param>
      /// <param name="objEdge2">
      ///   A reference to the second edge of the comparison.
      /// </param>
      /// <returns>
      ///   -1 if <paramref name="objEdge1"/> is <em>less than</em> <paramref name="objEdge2"/>;
      ///   0 if <paramref name="objEdge1"/> is <em>equal to</em> <paramref name="objEdge2"/>;
      ///   1 if <paramref name="objEdge1"/> is <em>greater than</em> <paramref name="objEdge2"/>.
      /// </returns>
      public int Compare(GmpEdge objEdge1, GmpEdge objEdge2)
      {
         int lngReturn = 0;

         try
         {
            // Orders by target SeqId first, and by source only when the targets are equal.
            // Example: (5→1) comes before (0→2), and (0→2) before (3→2).
            if (objEdge1.Target.SeqId < objEdge2.Target.SeqId)
            {
               lngReturn = -1;
            }
            else if (objEdge1.Target.SeqId > objEdge2.Target.SeqId)
            {
               lngReturn = 1;
            }
            else if (objEdge1.Source.SeqId < objEdge2.Source.SeqId)
            {
               lngReturn = -1;
            }
            else if (objEdge1.Source.SeqId > objEdge2.Source.SeqId)
            {
               lngReturn = 1;
            }
            else
            {
               // Edges with identical endpoints compare equal, so their relative order is left to
               // the sort.
               lngReturn = 0;
            }
         }
         catch (Exception exc)
         {
            String err = exc.Message;
            lngReturn = 0;
            throw;
         }

         return lngReturn;
      }

      #endregion //IComparer<GmpEdge> Members

      #endregion //Public Methods
   }
}
