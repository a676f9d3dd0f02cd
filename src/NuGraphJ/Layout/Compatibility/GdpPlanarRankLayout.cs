using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Layout.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{

    /// <summary>This class provides planarization-based layered diagram layout 
    /// for directed graphs. It works by building a layer assignment + node 
    /// ordering projection of the graph (a layered planar map) such that 1) all 
    /// reversed edges in the given graph are also drawn reversed in the 
    /// projection, and 2) the projection is as close as possible to being 
    /// planar.</summary>
    public class GdpPlanarRankLayout : LayoutAlgorithmBase<GmpGraph, GmpNode, GmpEdge>
    {

        /// <summary>Reference to the graph that we are laying out.</summary>
        private GmpGraph mobjTheGraph = null;

        /// <summary>Reference to the layout that we are calculating.</summary>
        private GdpLayout mobjTheLayout = null;

        /// <summary>Edge used to specify which face we embed the graph's 
        /// faces in.</summary>
        private GmpEdge mobjTheBaseEdge = null;

        /// <summary>Used to specify which face of the base edge we are 
        /// supposed to embed the graph's faces in.</summary>
        private Boolean mblnTheBaseFlip = false;

        /// <summary>Used to specify whether to embed non-planar edges in an 
        /// initial planar map.</summary>
        private Boolean mblnEmbedNonPlanar = true;

        /// <summary>Used to specify whether to embed non-planar edges with 
        /// curves.</summary>
        private Boolean mblnCurvedEdges = false;

        /// <summary>Used to sort vertices during a block embed.</summary>
        private System.Collections.Generic.IComparer<GmpNode> mobjNodeComparer = null;

        /// <summary>Distance between the layers in the hierarchical layout 
        /// result.</summary>
        private Double mdblLayerSeparation = 80;

        /// <summary>Distance imposed between nodes on layout result.</summary>
        private Double mdblNodeSeparation = 80;

        /// <summary>Orientation specification for the hierarchical layout 
        /// result.</summary>
        private GdpHierarchyOrientation menmOrientation 
            = GdpHierarchyOrientation.TopToBottom;

        /// <summary>Layer justification specified for the hierarchical layout 
        /// result.</summary>
        private GdpLayerJustification menmJustification 
            = GdpLayerJustification.Middle;

        /// <summary>Creates a new instance of the Sugiyama layout object
        /// suitable for drawing the given graph. Specifying
        /// a base edge enables us to control which face of the graph is 
        /// embedded on the face of the given edge. For specified
        /// edge e, the new instance of the layout object will embed the graph's
        /// faces on the left side of e if visitedBaseFlip is equal to
        /// false and the right side of e if visitedBaseFlip is equal to
        /// true. If visitedBaseEdge is equal to null, the given graph is
        /// embedded on the outer face.</summary>
        /// <para>
        /// Layout parameters set to default values. Note that both visitedGraph
        /// and visitedLayout may be changed if necessary. This enables graph or 
        /// layout objects to be cached and enables dynamic changing of the 
        /// graph to be laid out.
        /// </para>
        /// <param name="visitedGraph">Graph object to be laid out.</param>
        /// <param name="layout">Layout object to which the laid-out graph will 
        /// be written.</param>
        public GdpPlanarRankLayout(GmpGraph visitedGraph, GdpLayout layout) 
            : this(visitedGraph, layout, NgCancellationToken.None) { }

        /// <summary>Creates a new instance of the layout object for the 
        /// given graph. Note that both visitedGraph and
        /// visitedLayout may be changed if desired. This enables
        /// graph or layout objects to be cached and enables dynamic changing of 
        /// the graph to be laid out. Specifying a base edge enables us to
        /// control which face of the graph is embedded on the face of the 
        /// given edge. For specified edge e, the new instance of the 
        /// layout object will embed the graph's faces on the left side of e if 
        /// visitedBaseFlip is equal to false and the right side of e if 
        /// visitedBaseFlip is equal to true. If visitedBaseEdge is 
        /// equal to null, the given graph is embedded on the outer face.
        /// </summary>
        /// <param name="visitedGraph">Graph object to be laid out.</param>
        /// <param name="layout">Layout object to which the laid-out graph will 
        /// be written.</param>
        /// <param name="cancelToken">Interface used to determine whether to 
        /// cancel the current computation.</param>
        public GdpPlanarRankLayout(GmpGraph visitedGraph, GdpLayout layout, 
            NgCancellationToken cancelToken) : 
            base(visitedGraph, layout, cancelToken)
        {
            mobjTheGraph = visitedGraph;
            mobjTheLayout = layout;

            mobjTheBaseEdge = null;
            mblnTheBaseFlip = false;

            mblnEmbedNonPlanar = true;
            mblnCurvedEdges = false;
            mobjNodeComparer = null;

            mdblLayerSeparation = 80;
            mdblNodeSeparation = 80;

            menmOrientation = GdpHierarchyOrientation.TopToBottom;
            menmJustification = GdpLayerJustification.Middle;
        }

        /// <summary>The graph we are laying out.</summary>
        public GmpGraph Graph
        {
            get { return mobjTheGraph; }
        }

        /// <summary>Edge used to specify which face we embed the graph's
        /// faces in.</summary>
        public GmpEdge BaseEdge
        {
            get { return mobjTheBaseEdge; }
            set { mobjTheBaseEdge = value; }
        }

        /// <summary>Face of the baseEdge we embed the graph's faces on. Note
        /// that baseEdge must also be specified.</summary>
        public Boolean BaseFlip
        {
            get { return mblnTheBaseFlip; }
            set { mblnTheBaseFlip = value; }
        }

        /// <summary>The vertical distance to be imposed between the nodes on 
        /// different layers. The Y coordinate separation between layers.
        /// </summary>
        public Double LayerSeparation
        {
            get { return mdblLayerSeparation; }
            set { mdblLayerSeparation = value; }
        }

        /// <summary>The horizontal distance between nodes. The X 
        /// coordinate separation between nodes within a given layer.
        /// </summary>
        public Double NodeSeparation
        {
            get { return mdblNodeSeparation; }
            set { mdblNodeSeparation = value; }
        }

        /// <summary>The layer orientation, i.e., the direction of edges in the 
        /// layered drawing.</summary>
        public GdpHierarchyOrientation Orientation
        {
            get { return menmOrientation; }
            set { menmOrientation = value; }
        }

        /// <summary>How to align nodes on a common layer if they do not match 
        /// in cross-sectional sizes. I.e. if nodes do not have the same width 
        /// for a top-to-bottom orientation, or the same height for a 
        /// left-to-right layout. The orthoganal coordinate
        /// justification for the nodes of different heights or widths 
        /// (different height/width nodes in the same layer).</summary>
        public GdpLayerJustification Justification
        {
            get { return menmJustification; }
            set { menmJustification = value; }
        }

        /// <summary>Whether to include edges with gaps or curves to avoid 
        /// crossing.</summary>
        public Boolean EmbedNonPlanar
        {
            get { return mblnEmbedNonPlanar; }
            set { mblnEmbedNonPlanar = value; }
        }

        /// <summary>Whether to include edge curves.</summary>
        public Boolean CurvedEdges
        {
            get { return mblnCurvedEdges; }
            set { mblnCurvedEdges = value; }
        }

        /// <summary>Optional ordering constraint on the graph's vertices. Used 
        /// to specify the cyclic clockwise order of the graph's vertices about 
        /// a vertex. If not specified, graph is embedded in an arbitrary 
        /// vertex order. Either a comparer, or explicit vertex order should be 
        /// specified.</summary>
        public IComparer<GmpNode> NodeComparer
        {
            get { return mobjNodeComparer; }
            set { mobjNodeComparer = value; }
        }

        /// <summary>Computes the layout.
        /// </summary>
        protected override void InternalCompute()
        {
            // Graphs of at most two nodes skip embedding, ranking and crossing reduction entirely;
            // the planar pipeline below assumes at least three nodes.
            if (DoSmallLayout())
            {
                return;
            }

            GdpHierarchy objHierarchy = DoBuildPlanarHierarchy();
            DoCrossingReduction(objHierarchy);
            DoPositionAssignment(objHierarchy);
        }

        /// <summary>Runs the layout algorithm on 0, 1, and 2 vertex graphs.
        /// </summary>
        /// <returns>Indicates whether the layout was small and completed.
        /// Returns false if the layout is not small. If the layout
        /// is small, this method lays out the graph and returns true.
        /// </returns>
        private Boolean DoSmallLayout()
        {
            Boolean blnDone = false;
            // Zero nodes still counts as done: edge paths are cleared and nothing is placed.
            // Graphs of one or two nodes return true here as well.
            if (mobjTheGraph.NodeCount <= 2)
            {
                blnDone = true;
                // Edge paths are cleared for every small graph, so no bends from an earlier layout
                // of the same layout object survive.
                mobjTheLayout.ClearAllEdgePaths();

                if (mobjTheGraph.NodeCount == 1)
                {
                    GmpNode objNode = mobjTheGraph.AllNodes.First;
                    mobjTheLayout.SetCenter(objNode, 0, 0);
                }
                else if (mobjTheGraph.NodeCount == 2)
                {
                    // With two nodes, placement follows the first edge if there is one, else the
                    // node order; the source goes at the origin and the target is offset
                    // along the layer axis.
                    GmpEdge objEdge = mobjTheGraph.AllEdges.First;
                    List<GmpNode> objNodes = new List<GmpNode>(mobjTheGraph.AllNodes);
                    GmpNode n1 = (objEdge != null) ? objEdge.Source : objNodes[0];
                    mobjTheLayout.SetCenter(n1, 0, 0);
                    // Non-short-circuit OR of two comparisons; both sides are plain enum tests, so
                    // the result equals ||.
                    Boolean blnVert = 
                        (menmOrientation == GdpHierarchyOrientation.TopToBottom) |
                        (menmOrientation == GdpHierarchyOrientation.BottomToTop);
                    GmpNode n2 = (objEdge != null) ? objEdge.Target : objNodes[1];
                    Double dblX = 0;
                    Double dblY = 0;
                    if (blnVert)
                    {
                        dblX = 0;
                        // Centres sit semi-height + separation + semi-height apart, so the facing
                        // borders are exactly LayerSeparation apart. For example, semi-heights 10
                        // and 15 with separation 80 put the second centre at Y = 105.
                        dblY = 
                            mobjTheLayout.GetSemiHeight(n1) + 
                            mdblLayerSeparation + 
                            mobjTheLayout.GetSemiHeight(n2);
                    }
                    else
                    {
                        dblY = 0;
                        // The horizontal case uses NodeSeparation rather than LayerSeparation,
                        // following the same border-to-border rule. For example, semi-widths 20
                        // and 30 with separation 80 give X = 130.
                        dblX = 
                            mobjTheLayout.GetSemiWidth(n1) + 
                            mdblNodeSeparation + 
                            mobjTheLayout.GetSemiWidth(n2);
                    }
                    mobjTheLayout.SetCenter(n2, dblX, dblY);
                    // The layout is built top-to-bottom or left-to-right and then mirrored, so
                    // inverting Y gives bottom-to-top and inverting X gives right-to-left.
                    if (menmOrientation == GdpHierarchyOrientation.BottomToTop)
                    {
                        mobjTheLayout.InvertY();
                    }
                    else if (menmOrientation == GdpHierarchyOrientation.RightToLeft)
                    {
                        mobjTheLayout.InvertX();
                    }
                }
            }

            return blnDone;
        }

        /// <summary>Constructs a layer/order projection of our 
        /// original graph, which we hope is as close to being a planar 
        /// partition/rotation system layered map as possible.</summary>
        /// <returns>New instance of our theGdpHierarchy object with 
        /// layers and order specified.</returns>
        private GdpHierarchy DoBuildPlanarHierarchy()
        {
            GmpEdge objEdgeST;
            GmpEdgeList objNonPlanarEdges;
            // Order matters: embedding yields the ST edge and the non-planar edges, ranking needs
            // both, and initial ordering needs the ranks stored in the hierarchy.
            GmpGraph objGraph = DoUpwardBlockEmbed(out objEdgeST, 
                out objNonPlanarEdges);
            GdpHierarchy objHierarchy = DoLayerAssignment(objGraph, 
                objEdgeST, objNonPlanarEdges);
            DoInitialOrderAssignment(objGraph, objEdgeST, 
                objNonPlanarEdges, objHierarchy);
            // The working map is cleared only after ordering, because DoInitialOrderAssignment
            // still reads its edge data to find the copied chains.
            objGraph.Clear();

            return objHierarchy;
        }

        /// <summary>Embeds our graph in an upward block tree, removing cycles 
        /// as necessary.</summary>
        /// <param name="objEdgeST">Directed edge specifying the graph's 
        /// spanning cycle. The edge's target node will be the root of the
        /// block tree.</param>
        /// <param name="objNonPlanarEdges">Set of edges in the
        /// given graph that are not drawn in the embedded graph. I.e. the
        /// ones that are cycle-removed, and non-embedded, but restored 
        /// non-planar edges.</param>
        /// <returns>A copy of the given graph, with specified edge 
        /// direction changes based on cycle removal heuristics. The returned 
        /// graph is an embedded map of the visited graph with edges removed
        /// that should be hidden to produce a layered planar drawing.
        /// </returns>
        private GmpGraph DoUpwardBlockEmbed(
            out GmpEdge objEdgeST, out GmpEdgeList objNonPlanarEdges)
        {
            GmpEdge objBaseEdge;

            // The copy holds each edge twice, once forward and once as its registered reversal, so
            // the embedder can walk both sides of every edge.
            GmpGraph objGraph = DoMakeTemporaryMap(out objBaseEdge);

            GmpEdge objOuterEdge;
            GmpEdgeMap<GdpAngleLabel> objAngleSpecs;
            GmpEdgeList objExclusionEdges;
            DoBlockEmbed(objGraph, objBaseEdge, out objOuterEdge, 
                out objAngleSpecs, out objExclusionEdges);

            // Pruning must run before the upward embed, which expects only the embedded edges to
            // be present.
            objNonPlanarEdges = DoPruneNonPlanarEdges(objGraph, objExclusionEdges);

            DoUpwardEmbed(objGraph, objOuterEdge, objAngleSpecs, 
                out objEdgeST);

            return objGraph;
        }

        /// <summary>Creates a local copy of the graph to mess with.</summary>
        /// <param name="objBaseEdge">The local copy of the base edge.</param>
        /// <returns>Copy of the graph, with a reversal edge added for each 
        /// edge.</returns>
        private GmpGraph DoMakeTemporaryMap(out GmpEdge objBaseEdge)
        {
            objBaseEdge = null;

            GmpGraph objGraph = mobjTheGraph.Copy();

            // Add a reversal for every edge in the graph.
            List<GmpEdge> objAllEdges = new List<GmpEdge>(objGraph.AllEdges);
            // The edge list is snapshotted first, because creating reversal edges while
            // enumerating AllEdges would modify the collection being iterated.
            foreach (GmpEdge objEdge in objAllEdges)
            {
                // The copy's edge data points back to the original edge; the reversal carries the
                // same original, so both directions map to one real edge.
                GmpEdge objOriginalEdge = (GmpEdge) objGraph[objEdge];
                GmpEdge objReversal = 
                    objGraph.CreateEdgeWithData(objEdge.Target, objEdge.Source, 
                    objOriginalEdge);
                objGraph.SetReversal(objEdge, objReversal);
                // If no copied edge maps to the base edge, or BaseEdge is null, objBaseEdge stays
                // null and the embedder receives null.
                if (objOriginalEdge == mobjTheBaseEdge)
                {
                    objBaseEdge = objEdge;
                }
            }

            return objGraph;
        }

        /// <summary>Embeds the given graphs exterior face on a face of a 
        /// specified edge, by adding degree-three nodes and trying to prevent
        /// excessive change in concavity between adjacent edges on a face.
        /// </summary>
        /// <param name="objGraph">Graph we are to embed, and have its faces bound
        /// on specified edge with added degree-three nodes.</param>
        /// <param name="objBaseEdge">The base edge in the given graph, 
        /// e.g., the left face of the edge is on the boundary after the 
        /// block embed of the exterior vertices.</param>
        /// <param name="objOuterEdge">The edge on the boundary of the embedded
        /// graph. I.e., the edge that is reversed from the 
        /// <c>objBaseEdge</c> argument.</param>
        /// <param name="objAngleSpecs">For each edge e of the embedded graph, 
        /// the angleSpec[e] is the concavity at the specified edge.</param>
        /// <param name="objNonPlanarEdges">The non-embedded edges to the
        /// upward embedded graph. I.e. the edge set, F, of the G = (E - F) 
        /// planarized graph.</param>
        private void DoBlockEmbed(GmpGraph objGraph, GmpEdge objBaseEdge, 
            out GmpEdge objOuterEdge, out GmpEdgeMap<GdpAngleLabel> objAngleSpecs, 
            out GmpEdgeList objNonPlanarEdges)
        {
            GdpBlockEmbedder objEmbed = new GdpBlockEmbedder();
            // The comparer may be null, in which case the embedder falls back to its own vertex
            // order.
            objEmbed.SetNodeComparer(this.mobjNodeComparer, false);
            objEmbed.DoBlockEmbedding(objGraph, objBaseEdge, this.mblnTheBaseFlip);
            objOuterEdge = objEmbed.OuterEdge;
            objAngleSpecs = objEmbed.AngleSpecs;
            objNonPlanarEdges = objEmbed.ExclusionEdges;
        }

        /// <summary>The Sugiyama algorithm requires a planar graph. 
        /// Non-planar graphs are converted into planar graphs by removing some 
        /// graph edges. Here, we workout which of these edges we are allowed 
        /// to put back to improve drawings. Since deletion of edges may make 
        /// some multi-edges single edges, these singles can also be restored.
        /// </summary>
        /// <param name="objGraph">The graph borders all have had degree-3 
        /// nodes added to maintain planarity! The graph is still not planar, 
        /// since we allow some edges back into the graph.</param>
        /// <param name="objAllNonPlanarEdges">Edges in the original graph that
        /// don't appear in, either as, or within, the given graph.
        /// Used to determine the overall non-planarity of the layout.
        /// </param>
        /// <returns>Newly constructed set of non-planar edges that are actually
        /// included in the layout (even if they appear to cross over each other).
        /// </returns>
        private GmpEdgeList DoPruneNonPlanarEdges(GmpGraph objGraph, 
            GmpEdgeList objAllNonPlanarEdges)
        {
            GmpEdgeList objCopy = new GmpEdgeList();

            // The exclusion list is walked in pairs, a forward edge and its reversal next to each
            // other. Each step consumes two entries, so the list length is expected to be even.
            GmpEdge objNonPlanarEdge = objAllNonPlanarEdges.First;
            while (objNonPlanarEdge != null)
            {
                GmpNode objNodeA = (GmpNode) objGraph[objNonPlanarEdge.Source];
                GmpEdge objEdge1 = (GmpEdge) objGraph[objNonPlanarEdge];
                GmpEdge objEdge2 = null;
                // Whichever member of the pair runs in the original direction is kept and hidden,
                // so it can be restored later; the other member is deleted.
                if (objNodeA == objEdge1.Source)
                {
                    objCopy.AddLast(objNonPlanarEdge);

                    objGraph.HideEdge(objNonPlanarEdge);

                    objEdge2 = objAllNonPlanarEdges.Succ(objNonPlanarEdge);
                    // The reversal is the next entry, so the cursor skips past it to the start of
                    // the following pair.
                    objNonPlanarEdge = objAllNonPlanarEdges.Succ(objEdge2);
                }
                else
                {
                    // Here the first entry of the pair is the reversal; it is deleted and the
                    // entry after it is kept as the forward edge.
                    objEdge2 = objNonPlanarEdge;
                    objNonPlanarEdge = objAllNonPlanarEdges.Succ(objNonPlanarEdge);

                    objCopy.AddLast(objNonPlanarEdge);

                    objGraph.HideEdge(objNonPlanarEdge);
                    objNonPlanarEdge = objAllNonPlanarEdges.Succ(objNonPlanarEdge);
                }
                // Deleting is permanent, unlike hiding, so only the kept member of each pair can
                // come back in DoRestoreNonPlanarEdges.
                objGraph.DeleteEdge(objEdge2);
            }

            return objCopy;
        }

        /// <summary>Heuristically, try to get a single edge out of each parallel 
        /// edge, based on concavity, etc. Delete the others, as they are really 
        /// making interior faces into exterior ones when they are put back in.
        /// Assumes the embedded graph has had an upward block embed performed
        /// on all its nodes. Ensures the side ordering between the embedded
        /// graph and its single parallel edges is upward.
        /// </summary>
        /// <param name="objGraph">Degenerated graph, with chains in place and
        /// angleSpec[e] defined for each non-degenerate edge, e.</param>
        /// <param name="objOuterEdge">The edge on the external boundary.</param>
        /// <param name="objAngleSpecs">angleSpec[e] represents the angle at which
        /// edge e leaves its source node, for the blockEmbed layout of the 
        /// graph.</param>
        /// <param name="objEdgeST">ST digraph used to build the overall 
        /// upward block tree for the embedding.</param>
        private void DoUpwardEmbed(GmpGraph objGraph, GmpEdge objOuterEdge, 
            GmpEdgeMap<GdpAngleLabel> objAngleSpecs, out GmpEdge objEdgeST)
        {
            // Makes an optimal X-monotone rectilinear layout of the given digraph.
            GmpEdgeMap<GdpAngleLabel> objUpwardAngleSpecs 
                = MDidimo.DoOptimalUpwardLabel(objGraph, objOuterEdge, objAngleSpecs);

            // Constructs the upward layout of graph.
            GmpEdge objOptimalExternalEdge 
                = SelectLargeOuterEdge(objOuterEdge, objUpwardAngleSpecs);
            GmpNodeMap<GmpEdgeList> objAboveTable;
            GmpNodeMap<GmpEdgeList> objBelowTable;
            MDidimo.DoOptimalUpwardEmbed(objGraph, objOptimalExternalEdge, 
                objUpwardAngleSpecs, out objAboveTable, out objBelowTable);

            // Creating special ST digraph of graph.
            GmpEdgeList objSpecialDigraph 
                = MDidimo.Do_Upward_ST_Digraph(objGraph, objUpwardAngleSpecs,
                    objAboveTable, objBelowTable);

            // Clear the data of the special digraph's edges.
            foreach (GmpEdge objSpEdge in objSpecialDigraph)
            {
                // Null edge data marks an edge as artificial. DoCalculateRanks weights these edges
                // and later loops skip them as having no real counterpart.
                objGraph[objSpEdge] = null;
            }

            // The first edge of the ST digraph is taken; its endpoints are also artificial, so
            // their data is nulled and the ranking drops them from the final ranks.
            objEdgeST = objSpecialDigraph.First; // Any edge will do
            objGraph[objEdgeST.Source] = null;
            objGraph[objEdgeST.Target] = null;

            // Number the edges in dfs order over the above table.
            GmpNodeMap<Boolean> theVisisted 
                = new GmpNodeMap<Boolean>(objGraph.AllNodes, false);
            // Edges never reached by the DFS get no entry, so the comparer used in SortEdges must
            // cope with missing keys.
            GmpEdgeMap<Int32> objEdgeOrder = new GmpEdgeMap<Int32>();
            {
                // The numbering starts at 0 and is incremented before use, so the first edge gets
                // order 1.
                Int32 lngOrderNum = 0;
                DoUpwardEmbedDfs(objEdgeST.Source, objGraph, objAboveTable,
                    theVisisted, objEdgeOrder, ref lngOrderNum);
            }

            // Delete the edges of the below table, then sort the remaining 
            // edges by their dfs order.
            foreach (KeyValuePair<GmpNode, GmpEdgeList> objPair 
                in objBelowTable)
            {
                GmpEdgeList objEdgeList = objPair.Value;
                // Below-table edges are deleted so that each pair of directions keeps only its
                // upward copy; the sort then fixes incidence order by the DFS numbering.
                objGraph.DeleteEdges(objEdgeList);
            }
            objGraph.SortEdges(new NgDictionaryComparer<GmpEdge,int>(objEdgeOrder));
        }

        /// <summary>Given the results of an upward block embedding, selects 
        /// a very negatively concave edge from the external boundary 
        /// (Selects the one with the largest source out-degree, if there are 
        /// multiple such edges).</summary>
        /// <param name="objOuterEdge">Edge on external boundary of embedded 
        /// graph.</param>
        /// <param name="objAngleLabels">angleSpec[e] is the angle label 
        /// (e.g., "L" implies concavity) for e.</param>
        /// <returns>Edge with very negative concavity whose source has the 
        /// largest out-degree.
        /// </returns>
        private GmpEdge SelectLargeOuterEdge(GmpEdge objOuterEdge, 
            GmpEdgeMap<GdpAngleLabel> objAngleLabels)
        {
            // If no boundary edge is labelled Large, null is returned and passed on to
            // DoOptimalUpwardEmbed.
            GmpEdge objSelectedEdge = null;

            GmpEdge objTraverser = objOuterEdge;
            // The walk follows FaceCycleSucc around the outer face and stops on returning to the
            // start edge, so each boundary edge is seen once.
            do
            {
                if (objAngleLabels[objTraverser] == GdpAngleLabel.Large)
                {
                    if (objSelectedEdge == null)
                    {
                        objSelectedEdge = objTraverser;
                    }
                    else
                    {
                        // A strict comparison keeps the first edge met on ties in out-degree.
                        if (objTraverser.Source.OutDegree > objSelectedEdge.Source.OutDegree)
                        {
                            objSelectedEdge = objTraverser;
                        }
                    }
                }
                objTraverser = objTraverser.FaceCycleSucc;

            } while (objTraverser != objOuterEdge);

            return objSelectedEdge;
        }       

        /// <summary>Does dfs order assignment on the given upward-embedded 
        /// graph. Used to ensure the proper side-ordering of edges in a 
        /// node's incidence order. An edge preceeds its parallel edges (e) if 
        /// it is to be drawn above the other parallel edges going from 
        /// objTheBaseNode to its target. (If it were drawn below we would 
        /// reverse the precedence relation in our traversal order.)
        /// Terminates as soon as we have ordered every edge.
        /// </summary>
        /// <param name="objNodeA">Sets edge order for above edges from A.
        /// </param>
        /// <param name="objGraph">Set of nodes/edges in upward block 
        /// tree.</param>
        /// <param name="objAboveTable">Specifies an upward ST digraph of 
        /// the A.</param>
        /// <param name="objVisited">Which nodes have we visited.</param>
        /// <param name="objEdgeOrder">The order of edges in <c>objNodeA</c>'s 
        /// incidence order.</param>
        /// <param name="lngOrderNum">Order index used to count the number of 
        /// edges traversed in the dfs, where index of one 
        /// indicates the first edge, and is numbered in dfs order.</param>
        private void DoUpwardEmbedDfs(GmpNode objNodeA, GmpGraph objGraph, 
            GmpNodeMap<GmpEdgeList> objAboveTable, GmpNodeMap<Boolean> objVisited, 
            GmpEdgeMap<Int32> objEdgeOrder, ref Int32 lngOrderNum)
        {
            objVisited[objNodeA] = true;
            GmpEdgeList objAboveEdges = objAboveTable[objNodeA];
            // Every above-edge gets a number when it is scanned, even when its target was already
            // visited, so numbering covers edges and not only tree edges.
            foreach (GmpEdge objEdge in objAboveEdges)
            {
                lngOrderNum = lngOrderNum + 1;
                objEdgeOrder[objEdge] = lngOrderNum;
                GmpNode objNodeB = objEdge.Target;
                // The visited check stops recursion at shared targets. Recursion depth can reach
                // the length of the longest upward path.
                if (!objVisited[objNodeB])
                {
                    DoUpwardEmbedDfs(objNodeB, objGraph, objAboveTable, 
                        objVisited, objEdgeOrder, ref lngOrderNum);
                }
            }
        }

        /// <summary>Once we've embedded the graph in an upward block tree, we 
        /// have to break up this embedding to force an actual partition/
        /// rotation graph embedding. Run the Graphviz acyclic digraph ranker 
        /// on the broken up graph, to determine it's optimal layer assignment.
        /// </summary>
        /// <param name="objGraph">The graph we've embedded with added 
        /// and omitted edges.</param>
        /// <param name="objEdgeST">The ST-graph in the map. Is used in ranking 
        /// to exclude others from it being a source or sink.</param>
        /// <param name="objNonPlanarEdges">Edges that are not drawn in the 
        /// embedded graph.</param>
        /// <returns>New instance of layered map object.</returns>
        private GdpHierarchy DoLayerAssignment(GmpGraph objGraph, 
            GmpEdge objEdgeST, GmpEdgeList objNonPlanarEdges)
        {
            // The first ranking is made without the non-planar edges, which are hidden at this
            // point, so they cannot create cycles.
            GmpNodeMap<Int32> objNodeRanks = DoCalculateRanks(objGraph, objEdgeST);

            Boolean blnReverse = DoRestoreNonPlanarEdges(objGraph, 
                objNodeRanks, objNonPlanarEdges);
            // Restoring or reversing edges changes the constraints, so ranks are recomputed on the
            // graph that now includes them.
            if (blnReverse)
            {
                objNodeRanks = DoCalculateRanks(objGraph, objEdgeST);
            }
            
            GmpNodeMap<Int32> objFinalRanks = new GmpNodeMap<Int32>();
            foreach (KeyValuePair<GmpNode, Int32> objPair in objNodeRanks)
            {
                GmpNode objNode = objPair.Key;
                Int32 lngRank = objPair.Value;
                // Nodes added by the embedding have null data and are skipped, so only real nodes
                // receive ranks.
                GmpNode objRealNode = (GmpNode) objGraph[objNode];
                if (objRealNode != null)
                {
                    // The ranker's ranks are shifted down by one, so the first layer of real nodes
                    // becomes 0.
                    objFinalRanks[objRealNode] = lngRank - 1;
                }
            }

            GdpGraphCopy objSaveGraph = null;
            // When non-planar edges are embedded, every edge of the original graph is copied, with
            // chains through dummy nodes. Otherwise the real counterparts of the non-planar edges
            // are passed so the copy leaves them out.
            if (this.mblnEmbedNonPlanar)
            {
                objSaveGraph = new GdpGraphCopy(mobjTheGraph);
            }
            else
            {
                // Eliminating the embedded planar edges (drawn as a series of
                // straigh line segments around dummy nodes).
                GmpEdgeList objNonEmbed = new GmpEdgeList();
                foreach (GmpEdge objNonPlanarEdge in objNonPlanarEdges)
                {
                    GmpEdge objRealEdge = (GmpEdge) objGraph[objNonPlanarEdge];
                    objNonEmbed.AddLast(objRealEdge);
                }
                objSaveGraph = new GdpGraphCopy(this.mobjTheGraph, objNonEmbed);
            }

            GdpHierarchy objHierarchy = new GdpHierarchy(objSaveGraph, objFinalRanks);

            // In the real graph, omit, i.e., hide not embed, the edges that are not in the 
            // planar/layer map we've just constructed.
            objGraph.HideEdges(objNonPlanarEdges);

            return objHierarchy;
        }

        /// <summary>Checks NonPlanarEdges for edges that are in the proper direction.
        /// These edges are restored to the graph, and reversed if needed.
        /// </summary>
        /// <param name="objGraph">Graph with removed cycle edges. Some of them will be 
        /// restored from here.</param>
        /// <param name="objNodeRanks">Node rank for the current embedding. Used to determine 
        /// if we can restore a given edge.</param>
        /// <param name="objNonPlanarEdges">The cycle edges that were removed. Some
        /// of them need to be restored.</param>
        /// <returns>Returns use as an indication of whether we restored and 
        /// reversed any of the NonPlanarEdges. The caller should re-rank the
        /// nodes if we return true to ensure a proper rank.</returns>
        private Boolean DoRestoreNonPlanarEdges(GmpGraph objGraph, 
            GmpNodeMap<Int32> objNodeRanks, GmpEdgeList objNonPlanarEdges)
        {
            // Edges must be restored before their ranks are compared and before any reversal,
            // because ReverseEdges works on edges that are present.
            objGraph.RestoreEdges(objNonPlanarEdges);

            GmpEdgeList objReverseCycles = new GmpEdgeList();
            GmpEdgeList objCheckReverse = new GmpEdgeList();
            foreach (GmpEdge objNonPlanarEdge in objNonPlanarEdges)
            {
                Int32 lngLeftRank = objNodeRanks[objNonPlanarEdge.Source];
                Int32 lngRightRank = objNodeRanks[objNonPlanarEdge.Target];
                // An edge pointing from a higher rank to a lower one runs against the layering and
                // is reversed.
                if (lngLeftRank > lngRightRank)
                {
                    objReverseCycles.AddLast(objNonPlanarEdge);
                }
                else if (lngLeftRank == lngRightRank)
                {
                    // Edges inside one rank cannot be drawn between layers. They are collected so
                    // a cycle-free orientation can be chosen, and re-ranking then separates their
                    // ends.
                    objCheckReverse.AddLast(objNonPlanarEdge);
                }
            }

            if (objCheckReverse.Count > 0)
            {
                // A small auxiliary graph holds only the same-rank edges. The greedy remover picks
                // which of them to reverse so these edges form no cycle.
                GmpGraph objTheGraph = new GmpGraph();
                GmpNodeMap<GmpNode> objVertexMap = new GmpNodeMap<GmpNode>();
                foreach (GmpEdge objEdge in objCheckReverse)
                {
                    GmpNode objVertex1 = objEdge.Source;
                    GmpNode objNode1 = null;

                    // The map ensures that one vertex shared by several same-rank edges becomes a
                    // single auxiliary node.
                    objVertexMap.TryGetValue(objVertex1, out objNode1);
                    if (objNode1 == null) 
                    {
                        objNode1 = objTheGraph.CreateNodeWithData(objVertex1);
                        objVertexMap[objVertex1] = objNode1;
                    }
                    GmpNode objNode2 = null;

                    objVertex1 = objEdge.Target;
                    objVertexMap.TryGetValue(objVertex1, out objNode2);
                    if (objNode2 == null)
                    {
                        objNode2 = objTheGraph.CreateNodeWithData(objVertex1);
                        objVertexMap[objVertex1] = objNode2;
                    }

                    objTheGraph.CreateEdgeWithData(objNode1, objNode2, objEdge);
                }

                GdpGreedyCycleRemoval objGreedyCycleRemoval = new GdpGreedyCycleRemoval();
                GmpEdgeList objRemoved = objGreedyCycleRemoval.DoCycleRemoval(objTheGraph);
                foreach (GmpEdge objEdge in objRemoved)
                {
                    // The auxiliary edge data holds the working-graph edge, so the reversal is
                    // applied to the working graph.
                    GmpEdge objRealEdge = (GmpEdge) objTheGraph[objEdge];
                    objReverseCycles.AddLast(objRealEdge);
                }
                objTheGraph.Clear();
            }

            // Reverse edges.
            objGraph.ReverseEdges(objReverseCycles);

            // True also when same-rank edges existed but none needed reversing, since those edges
            // still require re-ranking to span layers.
            Boolean blnReversedEdges = ((objReverseCycles.Count > 0) | (objCheckReverse.Count > 0));
            return blnReversedEdges;
        }

        /// <summary>Assigns graph nodes to ranks. Runs the Graphviz DAG ranker
        /// to do it.
        /// </summary>
        /// <param name="objGraph">Graph with a spanning cycle. Assigns ranks 
        /// based on the directed edges.</param>
        /// <param name="objEdgeST">A special directed edge, where the target 
        /// will be a rank source, and the source will be a rank sink.</param>
        /// <returns>Ranks in the returned graph are guaranteed to be nonempty. 
        /// Any gaps (length of edge's greater than one) have been erased.
        /// </returns>
        private GmpNodeMap<Int32> DoCalculateRanks(GmpGraph objGraph, GmpEdge objEdgeST)
        {
            GdpOptNodeRanking objOptRanking = new GdpOptNodeRanking();
            objOptRanking.BalanceRanks = true;
            objOptRanking.IsAcyclic = true;
            
            foreach (GmpEdge objEdge in objGraph.AllEdges)
            {
                GmpEdge objRealEdge = (GmpEdge) objGraph[objEdge];
                // Only artificial edges (null data) receive weights: the ST edge gets 1 and the
                // other artificial edges get 0, so they add no pull on lengths; real edges keep
                // the ranker's default.
                if (objRealEdge == null)
                {
                    if (objEdge == objEdgeST)
                    {
                        objOptRanking.SetEdgeWeight(objEdge, 1);
                    }
                    else
                    {
                        objOptRanking.SetEdgeWeight(objEdge, 0);
                    }
                }
            }
            
            GmpNodeMap<Int32> objNodeRanks = objOptRanking.DoRankAssignment(objGraph);
            return objNodeRanks;
        }

        /// <summary>Determines the initial order assignment of nodes as they appear 
        /// on a layer of the graph/rank map.</summary>
        /// <param name="objGraph">The upward-embedded cycle edge free graph.
        /// </param>
        /// <param name="objEdgeST">Special edge used to assign ranks.</param>
        /// <param name="objNonPlanarEdges">Cycle edges in the constructed
        /// embedding.</param>
        /// <param name="objHierarchy">Hierarchy object constructed in the last
        /// step.</param>
        private void DoInitialOrderAssignment(GmpGraph objGraph, GmpEdge objEdgeST, 
            GmpEdgeList objNonPlanarEdges, GdpHierarchy objHierarchy)
        {
            Int32 lngMaxRank = objHierarchy.MaxRank;
            // Index 0 is left unused, and ranks run from 1 to MaxRank; positions are therefore
            // 1-based per layer.
            Int32[] lngLayerSize = new Int32[lngMaxRank + 1];
            for (Int32 i = 1; i <= lngMaxRank; i++)
            {
                lngLayerSize[i] = 0;
            }

            GmpNodeMap<Int32> objPositions = new GmpNodeMap<Int32>();
            GdpGraphCopy objSaveGraph = objHierarchy.GraphCopy;
            foreach (GmpEdge objEdge in objGraph.AllEdges)
            {
                GmpEdge objRealEdge = (GmpEdge) objGraph[objEdge];
                if (objRealEdge != null)
                {
                    // Each real edge maps to its chain in the saved copy, and the chain's inner
                    // targets are dummy nodes, one per layer crossed.
                    GmpEdgeList objChain = objSaveGraph.CopyChain(objRealEdge);
                    GmpNode objNode = objChain.First.Source;
                    // Endpoints shared by several edges are positioned only once, at their first
                    // appearance; dummy nodes belong to exactly one chain, so they need no check.
                    if (!objPositions.ContainsKey(objNode))
                    {
                        Int32 r1 = objHierarchy.NodeRank(objNode);
                        lngLayerSize[r1] = lngLayerSize[r1] + 1;
                        objPositions[objNode] = lngLayerSize[r1];
                        // Locked nodes keep their initial order, so the planar order from the
                        // embedding survives crossing reduction.
                        objHierarchy.SetNodeLock(objNode, true);
                    }

                // Assign dummy nodes a position if needed.
                    for (GmpEdge e = objChain.First; e != objChain.Last; e = objChain.Succ(e))
                    {
                        GmpNode objDummyNode = e.Target;
                        Int32 r1 = objHierarchy.NodeRank(objDummyNode);
                        lngLayerSize[r1] = lngLayerSize[r1] + 1;
                        objPositions[objDummyNode] = lngLayerSize[r1];
                        objHierarchy.SetNodeLock(objDummyNode, true);
                    }

                    // If needed, assign target node a position.
                    GmpNode objLastNode = objChain.Last.Target;
                    if (!objPositions.ContainsKey(objLastNode))
                    {
                        Int32 r1 = objHierarchy.NodeRank(objLastNode);
                        lngLayerSize[r1] = lngLayerSize[r1] + 1;
                        objPositions[objLastNode] = lngLayerSize[r1];
                        objHierarchy.SetNodeLock(objLastNode, true);
                    }
                }
            }

            // Dummy nodes on non-planar chains get positions after all planar nodes of their layer
            // and are left unlocked, so crossing reduction may move them.
            if (this.mblnEmbedNonPlanar)
            {
                foreach (GmpEdge objNonPlanarEdge in objNonPlanarEdges)
                {
                    GmpEdge objRealEdge = (GmpEdge) objGraph[objNonPlanarEdge];
                    GmpEdgeList objChain = objSaveGraph.CopyChain(objRealEdge);
                    for (GmpEdge e = objChain.First; e != objChain.Last; e = objChain.Succ(e))
                    {
                        GmpNode objDummyNode = e.Target;
                        Int32 r1 = objHierarchy.NodeRank(objDummyNode);
                        lngLayerSize[r1] = lngLayerSize[r1] + 1;
                        objPositions[objDummyNode] = lngLayerSize[r1];
                    }
                }
            }

            objHierarchy.RestoreNodePos(objPositions);
        }

        /// <summary>Given the graph ranking layout (the graph-rank-projection
        /// YX-monotone drawing) assigns a node-order within each rank. 
        /// I.e., crossing-reducution.
        /// Tries to draw chains as straight as possible though.</summary>
        /// <param name="objHierarchy">The initial layered-order map of the
        /// upward-embedded graph.</param>
        private void DoCrossingReduction(GdpHierarchy objHierarchy)
        {
            GdpSugiyamaOrdering objOrdering = new GdpSugiyamaOrdering(objHierarchy);
            // Only the transpose heuristic is used, and the unconstrained two-layer sweep respects
            // the node locks set during initial ordering.
            objOrdering.ConstrainedTwoLayerHeuristic = false;
            objOrdering.TransposeHeuristic = true;
            objOrdering.DoOrderAssignment();
        }

        /// <summary>When given a fixed layer number and order projection, make
        /// a layout with coordinates fitting the given parameters as well as
        /// possible. I.e., the 3rd phase of Sugiyama - position assignment.
        /// </summary>
        /// <param name="objHierarchy">The initial hierarchy to lay out.</param>
        private void DoPositionAssignment(GdpHierarchy objHierarchy)
        {
            GdpOptHierarchyLayout objHierarchyLayout 
                = new GdpOptHierarchyLayout(objHierarchy, this.mobjTheLayout);
            // All layout settings are copied just before DoLayout, so later changes to this
            // object's properties do not affect a layout already computed.
            objHierarchyLayout.LayerSeparation = this.mdblLayerSeparation;
            objHierarchyLayout.NodeSeparation = this.mdblNodeSeparation;
            objHierarchyLayout.Orientation = this.menmOrientation;
            objHierarchyLayout.Justification = this.menmJustification;
            objHierarchyLayout.CurvedEdges = this.mblnCurvedEdges;
            objHierarchyLayout.DoLayout();
        }
    }

}
