/*
 * Assigns each node of a graph an integer rank by solving a network-simplex problem. In that
 * problem each edge becomes an arc with a weight and a minimum rank gap delta. Cycles are first
 * broken by a greedy cycle-removal pass, and its feedback edges are fed to the solver reversed.
 * Per-edge weights and deltas default to 1 and are kept in maps across runs. An optional balancing
 * pass moves nodes to less crowded ranks where that keeps the weighted edge length unchanged, and
 * all ranks are then shifted up by one.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    public class GdpOptNodeRanking
    {
        private GmpGraph mobjGraph;
        private GmpNodeMap<int> mobjNodeRanks;
        private bool mblnBalanceRanks;
        private GmpEdgeMap<int> mobjEdgeWeight;
        private GmpEdgeMap<int> mobjEdgeDelta;
        /// <summary>
        /// IsAcyclic lets a caller skip cycle removal; mblnAcyclicComputed records whether the
        /// flag's current value came from DoMakeAcyclic rather than from the caller.
        /// </summary>
        private bool mblnIsAcyclic;
        private GmpEdgeList mobjFeedBackEdges;
        private bool mblnAcyclicComputed;

        public GdpOptNodeRanking()
        {
            mobjGraph = null;
            mobjNodeRanks = null;
            mobjEdgeWeight = new GmpEdgeMap<int>();
            mobjEdgeDelta = new GmpEdgeMap<int>();
            mobjFeedBackEdges = null;
            mblnBalanceRanks = false;
            mblnIsAcyclic = false;
        }

        public GmpGraph Graph
        {
            get { return mobjGraph; }
        }

        public GmpNodeMap<int> NodeRanks
        {
            get { return mobjNodeRanks; }
        }

        public GmpEdgeList FeedBackEdges
        {
            get { return mobjFeedBackEdges; }
        }

        public bool BalanceRanks
        {
            get { return mblnBalanceRanks; }
            set { mblnBalanceRanks = value; }
        }

        /// <summary>
        /// Edges never given a weight count as 1; the map is keyed by edge and not cleared between
        /// graphs.
        /// </summary>
        public int GetEdgeWeight(GmpEdge Edge)
        {
            int weight;
            if (!(mobjEdgeWeight.TryGetValue(Edge, out weight)))
            {
                weight = 1;
            }
            return weight;
        }

        public void SetEdgeWeight(GmpEdge Edge, int weight)
        {
            mobjEdgeWeight[Edge] = weight;
        }
        /// <summary>
        /// Minimum rank gap along an edge, 1 unless set; a delta of 0 would let both ends share a
        /// rank.
        /// </summary>
        public int GetEdgeDelta(GmpEdge Edge)
        {
            int delta;
            if (!(mobjEdgeDelta.TryGetValue(Edge, out delta)))
            {
                delta = 1;
            }
            return delta;
        }

        public void SetEdgeDelta(GmpEdge Edge, int delta)
        {
            mobjEdgeDelta[Edge] = delta;
        }

        /// <summary>
        /// Setting the flag clears mblnAcyclicComputed. A caller-set true therefore makes every
        /// later DoMakeAcyclic skip cycle removal, while a true found by cycle removal still lets
        /// removal run again.
        /// </summary>
        public bool IsAcyclic
        {
            get { return mblnIsAcyclic; }
            set { mblnIsAcyclic = value; mblnAcyclicComputed = false; }
        }

        /// <summary>
        /// The feedback edges must exist before DoAssignRanks, which reads them to reverse arcs and
        /// again while balancing.
        /// </summary>
        public GmpNodeMap<int> DoRankAssignment(GmpGraph Graph)
        {
            mobjGraph = Graph;
            mobjFeedBackEdges = DoMakeAcyclic();
            mobjNodeRanks = DoAssignRanks();

            return mobjNodeRanks;
        }

        /// <summary>
        /// Example: with the flag false, the first call runs removal, and finding no feedback edges
        /// sets the flag to true with mblnAcyclicComputed also true. The next call therefore runs
        /// removal again instead of returning an empty list.
        /// </summary>
        private GmpEdgeList DoMakeAcyclic()
        {
            GmpEdgeList objFeedbackEdges = null;
            if (mblnIsAcyclic && !mblnAcyclicComputed)
            {
                objFeedbackEdges = new GmpEdgeList();
            }
            else
            {
                GdpGreedyCycleRemoval objCycleRemoval = new GdpGreedyCycleRemoval();
                objFeedbackEdges = objCycleRemoval.DoCycleRemoval(mobjGraph);
                mblnIsAcyclic = (objFeedbackEdges.Count == 0);
                mblnAcyclicComputed = true;
            }
            return objFeedbackEdges;
        }

        /// <summary>
        /// Builds one solver arc per edge, with arc ids equal to the ids in lngEdgeIdArray, so
        /// DoBalanceRanks can read an edge's arc weight back by the same id.
        /// </summary>
        private GmpNodeMap<int> DoAssignRanks()
        {
            NetworkSimplexEngine objNSE = new NetworkSimplexEngine();
            objNSE.Initialise(mobjGraph.NodeCount, mobjGraph.EdgeCount);

            int counter;

            counter = 0;
            GmpNodeArray<int> lngNodeIdArray = new GmpNodeArray<int>(mobjGraph, 0);
            foreach (GmpNode objNode in mobjGraph.AllNodes)
            {
                counter++;
                lngNodeIdArray[objNode] = counter;
            }


            counter = 0;
            GmpEdgeArray<int> lngEdgeIdArray = new GmpEdgeArray<int>(mobjGraph, 0);
            foreach (GmpEdge objEdge in mobjGraph.AllEdges)
            {
                counter++;
                lngEdgeIdArray[objEdge] = counter;

                int weight = GetEdgeWeight(objEdge);
                int delta = GetEdgeDelta(objEdge);

                int source = (int)lngNodeIdArray[objEdge.Source];
                int target = (int)lngNodeIdArray[objEdge.Target];

                // in case of feedback edges
                if (mobjFeedBackEdges.Contains(objEdge))
                {
                    // Feedback edges enter the solver reversed, so the solver sees the acyclic
                    // orientation that cycle removal produced.
                    int swap = source;

                    source = target;
                    target = swap;
                }

                objNSE.AddArc(counter, source, target);
                objNSE.SetArcWeight(counter, weight);
                objNSE.SetArcDelta(counter, delta);
            }

            objNSE.Run();

            GmpNodeMap<int> objNodeRanks = new GmpNodeMap<int>();
            foreach (GmpNode objNode in mobjGraph.AllNodes)
            {
                objNodeRanks[objNode] = objNSE.GetNodeRank((int)lngNodeIdArray[objNode]);
            }

            // If required: balance node ranks
            if (mblnBalanceRanks)
            {
                // Balancing runs before the shift below because it indexes rank counts 0..MaxRank
                // with the solver's own ranks.
                DoBalanceRanks(objNodeRanks, objNSE, lngNodeIdArray, lngEdgeIdArray);
            }

            // Patch ranks to make it all +ve
            foreach (GmpNode objNode in mobjGraph.AllNodes)
            {
                // A solver rank of 0 becomes 1, and every other rank rises by one.
                objNodeRanks[objNode] = objNodeRanks[objNode] + 1;
            }

            return objNodeRanks;
        }

        /// <summary>
        /// Visits each node in turn and finds the span of ranks it can occupy without breaking any
        /// delta. It moves the node to the least crowded rank in that span only when its incoming
        /// and outgoing weights are equal. Then lengthening one side by a rank shortens the other
        /// by the same weighted amount. Counts and ranks update as it goes, so later nodes see
        /// earlier moves.
        /// </summary>
        private void DoBalanceRanks(GmpNodeMap<int> objNodeRanks,
                                             NetworkSimplexEngine objNse,
                                             GmpNodeArray<int> lngNodeIdArray,
                                             GmpEdgeArray<int> lngEdgeIdArray)
        {
            // 0 to MaxRank->total 
            int[] lngRanks = new int[objNse.MaxRank + 1];

            // zero all rank totals
            for (int rank = 0; rank <= objNse.MaxRank; rank++)
            {
                lngRanks[rank] = 0;
            }

            // count the nodes on each rank
            foreach (GmpNode objNode in mobjGraph.AllNodes)
            {
                // Ranks are still the solver's 0..MaxRank here, so they index lngRanks directly.
                int rank = objNodeRanks[objNode];
                lngRanks[rank] = lngRanks[rank] + 1;
            }

            foreach (GmpNode objNode in mobjGraph.AllNodes)
            {
                // get the maximum number of ranks from the 
                // out/in edges
                int nodeInRank;
                // nodeInRank tracks the highest allowed rank and nodeOutRank the lowest; both
                // start outside 0..MaxRank so the checks below can tell when no neighbour set
                // them.
                int nodeOutRank;
                int arcTotalOutWeight;

                arcTotalOutWeight = 0;
                int arcTotalInWeight = 0;
                // Feedback edges were reversed for the solver, so they count in the
                // opposite direction here.
                nodeInRank = objNse.MaxRank + 1;
                nodeOutRank = -1;
                foreach (GmpEdge objEdge in objNode.OutEdges)
                {
                    GmpNode objOutNode = objEdge.Target;
                    int arcId = lngEdgeIdArray[objEdge];
                    int arcWeight = objNse.GetArcWeight(arcId);
                    int delta = GetEdgeDelta(objEdge);
                    int outRank = objNodeRanks[objOutNode];
                    // A reversed out-edge acts as an in-edge for the solver: its target is a
                    // predecessor, so it raises the lower bound and counts as incoming weight.
                    if (mobjFeedBackEdges.Contains(objEdge))
                    {
                        arcTotalInWeight += arcWeight;
                        nodeOutRank = Math.Max(nodeOutRank, outRank + delta);
                    }
                    else
                    {
                        arcTotalOutWeight += arcWeight;
                        nodeInRank = Math.Min(nodeInRank, outRank - delta);
                    }
                }
                foreach (GmpEdge objEdge in objNode.InEdges)
                {
                    GmpNode objInNode = objEdge.Source;
                    int arcId = lngEdgeIdArray[objEdge];
                    int arcWeight = objNse.GetArcWeight(arcId);
                    int delta = GetEdgeDelta(objEdge);
                    int inRank = objNodeRanks[objInNode];
                    if (mobjFeedBackEdges.Contains(objEdge))
                    {
                        arcTotalOutWeight += arcWeight;
                        nodeInRank = Math.Min(nodeInRank, inRank - delta);
                    }
                    else
                    {
                        arcTotalInWeight += arcWeight;
                        nodeOutRank = Math.Max(nodeOutRank, inRank + delta);
                    }
                }
                // The highest rank the node could take is its nearest successor's rank less the
                // edge gap; with no successor it stays at its current rank.
                if (nodeInRank > objNse.MaxRank)
                {
                    nodeInRank = objNodeRanks[objNode];
                }
                // The lowest rank the node could take is its furthest predecessor's rank plus the
                // edge gap; with no predecessor it stays at its current rank.
                if (nodeOutRank < 0)
                {
                    nodeOutRank = objNodeRanks[objNode];
                }

                // where in weight == out weight
                // and the node has room to move
                if ((arcTotalInWeight == arcTotalOutWeight)
                     && (nodeOutRank < nodeInRank))
                {
                    int currRank;
                    int minRank;

                    // Ties never replace the current candidate because the comparison is strict,
                    // so the node stays put unless some rank in the span is strictly emptier.
                    currRank = objNodeRanks[objNode];
                    minRank = currRank;

                    for (int rank = nodeOutRank; rank <= nodeInRank; rank++)
                    {
                        // look for a rank with fewer nodes
                        if (lngRanks[rank] < lngRanks[minRank])
                        {
                            minRank = rank;
                        }
                    }
                    // if the best rank has enough space
                    // to support moving to it...
                    if (lngRanks[minRank] < (lngRanks[currRank] - 1))
                    {
                        // ...save the new rank
                        objNodeRanks[objNode] = minRank;
                        // A move happens only if it narrows the imbalance: from a rank with 5
                        // nodes, a target with 3 qualifies (3 < 4) but one with 4 does not, since
                        // the counts would just swap.
                        lngRanks[currRank] = lngRanks[currRank] - 1;
                        lngRanks[minRank] = lngRanks[minRank] + 1;
                    }
                }
            }

        }

    }

}
