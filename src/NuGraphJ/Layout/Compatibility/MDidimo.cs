/*
 * Turns an embedded planar graph into upward-layout data in stages. A min-cost flow first gives
 * each dart an angle label (Small, Flat or Large) at its source inside its face. A breadth-first
 * pass then turns those labels into per-node above and below edge lists. A last stage adds
 * saturating edges, a new source and sink node, and glue edges. The graph and the two node-to-list
 * maps are shared mutable state: each later stage reads the lists built before it and adds nodes,
 * edges and list entries in place, so callers label, then embed, then call Do_Upward_ST_Digraph.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    /// <summary>
    /// Provides methods that implement parts of an algorithm
    /// for producing an upward planar orthogonal quasi-bend embedding of a
    /// planar graph.
    /// </summary>
    public static class MDidimo
    {
        /// <summary>
        /// Labels with no pinned angles, leaving every dart's choice to the flow engine.
        /// </summary>
        public static GmpEdgeMap<GdpAngleLabel> DoOptimalUpwardLabel(
          GmpGraph objGraph,
          GmpEdge objOuterEdge)
        {
            return DoOptimalUpwardLabel(objGraph, objOuterEdge, null);
        }

        /// <summary>
        /// Builds a flow network with graph nodes numbered 1..n, each supplying 2, then one node
        /// per face, numbered on from n+1 in the order faces are first met. Each dart gets two arcs
        /// from its source node to its face. After Run, the summed flow on a dart's two arcs is its
        /// label: 0 Small, 1 Flat, 2 Large. Entries in objLabelSpecs pin a dart; a null map pins
        /// none.
        /// </summary>
        public static GmpEdgeMap<GdpAngleLabel> DoOptimalUpwardLabel(
          GmpGraph objGraph,
          GmpEdge objOuterEdge,
          GmpEdgeMap<GdpAngleLabel> objLabelSpecs)
        {
            // Initialize the resulting map.
            GmpEdgeMap<GdpAngleLabel> objLabels = new GmpEdgeMap<GdpAngleLabel>(objGraph.AllEdges, GdpAngleLabel.Small);

            // Holds each graph node's 1-based engine node number; face numbers continue after the
            // last of these.
            GmpNodeArray<int> objNodeIndex = new GmpNodeArray<int>(objGraph, 0);
            // Holds, per dart, the number of the first of its two engine arcs; the second arc is
            // that number plus one.
            GmpEdgeArray<int> objEAIdx = new GmpEdgeArray<int>(objGraph, 0);
            // Marks darts already assigned to a face, so each face cycle is built only once.
            GmpEdgeArray<bool> objVisit = new GmpEdgeArray<bool>(objGraph, false);

            int intNumArcs = 2 + objGraph.EdgeCount / 2;
            int intNumNodes = 2 * objGraph.EdgeCount;

            McfEngine objEngine = new McfEngine(intNumArcs, intNumNodes);

            // intN is shared by both numbering loops, which is why face numbers follow straight on
            // from node numbers.
            int intN = 0;
            foreach (GmpNode objNode in objGraph.AllNodes)
            {
                intN++;
                objNodeIndex[objNode] = intN;
                objEngine.SetNodeSupply(intN, 2);
            }

            int intArcIndex = 0;
            foreach (GmpEdge objFaceEdge in objGraph.AllEdges)
            {
                // An unvisited dart starts a new face. The first walk counts the face degree and
                // detects the outer face; the second walk adds the arcs.
                if (!objVisit[objFaceEdge])
                {
                    bool blnIsOuterFace = false;

                    int intDegree = 0;

                    GmpEdge objEdge = objFaceEdge;
                    do
                    {
                        intDegree++;
                        objVisit[objEdge] = true;
                        // The outer face is the face cycle that contains objOuterEdge.
                        if (objEdge == objOuterEdge)
                        {
                            blnIsOuterFace = true;
                        }
                        objEdge = objEdge.FaceCycleSucc;
                    } while (objEdge != objFaceEdge);

                    intN++;
                    // Face demands balance node supply. Example, a triangle with 3 nodes, 6 darts
                    // and 2 faces: the nodes supply 6, the inner face demands 3−2 = 1 and the
                    // outer face 3+2 = 5. In general the totals match when the node count minus
                    // half the dart count plus the face count equals 2.
                    if (blnIsOuterFace)
                    {
                        objEngine.SetNodeSupply(intN, -(intDegree + 2));
                    }
                    else
                    {
                        objEngine.SetNodeSupply(intN, -(intDegree - 2));
                    }

                    objEdge = objFaceEdge;
                    do
                    {
                        // Arcs run from the dart's source node to this face, so a dart's label
                        // describes the angle at its source inside this face.
                        int intV1 = objNodeIndex[objEdge.Source];
                        // Arc numbers start at 1: the first dart met gets arcs 1 and 2, the next
                        // gets 3 and 4, and so on.
                        objEAIdx[objEdge] = intArcIndex + 1;

                        // A pinned dart gets equal fourth and fifth arguments on both arcs (0,0 or
                        // 1,1), matching the 0, 1 or 2 read back after Run. An unpinned dart gets
                        // 0 and 1 on both arcs. The last argument is 0 on the first arc and 1 on
                        // the second in every case.
                        if (HasLabelSpec(objEdge, objLabelSpecs))
                        {
                            GdpAngleLabel objTemp = objLabelSpecs[objEdge];
                            // The switch has no default, so any other label value sets no arcs for
                            // this dart.
                            switch (objTemp)
                            {
                                case GdpAngleLabel.Small:
                                    objEngine.SetArc(intArcIndex + 1, intV1, intN, 0, 0, 0);
                                    objEngine.SetArc(intArcIndex + 2, intV1, intN, 0, 0, 1);
                                    break;

                                case GdpAngleLabel.Flat:
                                    objEngine.SetArc(intArcIndex + 1, intV1, intN, 1, 1, 0);
                                    objEngine.SetArc(intArcIndex + 2, intV1, intN, 0, 0, 1);
                                    break;

                                case GdpAngleLabel.Large:
                                    objEngine.SetArc(intArcIndex + 1, intV1, intN, 1, 1, 0);
                                    objEngine.SetArc(intArcIndex + 2, intV1, intN, 1, 1, 1);
                                    break;
                            }
                        }
                        else
                        {
                            objEngine.SetArc(intArcIndex + 1, intV1, intN, 0, 1, 0);
                            objEngine.SetArc(intArcIndex + 2, intV1, intN, 0, 1, 1);
                        }
                        intArcIndex += 2;
                        objEdge = objEdge.FaceCycleSucc;
                    } while (objEdge != objFaceEdge);
                }
            }
            
            // Run must finish before any GetArcFlow call below.
            objEngine.Run();

            // Flows are looked up per dart through objEAIdx, so this loop's order need not match
            // the order the arcs were created in.
            foreach (GmpEdge e in objGraph.AllEdges)
            {
                intArcIndex = objEAIdx[e];
                // Example: flows of 1 and 0 sum to 1, so the dart becomes Flat.
                int intS = objEngine.GetArcFlow(intArcIndex) + objEngine.GetArcFlow(intArcIndex + 1);
                if (intS == 0)
                {
                    objLabels[e] = GdpAngleLabel.Small;
                }
                else if (intS == 1)
                {
                    objLabels[e] = GdpAngleLabel.Flat;
                }
                else if (intS == 2)
                {
                    objLabels[e] = GdpAngleLabel.Large;
                }
            }

            return objLabels;
        }

        /// <summary>
        /// A null spec map counts as no spec for any dart, which lets the two-argument overload
        /// pass null instead of an empty map.
        /// </summary>
        private static bool HasLabelSpec(
          GmpEdge objEdge,
          GmpEdgeMap<GdpAngleLabel> objLabelSpecs)
        {
            return ((objLabelSpecs != null) && objLabelSpecs.ContainsKey(objEdge));
        }

        /// <summary>
        /// Turns angle labels into two ordered edge lists per node, one for edges above it and one
        /// for edges below, using a breadth-first walk from a root on the outer face. A node's
        /// lists are filled only when it is dequeued. The reversal of the dart that discovered the
        /// node is placed first, as the anchor. The rest of the node's rotation is then placed
        /// relative to its neighbours. Both output maps are newly created and hold an empty list
        /// for every node at entry.
        /// </summary>
        public static void DoOptimalUpwardEmbed(GmpGraph objGraph,
          GmpEdge objOuterEdge,
          GmpEdgeMap<GdpAngleLabel> objAngleLabels,
          out GmpNodeMap<GmpEdgeList> objAboveTable,
          out GmpNodeMap<GmpEdgeList> objBelowTable)
        {
            objAboveTable = new GmpNodeMap<GmpEdgeList>();
            objBelowTable = new GmpNodeMap<GmpEdgeList>();
            foreach (GmpNode objNode in objGraph.AllNodes)
            {
                objAboveTable[objNode] = new GmpEdgeList();
                objBelowTable[objNode] = new GmpEdgeList();
            }

            GmpEdge objEdge = null;

            // The root is the source of the first Large dart found walking the outer face from
            // objOuterEdge. If no dart there is Large, objEdge stays null and the dereference of
            // objEdge.Source throws.
            GmpEdge objFaceEdge = objOuterEdge;
            do
            {
                if (objAngleLabels[objFaceEdge] == GdpAngleLabel.Large)
                {
                    objEdge = objFaceEdge;
                    break;
                }
                objFaceEdge = objFaceEdge.FaceCycleSucc;
            } while (objFaceEdge != objOuterEdge);

            GmpNodeArray<bool> objVisit = new GmpNodeArray<bool>(objGraph, false);

            GmpNode objNode0 = objEdge.Source;
            objVisit[objNode0] = true;
            // Every edge at the root goes into its above list, so the root has nothing below it.
            GmpEdgeList objList0 = objAboveTable[objNode0];
            Queue<GmpNode> objQueue = new Queue<GmpNode>();

            GmpNodeArray<GmpEdge> objEdgeOfNode
              = new GmpNodeArray<GmpEdge>(objGraph, null);

            // Walking the root's rotation with CyclicPred, starting from the chosen Large dart,
            // sets the order of the root's above list and queues every neighbour.
            objFaceEdge = objEdge;
            do
            {
                objList0.AddLast(objFaceEdge);
                objQueue.Enqueue(objFaceEdge.Target);
                // Records the dart by which each node was first reached; its reversal becomes that
                // node's anchor when the node is processed.
                objEdgeOfNode[objFaceEdge.Target] = objFaceEdge;
                // Nodes are marked when they are queued, not when they are dequeued, so no node
                // enters the queue twice.
                objVisit[objFaceEdge.Target] = true;
                objFaceEdge = objNode0.AdjEdges.CyclicPred(objFaceEdge);
            } while (objFaceEdge != objEdge);

            while (objQueue.Count > 0)
            {
                GmpNode objNode1 = objQueue.Dequeue();
                GmpEdgeList objList1 = objAboveTable[objNode1];
                GmpEdgeList objList2 = objBelowTable[objNode1];

                GmpEdge objInEdge = objEdgeOfNode[objNode1];
                GmpEdge objOutEdge = objInEdge.Reversal;

                GmpNode objNode2 = objOutEdge.Target;
                GmpEdgeList objList3 = objAboveTable[objNode2];
                // This node's two lists are still empty here, because a node's lists are written
                // only while it is processed. If the discovering dart is in the parent's above
                // list, the parent lies below, so the reverse dart opens this node's below list;
                // otherwise it opens the above list.
                if (objList3.Contains(objInEdge))
                {
                    EmbedFirst(objList2, objOutEdge);
                }
                else
                {
                    EmbedFirst(objList1, objOutEdge);
                }

                // Walks the rest of the rotation with CyclicPred, placing each dart edge2 relative
                // to edge1, the dart placed one step before it. The walk stops on returning to
                // outEdge.
                GmpEdge objEdge1 = objOutEdge;
                GmpEdge objEdge2 = objNode1.AdjEdges.CyclicPred(objOutEdge);
                do
                {
                    GdpAngleLabel objTemp = objAngleLabels[objEdge2];
                    // Large keeps edge2 on edge1's side, at the list's outer end: last in the
                    // below list, or first in the above list.
                    if (objTemp == GdpAngleLabel.Large)
                    {
                        if (objList2.Contains(objEdge1))
                        {
                            EmbedLast(objList2, objEdge2);
                        }
                        else
                        {
                            EmbedFirst(objList1, objEdge2);
                        }
                    }
                    else if (objTemp == GdpAngleLabel.Small)
                    {
                        if (objList2.Contains(objEdge1))
                        {
                            EmbedBefore(objList2, objEdge2, objEdge1);
                        }
                        else
                        {
                            EmbedAfter(objList1, objEdge2, objEdge1);
                        }
                    }
                    else if (objTemp == GdpAngleLabel.Flat)
                    {
                        if (objList2.Contains(objEdge1))
                        {
                            EmbedFirst(objList1, objEdge2);
                        }
                        else
                        {
                            EmbedLast(objList2, objEdge2);
                        }
                    }

                    GmpNode objNode3 = objEdge2.Target;
                    // Darts to nodes already marked are still placed but not followed, so each
                    // node is processed only once.
                    if (!objVisit[objNode3])
                    {
                        objQueue.Enqueue(objNode3);
                        objVisit[objNode3] = true;
                        objEdgeOfNode[objNode3] = objEdge2;
                    }

                    objEdge1 = objEdge2;
                    objEdge2 = objNode1.AdjEdges.CyclicPred(objEdge2);
                } while (objEdge2 != objOutEdge);
            }
        }

        /// <summary>
        /// Skips the add only when the edge is already at the head; a copy elsewhere in the list is
        /// not checked.
        /// </summary>
        private static void EmbedFirst(GmpEdgeList objEdgeList, GmpEdge objEdge)
        {
            if (objEdge != objEdgeList.First)
            {
                objEdgeList.AddFirst(objEdge);
            }
        }

        /// <summary>
        /// Same rule as EmbedFirst, applied to the tail.
        /// </summary>
        private static void EmbedLast(GmpEdgeList objEdgeList, GmpEdge objEdge)
        {
            if (objEdge != objEdgeList.Last)
            {
                objEdgeList.AddLast(objEdge);
            }
        }

        /// <summary>
        /// Passes the new edge first and the reference edge second to AddBefore; EmbedAfter does
        /// the same with AddAfter.
        /// </summary>
        private static void EmbedBefore(
          GmpEdgeList objEdgeList,
          GmpEdge objEdge,
          GmpEdge objBefore)
        {
            objEdgeList.AddBefore(objEdge, objBefore);
        }

        private static void EmbedAfter(
          GmpEdgeList objEdgeList,
          GmpEdge objEdge,
          GmpEdge objAfter)
        {
            objEdgeList.AddAfter(objEdge, objAfter);
        }

        /// <summary>
        /// Saturates every face first, then adds the new source, sink and glue edges. Returns every
        /// added dart, glue darts first and saturation darts after them. The graph and both tables
        /// are changed in place.
        /// </summary>
        public static GmpEdgeList Do_Upward_ST_Digraph(GmpGraph objGraph,
          GmpEdgeMap<GdpAngleLabel> objAngleLabels,
          GmpNodeMap<GmpEdgeList> objAboveTable,
          GmpNodeMap<GmpEdgeList> objBelowTable)
        {
            GmpEdgeList objSatEdges = Saturate_Faces(objGraph, objAngleLabels,
              objAboveTable, objBelowTable);

            GmpEdgeList objGlueEdges = Make_Upward_ST_Digraph(objGraph, objAngleLabels,
              objAboveTable, objBelowTable);
            objGlueEdges.ConcLast(objSatEdges);
            return objGlueEdges;
        }

        /// <summary>
        /// Collects one dart per face before any edge is added, so the faces processed are those of
        /// the graph as it was passed in, even though the second loop creates edges.
        /// </summary>
        private static GmpEdgeList Saturate_Faces(GmpGraph objGraph,
          GmpEdgeMap<GdpAngleLabel> objAngleLabels,
          GmpNodeMap<GmpEdgeList> objAboveTable,
          GmpNodeMap<GmpEdgeList> objBelowTable)
        {
            GmpEdgeList objFaceEdges = new GmpEdgeList();

            GmpEdgeMap<bool> objVisit
              = new GmpEdgeMap<bool>(objGraph.AllEdges, false);

            foreach (GmpEdge objStart in objGraph.AllEdges)
            {
                if (!objVisit[objStart])
                {
                    GmpEdge objEdge = objStart;
                    do
                    {
                        objVisit[objEdge] = true;
                        objEdge = objEdge.FaceCycleSucc;
                    } while (objEdge != objStart);

                    // The representative is the first dart of the face met in AllEdges order.
                    objFaceEdges.AddLast(objStart);
                }
            }

            GmpEdgeList objSatEdges = new GmpEdgeList();

            foreach (GmpEdge objFaceEdge in objFaceEdges)
            {
                Saturate_Face(objFaceEdge, objGraph, objAngleLabels,
                  objAboveTable, objBelowTable, objSatEdges);
            }

            return objSatEdges;
        }

        /// <summary>
        /// Repeatedly finds a Large switch followed in the switch list by two Small switches and
        /// adds a reversal pair of edges between the source nodes of the first and third switches.
        /// The three switches are replaced by one new Small switch, so each round shortens the list
        /// by two. Example: L,S,S,L,S,S becomes S,L,S,S and then S,S, and the loop stops with fewer
        /// than three switches left.
        /// </summary>
        private static void Saturate_Face(GmpEdge objFaceEdge,
          GmpGraph objGraph,
          GmpEdgeMap<GdpAngleLabel> objAngleLabels,
          GmpNodeMap<GmpEdgeList> objAboveTable,
          GmpNodeMap<GmpEdgeList> objBelowTable,
          GmpEdgeList objSatEdges)
        {
            GmpEdgeList objSwitchEdges = null;
            GmpEdgeMap<GdpAngleLabel> objSwitchAngle = null;
            GmpEdgeMap<SwitchType> objSwitchType = null;
            GmpEdgeList objLargeSwitches = null;
            GmpEdge objProbeSwitch = null;

            Init_Switch_Arrays(objFaceEdge, objAngleLabels, objAboveTable,
              objBelowTable, out objSwitchEdges, out objSwitchAngle,
              out objSwitchType, out objLargeSwitches, out objProbeSwitch);

            GmpEdge objSwitchEdge1 = null;
            GmpEdge objSwitchEdge2 = null;
            GmpEdge objSwitchEdge3 = null;

            while (Next_LSS_Triple(objSwitchEdges, objSwitchAngle, objLargeSwitches,
              ref objProbeSwitch, out objSwitchEdge1, out objSwitchEdge2, out objSwitchEdge3))
            {
                // The case is chosen by the kind of the Large switch: a source switch takes case
                // 1, a sink switch takes case 2.
                if (objSwitchType[objSwitchEdge1] == SwitchType.Source_Switch)
                {
                    Saturate_Face_Case_1(objSwitchEdge1, objSwitchEdge3,
                      objSwitchEdges, objSwitchAngle, objSwitchType,
                      objAboveTable, objBelowTable, objSatEdges, objGraph);
                }
                else
                {
                    Saturate_Face_Case_2(objSwitchEdge1, objSwitchEdge3,
                      objSwitchEdges, objSwitchAngle, objSwitchType,
                      objAboveTable, objBelowTable, objSatEdges, objGraph);
                }

                // The case method inserted the new switch before objSwitchEdge1, so after these
                // removals it stands where the triple was.
                objSwitchEdges.Remove(objSwitchEdge1);
                objSwitchEdges.Remove(objSwitchEdge2);
                objSwitchEdges.Remove(objSwitchEdge3);
            }
        }

        /// <summary>
        /// Walks the face backward through FaceCyclePred, so the switch list is in reverse face
        /// order. objProbeSwitch starts at the first Large switch, or is null when there is none.
        /// </summary>
        private static void Init_Switch_Arrays(
          GmpEdge objFaceEdge,
          GmpEdgeMap<GdpAngleLabel> objAngleLabels,
          GmpNodeMap<GmpEdgeList> objAboveTable,
          GmpNodeMap<GmpEdgeList> objBelowTable,
          out GmpEdgeList objSwitchEdges,
          out GmpEdgeMap<GdpAngleLabel> objSwitchAngle,
          out GmpEdgeMap<SwitchType> objSwitchType,
          out GmpEdgeList objLargeSwitches,
          out GmpEdge objProbeSwitch)
        {
            objSwitchEdges = new GmpEdgeList();
            objSwitchAngle = new GmpEdgeMap<GdpAngleLabel>();
            objSwitchType = new GmpEdgeMap<SwitchType>();

            GmpEdge objEdge = objFaceEdge;
            do
            {
                if (IsSourceSwitch(objEdge, objAboveTable))
                {
                    objSwitchEdges.AddLast(objEdge);
                    // Labels are copied into a per-face map so that new saturation darts can be
                    // labelled without touching objAngleLabels.
                    objSwitchAngle[objEdge] = objAngleLabels[objEdge];
                    objSwitchType[objEdge] = SwitchType.Source_Switch;
                }
                else if (IsSinkSwitch(objEdge, objBelowTable))
                {
                    objSwitchEdges.AddLast(objEdge);
                    objSwitchAngle[objEdge] = objAngleLabels[objEdge];
                    objSwitchType[objEdge] = SwitchType.Sink_Switch;
                }
                objEdge = objEdge.FaceCyclePred;
            } while (objEdge != objFaceEdge);

            objLargeSwitches = new GmpEdgeList();
            foreach (GmpEdge objSwitchEdge in objSwitchEdges)
            {
                if (objSwitchAngle[objSwitchEdge] == GdpAngleLabel.Large)
                {
                    objLargeSwitches.AddLast(objSwitchEdge);
                }
            }

            objProbeSwitch = objLargeSwitches.First;
        }

        /// <summary>
        /// Scans Large switches cyclically, starting from objProbeSwitch or from the first Large
        /// switch when it is null, for one followed in the switch list by two Small switches. On
        /// success it moves the probe to the next Large switch, or to null if none is left, and
        /// drops the found switch from objLargeSwitches. Fewer than three switches, or no Large
        /// switch left, returns false at once.
        /// </summary>
        private static bool Next_LSS_Triple(
          GmpEdgeList objSwitchEdges,
          GmpEdgeMap<GdpAngleLabel> objSwitchAngle,
          GmpEdgeList objLargeSwitches, ref GmpEdge objProbeSwitch,
          out GmpEdge objSwitchEdge1,
          out GmpEdge objSwitchEdge2,
          out GmpEdge objSwitchEdge3)
        {
            objSwitchEdge1 = null;
            objSwitchEdge2 = null;
            objSwitchEdge3 = null;

            if (objSwitchEdges.Count < 3 || objLargeSwitches.Count == 0)
            {
                return false;
            }

            objSwitchEdge1 = (objProbeSwitch == null) ? objLargeSwitches.First : objProbeSwitch;
            do
            {
                // Successors are taken in the full switch list, so the two Small entries must
                // directly follow the Large one.
                objSwitchEdge2 = objSwitchEdges.CyclicSucc(objSwitchEdge1);
                if (objSwitchAngle[objSwitchEdge2] == GdpAngleLabel.Small)
                {
                    objSwitchEdge3 = objSwitchEdges.CyclicSucc(objSwitchEdge2);
                    if (objSwitchAngle[objSwitchEdge3] == GdpAngleLabel.Small)
                    {
                        if (objLargeSwitches.Count > 1)
                        {
                            objProbeSwitch = objLargeSwitches.CyclicSucc(objSwitchEdge1);
                        }
                        else
                        {
                            objProbeSwitch = null;
                        }

                        // The probe was moved before this removal, because CyclicSucc needs
                        // objSwitchEdge1 to still be in the list.
                        objLargeSwitches.Remove(objSwitchEdge1);
                      
                        return true;
                    }
                }

                objSwitchEdge1 = objLargeSwitches.CyclicSucc(objSwitchEdge1);
            } while (objSwitchEdge1 != objProbeSwitch);

            return false;
        }

        /// <summary>
        /// Adds a reversal pair between the sources of objSwitchEdge3 and objSwitchEdge1. newEdge1
        /// goes just before objSwitchEdge3 in the above list of that dart's source, and newEdge2
        /// goes first in the below list of the Large source switch's node. The edge therefore runs
        /// upward from the third switch's node to the Large switch's node. newEdge1 is then
        /// recorded as a Small source switch in the triple's place.
        /// </summary>
        private static void Saturate_Face_Case_1(
          GmpEdge objSwitchEdge1, GmpEdge objSwitchEdge3,
          GmpEdgeList objSwitchEdges,
          GmpEdgeMap<GdpAngleLabel> objSwitchAngle,
          GmpEdgeMap<SwitchType> objSwitchType,
          GmpNodeMap<GmpEdgeList> objAboveTable,
          GmpNodeMap<GmpEdgeList> objBelowTable,
          GmpEdgeList objSatEdges, GmpGraph objGraph)
        {
            GmpEdge objNewEdge1
              = objGraph.CreateEdge2(objSwitchEdge3, objSwitchEdge1.Source,
                  GmpListPos.After);

            GmpEdge objNewEdge2
              = objGraph.CreateEdge2(objSwitchEdge1, objSwitchEdge3.Source,
                  GmpListPos.After);

            // Links the two new darts as each other's Reversal.
            objGraph.SetReversal(objNewEdge1, objNewEdge2);

            objSatEdges.AddLast(objNewEdge1);
            objSatEdges.AddLast(objNewEdge2);

            GmpEdgeList objList1 = objAboveTable[objSwitchEdge3.Source];
            objList1.AddBefore(objNewEdge1, objSwitchEdge3);

            GmpEdgeList objList2 = objBelowTable[objSwitchEdge1.Source];
            objList2.AddFirst(objNewEdge2);

            objSwitchEdges.AddBefore(objNewEdge1, objSwitchEdge1);
            objSwitchAngle[objNewEdge1] = GdpAngleLabel.Small;
            objSwitchType[objNewEdge1] = SwitchType.Source_Switch;
        }

        /// <summary>
        /// Mirror of case 1 for a Large sink switch. newEdge1 goes first in the above list of
        /// objSwitchEdge1's source, and newEdge2 goes after objSwitchEdge3 in the below list of
        /// that dart's source. The edge therefore runs upward from the Large switch's node, and
        /// newEdge2 becomes a Small sink switch in the triple's place.
        /// </summary>
        private static void Saturate_Face_Case_2(
       GmpEdge objSwitchEdge1, GmpEdge objSwitchEdge3,
       GmpEdgeList objSwitchEdges,
       GmpEdgeMap<GdpAngleLabel> objSwitchAngle,
       GmpEdgeMap<SwitchType> objSwitchType,
       GmpNodeMap<GmpEdgeList> objAboveTable,
       GmpNodeMap<GmpEdgeList> objBelowTable,
       GmpEdgeList objSatEdges, GmpGraph objGraph)
        {
            GmpEdge objNewEdge1
              = objGraph.CreateEdge2(objSwitchEdge1, objSwitchEdge3.Source,
                  GmpListPos.After);

            GmpEdge objNewEdge2
              = objGraph.CreateEdge2(objSwitchEdge3, objSwitchEdge1.Source,
                  GmpListPos.After);

            objGraph.SetReversal(objNewEdge1, objNewEdge2);

            objSatEdges.AddLast(objNewEdge1);
            objSatEdges.AddLast(objNewEdge2);

            GmpEdgeList objList1 = objAboveTable[objSwitchEdge1.Source];
            objList1.AddFirst(objNewEdge1);

            GmpEdgeList objList2 = objBelowTable[objSwitchEdge3.Source];
            objList2.AddAfter(objNewEdge2, objSwitchEdge3);

            objSwitchEdges.AddBefore(objNewEdge2, objSwitchEdge1);
            objSwitchAngle[objNewEdge2] = GdpAngleLabel.Small;
            objSwitchType[objNewEdge2] = SwitchType.Sink_Switch;
        }


        /// <summary>
        /// Adds a new source node and a new sink node joined by a direct reversal pair. Each Large
        /// sink switch node found on the outer face gets an edge up to the new sink, and each Large
        /// source switch node gets an edge down from the new source. Returns the added darts in
        /// pairs, with the dart stored in an above list first in each pair.
        /// </summary>
        private static GmpEdgeList Make_Upward_ST_Digraph(GmpGraph objGraph,
          GmpEdgeMap<GdpAngleLabel> objAngleLabels,
          GmpNodeMap<GmpEdgeList> objAboveTable,
          GmpNodeMap<GmpEdgeList> objBelowTable)
        {
            // Runs before the new source and sink exist, so only nodes already in the graph are
            // checked.
            GmpEdge objOuterEdge = FindOuterEdge(objGraph, objAboveTable, objBelowTable);

            // New nodes get empty lists explicitly, because the tables only hold the nodes that
            // existed when they were built.
            GmpNode objSource = objGraph.CreateNode();
            objAboveTable[objSource] = new GmpEdgeList();
            objBelowTable[objSource] = new GmpEdgeList();
            GmpNode objSink = objGraph.CreateNode();
            objAboveTable[objSink] = new GmpEdgeList();
            objBelowTable[objSink] = new GmpEdgeList();

            GmpEdge objStart = objGraph.CreateEdge(objSource, objSink);
            GmpEdge objEnd = objGraph.CreateEdge(objSink, objSource);
            objGraph.SetReversal(objStart, objEnd);

            GmpEdgeList objList1 = objAboveTable[objSource];
            objList1.AddFirst(objStart);
            GmpEdgeList objList2 = objBelowTable[objSink];
            objList2.AddFirst(objEnd);

            GmpEdgeList objGlueEdges = new GmpEdgeList();
            objGlueEdges.AddFirst(objStart);
            objGlueEdges.AddLast(objEnd);

            GmpEdge objSourceSwitch = null;
            GmpEdge objSinkSwitch = null;
            GmpEdge objEdge = objOuterEdge;
            // Tracks the latest Large source switch and stops at the first Large sink switch seen
            // after one. The loop has no other exit, so the face must hold such a pair.
            while (true)
            {
                if (IsLargeSourceSwitch(objEdge, objAboveTable, objAngleLabels))
                {
                    objSourceSwitch = objEdge;
                }
                else if (IsLargeSinkSwitch(objEdge, objBelowTable, objAngleLabels)
                  && objSourceSwitch != null)
                {
                    objSinkSwitch = objEdge;
                    break;
                }
                objEdge = objEdge.FaceCycleSucc;
            } ;

            // Collects Large sink switches walking forward from the found sink until the next
            // Large source switch.
            GmpEdgeList objSinkSwitches = new GmpEdgeList();
            objEdge = objSinkSwitch;
            do
            {
                if (IsLargeSinkSwitch(objEdge, objBelowTable, objAngleLabels))
                {
                    objSinkSwitches.AddLast(objEdge);
                }
                objEdge = objEdge.FaceCycleSucc;
            }
            while (!IsLargeSourceSwitch(objEdge, objAboveTable, objAngleLabels));

            // Collects Large source switches walking backward from the found source until a Large
            // sink switch.
            GmpEdgeList objSourceSwitches = new GmpEdgeList();
            objEdge = objSourceSwitch;
            do
            {
                if (IsLargeSourceSwitch(objEdge, objAboveTable, objAngleLabels))
                {
                    objSourceSwitches.AddLast(objEdge);
                }
                objEdge = objEdge.FaceCyclePred;
            } while (!IsLargeSinkSwitch(objEdge, objBelowTable, objAngleLabels));

            foreach (GmpEdge objInEdge in objSinkSwitches)
            {
                GmpNode objNode = objInEdge.Source;

                // newEdge1 joins the switch node to the new sink and goes first in that node's
                // above list. Its reversal newEdge2 is created before objEnd and appended to the
                // sink's below list.
                GmpEdge objNewEdge1 = objGraph.CreateEdge2(objInEdge, objSink, GmpListPos.After);
                GmpEdge objNewEdge2 = objGraph.CreateEdge2(objEnd, objNode, GmpListPos.Before);
                objGraph.SetReversal(objNewEdge1, objNewEdge2);

                objList2.AddLast(objNewEdge2);

                GmpEdgeList objList = objAboveTable[objNode];
                objList.AddFirst(objNewEdge1);

                objGlueEdges.AddLast(objNewEdge1);
                objGlueEdges.AddLast(objNewEdge2);
            }

            foreach (GmpEdge objInEdge in objSourceSwitches)
            {
                GmpNode objNode = objInEdge.Source;

                // newEdge1 from the switch node goes first in that node's below list. newEdge2
                // from the new source is appended to the source's above list after objStart, and
                // it goes into the glue list first so the upward dart leads the pair.
                GmpEdge objNewEdge1 = objGraph.CreateEdge2(objInEdge, objSource, GmpListPos.After);
                GmpEdge objNewEdge2 = objGraph.CreateEdge2(objStart, objNode, GmpListPos.After);
                objGraph.SetReversal(objNewEdge1, objNewEdge2);

                objList1.AddLast(objNewEdge2);

                GmpEdgeList objList = objBelowTable[objNode];
                objList.AddFirst(objNewEdge1);

                objGlueEdges.AddLast(objNewEdge2);
                objGlueEdges.AddLast(objNewEdge1);
            }

            return objGlueEdges;
        }

        /// <summary>
        /// Returns the first above edge of the first node, in AllNodes order, with an empty below
        /// list, or the last below edge of the first node with an empty above list. Returns null
        /// when every node has both lists filled.
        /// </summary>
        private static GmpEdge FindOuterEdge(GmpGraph objGraph, 
          GmpNodeMap<GmpEdgeList> objAboveTable, 
          GmpNodeMap<GmpEdgeList> objBelowTable)
        {
            foreach (GmpNode objNode in objGraph.AllNodes)
            {
                GmpEdgeList objAboveList = objAboveTable[objNode];
                GmpEdgeList objBelowList = objBelowTable[objNode];

                if (objBelowList.Count == 0)
                {
                    return objAboveList.First;
                }
                else if (objAboveList.Count == 0)
                {
                    return objBelowList.Last;
                }
            }

            return null;
        }

        /// <summary>
        /// FaceCyclePred ends at objEdge's source, so its reversal and objEdge are the two face
        /// darts leaving that node. Both being in the node's above list makes it a source switch on
        /// this face.
        /// </summary>
        private static bool IsSourceSwitch(GmpEdge objEdge, GmpNodeMap<GmpEdgeList> objAboveTable)
        {
            GmpEdgeList objList = objAboveTable[objEdge.Source];
            if (objList.Contains(objEdge) && objList.Contains(objEdge.FaceCyclePred.Reversal))
            {
                return true;
            }
            return false;
        }

        private static bool IsSinkSwitch(GmpEdge objEdge, 
          GmpNodeMap<GmpEdgeList> objBelowTable)
        {
            GmpEdgeList objList = objBelowTable[objEdge.Source];
            if (objList.Contains(objEdge) && objList.Contains(objEdge.FaceCyclePred.Reversal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ContainsKey covers darts added by saturation, which have no entry in the angle labels
        /// and so never count as Large.
        /// </summary>
        private static bool IsLargeSourceSwitch(GmpEdge objEdge, 
          GmpNodeMap<GmpEdgeList> objAboveTable,
          GmpEdgeMap<GdpAngleLabel> objAngleLabels)
        {
            if (objAngleLabels.ContainsKey(objEdge) && objAngleLabels[objEdge] == GdpAngleLabel.Large)
            {
                GmpEdgeList objList = objAboveTable[objEdge.Source];
                if (objList.Contains(objEdge) && objList.Contains(objEdge.FaceCyclePred.Reversal))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as IsLargeSourceSwitch, using the below list for sink switches.
        /// </summary>
        private static bool IsLargeSinkSwitch(GmpEdge objEdge,
          GmpNodeMap<GmpEdgeList> objBelowTable, 
          GmpEdgeMap<GdpAngleLabel> objAngleLabels)
        {
            if (objAngleLabels.ContainsKey(objEdge) && objAngleLabels[objEdge] == GdpAngleLabel.Large)
            {
                GmpEdgeList objList = objBelowTable[objEdge.Source];
                if (objList.Contains(objEdge) && objList.Contains(objEdge.FaceCyclePred.Reversal))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pins Large on objSourceEdge and on the face successor of objSinkEdge, which is the angle
        /// at objSinkEdge's target. It then labels with objSourceEdge's face as the outer face and
        /// embeds. Because the embed search starts at objSourceEdge, a Large label there makes
        /// objSourceEdge.Source the root, with every edge above it.
        /// </summary>
        public static void Do_Upward_ST_Digraph2(GmpGraph objGraph, 
          GmpEdge objSourceEdge, GmpEdge objSinkEdge, 
          out GmpNodeMap<GmpEdgeList> objAboveTable, 
          out GmpNodeMap<GmpEdgeList> objBelowTable)
        {
            GmpEdgeMap<GdpAngleLabel> objLabelSpecs
              = new GmpEdgeMap<GdpAngleLabel>();
            objLabelSpecs[objSourceEdge] = GdpAngleLabel.Large;
            objLabelSpecs[objSinkEdge.FaceCycleSucc] = GdpAngleLabel.Large;
            GmpEdgeMap<GdpAngleLabel> objAngleLabels
              = DoOptimalUpwardLabel(objGraph, objSourceEdge, objLabelSpecs);
            DoOptimalUpwardEmbed(objGraph, objSourceEdge,
              objAngleLabels, out objAboveTable, out objBelowTable);
        }

        /// <summary>
        /// Records which kind of switch a dart is; Saturate_Face reads it to choose between the two
        /// saturation cases.
        /// </summary>
        private enum SwitchType
        {
            Source_Switch,
            Sink_Switch
        };
    }
}
