/*
 * Measures faces of an embedded graph by walking FaceCycleSucc links, and picks the edge that
 * stands for the largest face at a node, across an edge or over the whole graph. FaceCycleLength
 * is the shared counting step; the other methods call it or repeat its walk inline. Each walk
 * assumes that FaceCycleSucc leads back to the starting edge, which is what lets the loop end.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
   public static class MUtility
   {
      public static int 
      FaceCycleLength(
         GmpEdge Edge
         )
      {
         // Counts edges, the starting edge included, until the successor chain returns to Edge, so
         // an edge that is its own successor gives 1.
         int _Length = 0;
         GmpEdge _CurrEdge = Edge;
         do
         {
            _Length++;
            _CurrEdge = _CurrEdge.FaceCycleSucc;
         }
         while( _CurrEdge != Edge );
         return _Length;
      }
      public static GmpEdge 
      MaxFaceOnNode(
         GmpNode Node
         )
      {
         GmpNode _Node = Node;
         GmpEdge _MaxFaceEdge = null;
         int _MaxLength = 0;
         int _CurrLen;
         foreach( GmpEdge _Edge in _Node.AdjEdges )
         {
            _CurrLen = FaceCycleLength( _Edge );
            // The strict comparison keeps the first edge on ties. Every face length is at least 1,
            // so null comes back only when the node has no adjacent edges.
            if( _CurrLen > _MaxLength )
            {
               _MaxFaceEdge = _Edge;
               _MaxLength = _CurrLen;
            }
         }
         return _MaxFaceEdge;
      }
      public static GmpEdge 
      MaxFaceOnEdge(
         GmpEdge Edge
         )
      {
         GmpEdge _MaxFaceEdge = null;
         // On equal lengths the reversal wins.
         if( FaceCycleLength( Edge ) > FaceCycleLength( Edge.Reversal ) )
         {
            _MaxFaceEdge = Edge;
         }
         else
         {
            _MaxFaceEdge = Edge.Reversal;
         }
         return _MaxFaceEdge;
      }
      public static GmpEdge
      MaxFaceOnGraph(
         GmpGraph Graph
         )
      {
         GmpGraph _Graph = Graph;
         // Marks each edge once its face has been walked, so every face is scanned only once,
         // whichever of its edges the outer loop reaches first.
         GmpEdgeMap<bool> _Visited = new GmpEdgeMap<bool>( _Graph.AllEdges, false );
         GmpEdge _MaxFaceEdge = null;
         int _MaxFaceLen = 0;
         foreach( GmpEdge _2ndEdge in _Graph.AllEdges )
         {
            if( _Visited[_2ndEdge] == false )
            {
               GmpEdge _ActMaxFaceEdge = null;
               int _ActMaxFaceLen = 0;
               int _ActFaceLen = 0;
               GmpEdge _CurrEdge = _2ndEdge;
               do
               {
                  _ActFaceLen++;
                  _Visited[_CurrEdge] = true;
                  // Within a face, the chosen edge is the first whose source has the highest
                  // out-degree. For example, sources with out-degree 2, 4, 4 pick the second edge.
                  int _Len = _CurrEdge.Source.OutDegree;
                  if( _Len > _ActMaxFaceLen )
                  {
                     _ActMaxFaceEdge = _CurrEdge;
                     _ActMaxFaceLen = _Len;
                  }
                  _CurrEdge = _CurrEdge.FaceCycleSucc;
               }
               while( _CurrEdge != _2ndEdge );
               // The longest face wins, and the first one wins on ties. The returned edge is that
               // face's highest-out-degree edge rather than the face's first edge, and it is null
               // if the graph has no edges.
               if( _ActFaceLen > _MaxFaceLen )
               {
                  _MaxFaceEdge = _ActMaxFaceEdge;
                  _MaxFaceLen = _ActFaceLen;
               }
            }
         }
         return _MaxFaceEdge;
      }
   }
}
