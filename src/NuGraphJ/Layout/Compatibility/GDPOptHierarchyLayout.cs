/*
 * Computes final coordinates for a layered drawing and writes them onto the original graph's
 * layout. X positions come from a network-simplex problem over the copy graph, and y positions are
 * stacked rank by rank. The hierarchy supplies the copy graph, with its dummy nodes, and each
 * node's rank and order within its layer. The layout supplies node sizes and receives node centres
 * and edge bend points. DoLayout must run its three stages in order, because y spacing reads the x
 * positions and saving reads both. Left-right orientations are computed as if top-down and each
 * point is rotated at the end.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    public class GdpOptHierarchyLayout
    {
        private GdpHierarchy mobjHierarchy;
        private GdpGraphCopy mobjGraphCopy;
        /// <summary>
        /// Copy graph, including dummy nodes, on which all coordinates are computed; mobjTheGraph
        /// is the original graph whose nodes and edges receive the result in SaveLayout.
        /// </summary>
        private GmpGraph mobjGraph;
        private GmpGraph mobjTheGraph;
        private GdpLayout mobjTheLayout;

        private double mdblLayerSeparation;
        private double mdblNodeSeparation;
        private GdpLayerJustification menmJustification;
        private GdpHierarchyOrientation menmOrientation;
        private bool mblnAlignVertical;
        private bool mblnCurvedEdges;

        /// <summary>
        /// X position per copy node, filled by DoAssignCoordX and null until then, so NodeCoordX
        /// and DoAssignCoordY must not run before it.
        /// </summary>
        private GmpNodeArray<double> mdblNodeX;
        /// <summary>
        /// Reference y per rank, written for ranks 1..MaxRank by DoAssignCoordY; slot 0 is never
        /// written.
        /// </summary>
        private double[] mdblRankY;

        public GdpOptHierarchyLayout(GdpHierarchy Hierarchy, GdpLayout Layout)
        {
            mobjHierarchy = Hierarchy;
            mobjGraphCopy = mobjHierarchy.GraphCopy;
            mobjGraph = mobjGraphCopy.CopyGraph;
            mobjTheGraph = mobjGraphCopy.OriginalGraph;
            mobjTheLayout = Layout;

            mdblLayerSeparation = 80;
            mdblNodeSeparation = 80;
            menmOrientation = GdpHierarchyOrientation.TopToBottom;
            mblnAlignVertical = true;
            menmJustification = GdpLayerJustification.Middle;
            mblnCurvedEdges = false;

            mdblNodeX = null;
            mdblRankY = null;
        }

        public GdpHierarchy Hierarchy
        {
            get { return mobjHierarchy; }
        }

        public GdpLayout Layout
        {
            get { return mobjTheLayout; }
        }

        public double LayerSeparation
        {
            get { return mdblLayerSeparation; }
            set { mdblLayerSeparation = value; }
        }

        public double NodeSeparation
        {
            get { return mdblNodeSeparation; }
            set { mdblNodeSeparation = value; }
        }

        public GdpHierarchyOrientation Orientation
        {
            get { return menmOrientation; }
            set
            {
                menmOrientation = value;
                // TopToBottom and BottomToTop are computed directly; the two horizontal
                // orientations are computed top-down and rotated in GetNodeCoordXY.
                mblnAlignVertical = ((menmOrientation == GdpHierarchyOrientation.TopToBottom)
                                     | (menmOrientation == GdpHierarchyOrientation.BottomToTop));
            }
        }

        public GdpLayerJustification Justification
        {
            get { return menmJustification; }
            set { menmJustification = value; }
        }

        public bool CurvedEdges
        {
            get { return mblnCurvedEdges; }
            set { mblnCurvedEdges = value; }
        }

        /// <summary>
        /// DoAssignCoordY reads the x offsets to size the gaps between layers, and SaveLayout needs
        /// both arrays filled, so this order cannot change.
        /// </summary>
        public void DoLayout()
        {
            DoAssignCoordX();
            DoAssignCoordY();
            SaveLayout();
        }

        /// <summary>
        /// For horizontal orientations the two public settings swap roles in the top-down frame:
        /// NodeSeparation spaces the layers and LayerSeparation spaces the nodes within a layer.
        /// </summary>
        private double LayerSep
        {
            get
            {
                if (mblnAlignVertical)
                    return mdblLayerSeparation;
                else
                    return mdblNodeSeparation;
            }
        }

        private double NodeSep
        {
            get
            {
                if (mblnAlignVertical)
                    return mdblNodeSeparation;
                else
                    return mdblLayerSeparation;
            }
        }

        private bool IsDummyNode(GmpNode objNode)
        {
            return mobjGraphCopy.IsDummyNode(objNode);
        }

        private bool IsCrossNode(GmpNode objNode)
        {
            return (mobjGraphCopy.IsDummyNode(objNode) && (objNode.OutDegree == 4));
        }

        private int NodeRho(GmpNode objNodeA, GmpNode objNodeB)
        {
            // Minimum centre-to-centre gap between neighbours in a layer, truncated to an integer
            // for the solver; widths 40 and 60 with NodeSep 80 give 20 + 80 + 30 = 130.
            double slack = NodeSemiWidth(objNodeA) + NodeSep + NodeSemiWidth(objNodeB);
            return ((int)slack);
        }

        /// <summary>
        /// Cost multiplier for keeping an edge's ends horizontally apart: 1 between real nodes, 2
        /// when one end is a dummy, 8 when both are, so chains of dummies are pulled straighter
        /// than other edges.
        /// </summary>
        private int EdgeOmega(GmpEdge objEdge)
        {
            int RealToReal = 1;
            int RealToDummy = 2;
            int DummyToDummy = 8;

            GmpNode objSource = objEdge.Source;
            GmpNode objTarget = objEdge.Target;

            int weight = RealToReal;
            if (IsDummyNode(objSource))
            {
                if (IsDummyNode(objTarget))
                {
                    weight = DummyToDummy;
                }
                else
                {
                    weight = RealToDummy;
                }
            }
            else if (IsDummyNode(objTarget))
            {
                weight = RealToDummy;
            }
            else
            {
                weight = RealToReal;
            }

            return weight;
        }

        /// <summary>
        /// Extent along the in-layer axis: width for vertical orientations, height for horizontal
        /// ones; copy nodes with no original node have zero size, so only NodeSep keeps them apart.
        /// </summary>
        private double NodeWidth(GmpNode objNode)
        {
            double width = 0;
            GmpNode objRealNode = mobjGraphCopy.OriginalNode(objNode);
            if (objRealNode != null)
            {
                width = mblnAlignVertical ? mobjTheLayout.GetWidth(objRealNode) : mobjTheLayout.GetHeight(objRealNode);
            }
            return width;
        }

        private double NodeSemiWidth(GmpNode objNode)
        {
            double semiWidth = NodeWidth(objNode) / 2;
            return semiWidth;
        }

        private double NodeHeight(GmpNode objNode)
        {
            double height = 0;
            GmpNode objRealNode = mobjGraphCopy.OriginalNode(objNode);
            if (objRealNode != null)
            {
                height = (mblnAlignVertical ? mobjTheLayout.GetHeight(objRealNode) : mobjTheLayout.GetWidth(objRealNode));
            }
            return height;
        }

        private double NodeSemiHeight(GmpNode objNode)
        {
            double semiHeight = NodeHeight(objNode) / 2;
            return semiHeight;
        }

        private double NodeCoordX(GmpNode objNode)
        {
            return (double)mdblNodeX[objNode];
        }

        /// <summary>
        /// Top places the node's top edge on the rank line, Bottom its bottom edge, and Middle its
        /// centre; a line at 100 and a node 40 high give 120, 100 and 80. Any other justification
        /// value yields 0.
        /// </summary>
        private double NodeCoordY(GmpNode objNode)
        {
            int rank = mobjHierarchy.NodeRank(objNode);
            double layerY = mdblRankY[rank];
            double y = 0;
            if (menmJustification == GdpLayerJustification.Top)
            {
                y = layerY + NodeSemiHeight(objNode);
            }
            else if (menmJustification == GdpLayerJustification.Middle)
            {
                y = layerY;
            }
            else if (menmJustification == GdpLayerJustification.Bottom)
            {
                y = layerY - NodeSemiHeight(objNode);
            }
            return y;
        }

        /// <summary>
        /// Builds a difference-constraint network with one solver node per copy node (ids
        /// 1..NodeCount) and one extra node per copy edge (ids after that), then reads each copy
        /// node's solver rank back as its x.
        /// </summary>
        private void DoAssignCoordX()
        {
            int maxRank = mobjHierarchy.MaxRank;
            // Arc count: one strut per adjacent pair in a layer (NodeCount - MaxRank when every
            // copy node sits in a layer) plus two arcs per edge; 10 nodes on 3 ranks with 12 edges
            // give 7 + 24 = 31.
            int N = mobjGraph.NodeCount + mobjGraph.EdgeCount;
            int M = 2 * mobjGraph.EdgeCount + mobjGraph.NodeCount - maxRank;

            GdpLayer objLayer;
            int layerLength;
            GmpNode objNode;
            GmpNode objTarget;
            int nodeId;
            int targetId;
            int l;
            int k;
            int edgeId;

            int arcId;
            int omega;
            int delta;

            NetworkSimplexEngine objNSE = new NetworkSimplexEngine();
            objNSE.Initialise(N, M);

            int counter = 0;
            GmpNodeArray<int> lngNodeIdArray = new GmpNodeArray<int>(mobjGraph, 0);
            foreach (GmpNode objTemp in mobjGraph.AllNodes)
            {
                counter++;
                lngNodeIdArray[objTemp] = counter;
            }

            // assign graph arcs to network arcs
            arcId = 0;

            for (int rank = 1; rank <= maxRank; rank++)
            {

                // designate layer
                objLayer = mobjHierarchy.Layer(rank);
                layerLength = objLayer.Length;

                for (l = 1; l <= layerLength; l++)
                {

                    // set the id
                    objNode = objLayer.Node(l);
                    nodeId = (int)lngNodeIdArray[objNode];


                    // strut edges

                    if (l < layerLength)
                    {
                        // add a constraint between l and l+1
                        k = l + 1;
                        // Struts link each node only to its right neighbour, so the solver must
                        // keep the layer's order as a left-to-right order of x values.
                        GmpNode objOtherNode = objLayer.Node(k);
                        int otherNodeId = (int)lngNodeIdArray[objOtherNode];

                        arcId++;

                        // link xsource + delta <= xtarget

                        // source is on the left
                        int source = nodeId;
                        // target is on the right
                        int target = otherNodeId;
                        // strut edges carry no weight
                        int weight = 0;
                        // minimum node separation
                        delta = NodeRho(objNode, objOtherNode);

                        objNSE.AddArc(arcId, source, target);
                        objNSE.SetArcWeight(arcId, weight);
                        objNSE.SetArcDelta(arcId, delta);
                    }


                    // foreach out edge
                    foreach (GmpEdge objEdge in objNode.OutEdges)
                    {

                        // set the target node's id
                        objTarget = objEdge.Target;
                        targetId = (int)lngNodeIdArray[objTarget];


                        // each edge gets its own middle node
                        counter++;
                        edgeId = counter;
                        omega = EdgeOmega(objEdge);
                        delta = 0;


                        // link xmiddle to xsource
                        arcId++;

                        int source = nodeId;
                        int target = edgeId;
                        // preferred weighting for the edge
                        int weight = omega;
                        // minimum difference
                        int d = delta;

                        // Both arcs run from the middle node to an edge end with gap 0, placing
                        // the middle node at or left of both ends. The sum of their lengths is
                        // therefore at least |x_source - x_target|, so the least weighted cost for
                        // the edge is omega times that difference.
                        objNSE.AddArc(arcId, target, source);
                        objNSE.SetArcWeight(arcId, weight);
                        objNSE.SetArcDelta(arcId, d);

                        // link xmiddle to xtarget
                        arcId++;

                        source = edgeId;
                        target = targetId;
                        // preferred weighting for the edge
                        weight = omega;
                        // minimum difference
                        d = delta;

                        objNSE.AddArc(arcId, source, target);
                        objNSE.SetArcWeight(arcId, weight);
                        objNSE.SetArcDelta(arcId, d);
                    }
                }
            }

            // solve the difference constraint using the network
            objNSE.Run();

            // extract x ranks
            mdblNodeX = new GmpNodeArray<double>(mobjGraph, 0);

            foreach (GmpNode objTemp in mobjGraph.AllNodes)
            {
                nodeId = (int)lngNodeIdArray[objTemp];
                // Solver ranks are integers used directly as x, so every x coordinate is a whole
                // number.
                int rank = objNSE.GetNodeRank(nodeId);
                mdblNodeX[objTemp] = rank;
            }
        }

        /// <summary>
        /// Stacks layers downward from rank 1 at y 0. Each rank line sits below the previous one by
        /// three amounts: the previous layer's largest extent below its line, a variable gap, and
        /// this layer's largest extent above its line.
        /// </summary>
        private void DoAssignCoordY()
        {
            double PI = (Math.Atan(1) * 4);
            // Ten degrees in radians, about 0.1745: the flattest angle an incoming edge may make
            // before the gap between layers is widened.
            double ANGLE = (10 * PI / 180);

            int maxRank = mobjHierarchy.MaxRank;

            mdblRankY = new double[maxRank + 1];

            double ySeparation = 0;
            for (int rank = 1; rank <= maxRank; rank++)
            {
                GdpLayer objLayer = mobjHierarchy.Layer(rank);

                int layerLength = objLayer.Length;

                double maxUpperSemiHeight = 0;
                double maxLowerSemiHeight = 0;
                double maxInSlope = 0;

                for (int i = 1; i <= layerLength; i++)
                {
                    GmpNode objNode = objLayer.Node(i);

                    double height = NodeHeight(objNode);
                    double semiHeight = NodeSemiHeight(objNode);
                    // Part of the node below its rank line; Middle splits the height evenly, Top
                    // puts all of it below and Bottom all of it above.
                    double semiDepth = height - semiHeight;

                    if (menmJustification == GdpLayerJustification.Top)
                    {
                        semiHeight = 0;
                        semiDepth = height;
                    }
                    else if (menmJustification == GdpLayerJustification.Bottom)
                    {
                        semiHeight = height;
                        semiDepth = 0;
                    }

                    maxUpperSemiHeight = Math.Max(semiHeight, maxUpperSemiHeight);
                    maxLowerSemiHeight = Math.Max(semiDepth, maxLowerSemiHeight);

                    double objRight = NodeCoordX(objNode);

                    foreach (GmpEdge objEdge in objNode.InEdges)
                    {
                        GmpNode objUpNode = objEdge.Opposite(objNode);
                        double objLeft = NodeCoordX(objUpNode);
                        // This is a horizontal distance, not a slope: the span of an incoming edge
                        // between this node and its upper neighbour. The widest span decides the
                        // gap.
                        double slope = Math.Abs(objRight - objLeft);
                        maxInSlope = Math.Max(slope, maxInSlope);
                    }

                }

                // Rank 1 sits at 0 without its own upper extent added, so tall top-layer nodes
                // reach above 0.
                if (rank == 1)
                {
                    mdblRankY[1] = 0;
                }
                else
                {
                    // The gap is LayerSep unless an edge spanning maxInSlope over that gap would
                    // be 10 degrees or flatter, in which case it becomes ANGLE times the span.
                    // With LayerSep 80, a span of 300 gives about 0.261 rad and keeps 80; a span
                    // of 1000 gives about 0.080 rad and a gap of about 174.5.
                    double slope = Math.Atan2(LayerSep, maxInSlope);
                    double varSep = (slope > ANGLE) ? LayerSep : ANGLE * maxInSlope;

                    mdblRankY[rank] = mdblRankY[rank - 1] + ySeparation + varSep + maxUpperSemiHeight;
                }

                // save ySeparation
                ySeparation = maxLowerSemiHeight;
            }
        }

        /// <summary>
        /// Writes results onto the original graph: first node centres taken from their copy nodes,
        /// then edge bends from the dummy nodes along each edge's chain, then a mirror for the
        /// reversed orientations.
        /// </summary>
        private void SaveLayout()
        {
            // assign node coords
            foreach (GmpNode objRealNode in mobjTheGraph.AllNodes)
            {
                GmpNode objCopyNode = mobjGraphCopy.CopyNode(objRealNode);
                NgPoint coordPoint = GetNodeCoordXY(objCopyNode);
                mobjTheLayout.SetCenter(objRealNode, coordPoint);
            }

            // assign chain bends to edge control points
            mobjTheLayout.ClearAllEdgePaths();
            // Each original edge maps to a chain of copy edges; every copy edge ending in a dummy
            // node adds that dummy's position as one bend.
            foreach (GmpEdge objRealEdge in mobjTheGraph.AllEdges)
            {
                GmpEdgeList theChain = mobjGraphCopy.CopyChain(objRealEdge);
                foreach (GmpEdge objEdge in theChain)
                {
                    if (IsDummyNode(objEdge.Target))
                    {
                        NgPoint coordPoint = GetNodeCoordXY(objEdge.Target);
                        // A reversed edge's chain runs opposite to the original edge, so its bends
                        // are inserted at the front to come out in the original direction: dummies
                        // d1 then d2 give [d2, d1].
                        if (mobjGraphCopy.IsReversed(objRealEdge))
                        {
                            mobjTheLayout.InsertControlPoint(objRealEdge, 0, coordPoint);
                        }
                        else
                        {
                            mobjTheLayout.AddControlPoint(objRealEdge, coordPoint);
                        }
                    }
                }
            }
            mobjTheLayout.CompactAllEdgePaths();

            // finish the layout with a reflection
            if (menmOrientation == GdpHierarchyOrientation.BottomToTop)
            {
                // Mirroring after all points are placed turns the top-down result into bottom-up,
                // and the rotated left-to-right result into right-to-left.
                mobjTheLayout.InvertY();
            }
            else if (menmOrientation == GdpHierarchyOrientation.RightToLeft)
            {
                mobjTheLayout.InvertX();
            }
        }

        /// <summary>
        /// For horizontal orientations the top-down point is rotated: the layer position becomes
        /// screen x and the in-layer position becomes negated screen y, so (30, 160) becomes (160,
        /// -30).
        /// </summary>
        private NgPoint GetNodeCoordXY(GmpNode objNode)
        {
            double coordx = NodeCoordX(objNode);
            double coordy = NodeCoordY(objNode);

            NgPoint coordXY = new NgPoint(coordx, coordy);

            if (!mblnAlignVertical)
            {
                coordXY.X = coordy;
                coordXY.Y = -coordx;
            }
            return coordXY;
        }

    }
}
