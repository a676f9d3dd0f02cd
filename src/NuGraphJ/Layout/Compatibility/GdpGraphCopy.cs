/*
 * Builds a working copy of a graph and keeps maps in both directions between the copy's nodes and
 * edges and the original's, so layout steps can change the copy and still trace each piece back.
 * The constructor copies the graph, fills the maps using the copy's links back to the original,
 * then deletes any excluded edges from the copy. Each original edge maps to a chain of copy edges
 * that starts as a single edge. SplitEdge lengthens a chain with a placeholder node and edge.
 * ReverseEdge turns a whole chain around and flips a flag that records the reversal.
 */
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using System;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    public class GdpGraphCopy
    {
        // Original
        private GmpGraph mobjGraphG;
        
        // Copy
        private GmpGraph mobjGraphH;

        private GmpNodeArray<GmpNode> mobjNodeInG_To_NodeInH;
        /// <summary>
        /// The same list object is stored here and in mobjEdgeInH_To_ChainInH for every edge of the
        /// chain, so a change made through one map shows in the other.
        /// </summary>
        private GmpEdgeArray<GmpEdgeList> mobjEdgeInG_To_ChainInH;
        /// <summary>
        /// True after an odd number of ReverseEdge calls on the original edge, false after an even
        /// number.
        /// </summary>
        private GmpEdgeArray<bool> mblnReversedChainInH;
    
        /// <summary>
        /// The arrays indexed by copy nodes and edges are the only ones CheckArraySizeH grows,
        /// because new nodes and edges are only ever created in the copy.
        /// </summary>
        private GmpNodeArray<GmpNode> mobjNodeInH_To_NodeInG;
        private GmpEdgeArray<GmpEdgeList> mobjEdgeInH_To_ChainInH;           
        private GmpEdgeArray<GmpEdge> mobjEdgeInH_To_EdgeInG;


        // ==== Ctor ==================================================================
	
        public GdpGraphCopy(GmpGraph Graph)
            : this(Graph, (GmpEdgeList)null)
        { 
        }

        /// <summary>
        /// ExcludeEdges holds edges of the original graph. Their copies are removed from the copy
        /// graph, and their chains are left empty rather than null.
        /// </summary>
        public GdpGraphCopy(GmpGraph Graph, GmpEdgeList ExcludeEdges)
        { 
            // Original
            mobjGraphG = Graph;
            
            // Copy
            mobjGraphH = mobjGraphG.Copy(); 
          
            // Arrays
            mobjNodeInG_To_NodeInH = new GmpNodeArray<GmpNode>(mobjGraphG, null);
            mobjEdgeInG_To_ChainInH = new GmpEdgeArray<GmpEdgeList>(mobjGraphG, null);
            mblnReversedChainInH = new GmpEdgeArray<bool>(mobjGraphG, false);
            
            mobjNodeInH_To_NodeInG = new GmpNodeArray<GmpNode>(mobjGraphH, null);
            mobjEdgeInH_To_ChainInH = new GmpEdgeArray<GmpEdgeList>(mobjGraphH, null);
            mobjEdgeInH_To_EdgeInG = new GmpEdgeArray<GmpEdge>(mobjGraphH, null);         
        
            // ---- copy nodes ----
            foreach (GmpNode Node in mobjGraphH.AllNodes)
            {                     
                // Indexing the copy graph by one of its nodes gives the original node it was
                // copied from. The edge loop relies on the same lookup for edges.
                GmpNode NodeG = (GmpNode)mobjGraphH[Node];
              
                mobjNodeInG_To_NodeInH[NodeG] = Node;
                mobjNodeInH_To_NodeInG[Node] = NodeG; 
            }
        
            // ---- copy edges ----
            foreach (GmpEdge Edge in mobjGraphH.AllEdges)
            { 
                GmpEdge  EdgeG = (GmpEdge)mobjGraphH[Edge];
                
                // Every chain starts with exactly one copy edge, and the original edge counts as
                // not reversed.
                GmpEdgeList Chain = new GmpEdgeList();
                Chain.AddLast(Edge);
                           
                mobjEdgeInG_To_ChainInH[EdgeG] = Chain;                                         
                             
                mobjEdgeInH_To_ChainInH[Edge] = Chain;
                mobjEdgeInH_To_EdgeInG[Edge] = EdgeG;
                
                mblnReversedChainInH[EdgeG] = false;
            }
            
            // ---- delete excluded edges ----
            if (ExcludeEdges != null)
            { 
                foreach (GmpEdge Edge in ExcludeEdges)
                { 
                    GmpEdgeList Chain = mobjEdgeInG_To_ChainInH[Edge];
                    
                    GmpEdge EdgeInH = Chain.First; 
                    // An empty chain is what makes ContainsEdge report false for an excluded edge.
                    Chain.Clear();

                    // The copy edge's entries are cleared before the edge is deleted from the copy
                    // graph.
                    mobjEdgeInH_To_ChainInH[EdgeInH] = null;
                    mobjEdgeInH_To_EdgeInG[EdgeInH] = null;
                    
                    mobjGraphH.DeleteEdge(EdgeInH);
                }    
            }                      
        }

        // ----------------
          
        private void CheckArraySizeH(int lngIncEdges, int lngIncNodes)
        {   
            // ---- edges ---- 
            int lngMaxIndex = mobjEdgeInH_To_ChainInH.MaxIndex;
            // For example, with MaxIndex 100, EdgeIndex 100 and one added edge, 101 exceeds 100,
            // so the limit becomes 601.
            int lngEdgeIndex = mobjGraphH.EdgeIndex + lngIncEdges;
            
            if (lngEdgeIndex > lngMaxIndex)
            { 
                // Adding 500 of headroom means a run of splits does not resize the arrays on every
                // call.
                lngEdgeIndex += 500;
                     
                mobjEdgeInH_To_ChainInH.MaxIndex = lngEdgeIndex;
                mobjEdgeInH_To_EdgeInG.MaxIndex = lngEdgeIndex;
            }
             
            // ---- nodes ----
            lngMaxIndex = mobjNodeInH_To_NodeInG.MaxIndex;
            int lngNodeIndex = mobjGraphH.NodeIndex + lngIncNodes;
            
            if (lngNodeIndex > lngMaxIndex)
            { 
                lngNodeIndex += 500;
                     
                mobjNodeInH_To_NodeInG.MaxIndex = lngNodeIndex;
            }
        }
    
    
        // === Original ================================================================
    
        public GmpGraph OriginalGraph 
        { 
            get { return mobjGraphG; }
        }
            
        // ---- node ----
    
        public GmpNode OriginalNode(GmpNode Node)
        { 
            return mobjNodeInH_To_NodeInG[Node];
        }
    
        // ---- edge ----
	
        public GmpEdge OriginalEdge(GmpEdge Edge)
        { 
            return mobjEdgeInH_To_EdgeInG[Edge];
        }   


        // === Copy =================================================================
        
        public GmpGraph CopyGraph
        { 
            get { return mobjGraphH; }
        }     
             
        // ---- node ----
    
        public GmpNode CopyNode(GmpNode NodeInOriginal) 
        { 
            return mobjNodeInG_To_NodeInH[NodeInOriginal];
        }

        // ---- edge ----
	
        public bool ContainsEdge(GmpEdge EdgeInOriginal)
        { 
            // Takes an original edge, which must have been present when the copy was made, so that
            // its chain is not null.
            return CopyChain(EdgeInOriginal).Count > 0;
        }

        public GmpEdgeList CopyChain(GmpEdge EdgeInOriginal)
        { 
            return mobjEdgeInG_To_ChainInH[EdgeInOriginal];
        }
    
        public bool IsReversed(GmpEdge EdgeInOriginal)
        {
            return mblnReversedChainInH[EdgeInOriginal];
        }
    
    
        // === Copy of Copy ====================================================

        public GmpEdgeList Chain(GmpEdge Edge)
        { 
            return mobjEdgeInH_To_ChainInH[Edge];
        }
    
        public bool IsDummyNode(GmpNode Node)
        { 
            // Only nodes created after the copy, such as split nodes, have no original node.
            return mobjNodeInH_To_NodeInG[Node] == null;
        }
    
        public bool IsDummyEdge(GmpEdge Edge)
        { 
            // Pieces produced by SplitEdge still map to their original edge, so they do not count
            // as dummy edges.
            return mobjEdgeInH_To_EdgeInG[Edge] == null;
        }
    
          
        // === Manipulation =======================================================
        
        public void ReverseEdge(GmpEdge EdgeInOriginal)
        {
            // The copy edges are reversed in the graph and the list order is reversed as well, so
            // the chain still runs from its first node to its last.
            GmpEdgeList Chain = CopyChain(EdgeInOriginal);
            // Reverse edges in the copied graph
            mobjGraphH.ReverseEdges(Chain);
            
            // reverse chain
            Chain.Reverse();
            
            mblnReversedChainInH[EdgeInOriginal] = ! mblnReversedChainInH[EdgeInOriginal];
        }
                
        /// <summary>
        /// Takes a copy edge u-&gt;v and returns the new edge. Afterwards the given edge runs
        /// u-&gt;w and the new edge runs w-&gt;v, where w is a new placeholder node.
        /// </summary>
        public GmpEdge SplitEdge(GmpEdge Edge)
        { 
            // Makes room in the copy-indexed arrays for the one node and one edge this split adds.
            CheckArraySizeH(1, 1);  
            // process edge
            GmpEdge EdgeH = Edge;
                 
            // ---- create new node ----
            GmpNode NewNodeH = mobjGraphH.CreateNode();
              
            // ---- create new edge ----
            GmpEdge NewEdgeH = mobjGraphH.CreateEdge(NewNodeH, EdgeH.Target);
             
            // ---- retarget EdgeH ----
            mobjGraphH.MoveEdge2(EdgeH, EdgeH, NewNodeH, GmpListPos.After);
                                         
            // ---- copy datastructure
        
            // nodes
            mobjNodeInH_To_NodeInG[NewNodeH] = null;
            
            // edges
            GmpEdgeList Chain = mobjEdgeInH_To_ChainInH[EdgeH];
             
            mobjEdgeInH_To_ChainInH[NewEdgeH] = Chain; 
            // Inserting the new edge right after the split edge keeps the chain in path order.
            // Splitting the first edge of chain [a] gives [a, new].
            Chain.AddAfter(NewEdgeH, EdgeH);
            // The new edge maps to the same original edge as the edge it was split from.
            mobjEdgeInH_To_EdgeInG[NewEdgeH] = mobjEdgeInH_To_EdgeInG[EdgeH];
              
            // Return the new edge
            return NewEdgeH;
        } 
    }
}
