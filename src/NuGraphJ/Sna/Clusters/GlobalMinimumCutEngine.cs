/*
 * Computes a global minimum cut of an undirected weighted graph and reports which nodes lie on one
 * side of it, called the shore. A caller sizes the engine once, then for each graph calls
 * Initialise with the node count, AddEdge for every edge, MinimumCut, and finally InShore per
 * node. MinimumCut repeatedly builds a legal ordering of the remaining nodes, keeps the smallest
 * cut value seen, and contracts edges whose accumulated capacity reaches that value, merging shore
 * lists so each surviving node still knows every original node it stands for. Adjacency, graph
 * membership, the candidate set W and shores are all circular doubly linked lists threaded through
 * pooled node and edge objects, and each undirected edge is stored as two twinned halves.
 */
namespace i2.Notebook.NuGraphJ.Sna.Clusters
{
    /// <summary>
    /// Modified Minimum Cut
    /// </summary>
    /// <remarks>
    /// <para>This is a CSharp reimplementation of the "Efficient algorithms for finding minimum 
    /// cuts in undirected graphs" code snippet.</para>
    /// </remarks>
    public sealed class GlobalMinimumCutEngine
    {
        #region Node and Edge

        private class Node
        {
            // Node ID 
            public int id;
            // Ptr to list of edges i-j and ji
            public Edge elist;
            // Ptr to next Node on graph
            public Node nextGR;
            // Ptr to previous Node on graph
            public Node prevGR;
            // Ptr to next Node in W
            public Node nextW;
            // Ptr to previous Node in W
            public Node prevW;
            // Ptr to next Node in shore
            public Node nextSH;
            // Ptr to previous Node in shore
            public Node prevSH;
            // in Node?
            public bool inV;
            // in W ?
            public bool inW;
            // sum of edge capacities at a Node
            public double eCaps;
            // sum of capacities from Node to W
            public double rCaps;
            // local cut value
            public double alpha;
            // used by contract
            public int tag;
            // used by contract
            public Edge eTag;
        }

        private class Edge
        {
            // edge capacity
            public double cap;
            // Ptr to adjacent Node
            public Node adjac;
            // Ptr to next edge in adjac list
            public Edge next;
            // Ptr to prev edge in adjac list
            public Edge prev;
            // Ptr to twin edge
            public Edge twin;
            // Ptr to next Edge in tight list
            public Edge nextT;
            // to find Edge in tight list
            public double q;
        }
        #endregion

        /// <summary>
        /// Capacity of the node pool; Initialise may use at most this many nodes.
        /// </summary>
        private int m_maxNodes;
        /// <summary>
        /// Nodes in use for the current graph; node ids are their indices in m_nodes.
        /// </summary>
        private int m_numNodes;
        private Node[] m_nodes;

        /// <summary>
        /// Capacity for distinct node pairs; forward halves use the first m_maxEdges slots of
        /// m_edges and their twins the second.
        /// </summary>
        private int m_maxEdges;
        /// <summary>
        /// Distinct edges added since Initialise; parallel edges merged by AddEdge are not counted.
        /// </summary>
        private int m_numEdges;
        private Edge[] m_edges;

        /// <summary>
        /// Scratch buffer filled by LegalOrdering with the nodes in the order they were chosen.
        /// </summary>
        private Node[] m_order;

        /// <summary>
        /// Number of valid ids at the front of m_shore.
        /// </summary>
        private int m_nShore;
        private int[] m_shore;
        /// <summary>
        /// Per-node side flags rebuilt from m_shore by SetShoreFlags and read by InShore.
        /// </summary>
        private bool[] m_inShore;

        #region constructors

        /// <summary>
        /// Creates an engine without pools; only the sized constructor allocates node and edge
        /// storage.
        /// </summary>
        public GlobalMinimumCutEngine()
        {
            m_maxNodes = 0;
            m_nodes = null;
            m_numNodes = 0;

            m_maxEdges = 0;
            m_edges = null;
            m_numEdges = 0;

            m_order = null;

            m_nShore = 0;
            m_shore = null;
            m_inShore = null;
        }

        /// <summary>
        /// Allocates every Node and Edge object once so later rounds reuse them instead of
        /// allocating per graph.
        /// </summary>
        public GlobalMinimumCutEngine(int maxNodes, int maxEdges)
        {
            this.m_maxNodes = maxNodes;
            this.m_nodes = new Node[maxNodes];
            this.m_order = new Node[maxNodes];

            this.m_shore = new int[maxNodes];
            this.m_inShore = new bool[maxNodes];

            this.m_numNodes = 0;
            this.m_nShore = 0;

            for (int i = 0; i < maxNodes; i++)
            {
                this.m_nodes[i] = new Node();
            }

            this.m_numEdges = 0;

            this.m_maxEdges = maxEdges;
            // With maxEdges 5 there are 10 halves: forward edge k sits at index k and its twin at
            // k + 5.
            this.m_edges = new Edge[2 * maxEdges];
            for (int i = 0; i < 2 * maxEdges; i++)
            {
                this.m_edges[i] = new Edge();
            }
        }

        #endregion

        #region public interface

        /// <summary>
        /// Resets the first numNodes pooled nodes to ids 0..numNodes-1 with no edges, zero
        /// capacity, a singleton shore and tag -1, then links them into the circular graph ring
        /// walked by LegalOrdering; numNodes must not exceed the pool size.
        /// </summary>
        public void Initialise(int numNodes)
        {
            this.m_numNodes = numNodes;

            Node v;
            for (int i = 0; i < this.m_numNodes; i++)
            {
                v = this.m_nodes[i];
                v.id = i;
                v.elist = null;
                v.eCaps = 0;
                this.InitSH(v);
                v.tag = -1;
            }

            // A single node forms a ring pointing to itself; with zero nodes no ring is built.
            if (this.m_numNodes == 1)
            {
                this.m_nodes[0].nextGR = this.m_nodes[0];
                this.m_nodes[0].prevGR = this.m_nodes[0];
            }
            else if (this.m_numNodes == 2)
            {
                this.m_nodes[0].nextGR = this.m_nodes[1];
                this.m_nodes[0].prevGR = this.m_nodes[1];
                this.m_nodes[1].nextGR = this.m_nodes[0];
                this.m_nodes[1].prevGR = this.m_nodes[0];
            }
            else if (this.m_numNodes > 2)
            {
                // For 4 nodes the loop links 1 and 2, and the lines after close the ring
                // 0→1→2→3→0.
                for (int i = 1; i < this.m_numNodes - 1; i++)
                {
                    this.m_nodes[i].nextGR = this.m_nodes[i + 1];
                    this.m_nodes[i].prevGR = this.m_nodes[i - 1];
                }
                this.m_nodes[0].nextGR = this.m_nodes[1];
                this.m_nodes[0].prevGR = this.m_nodes[this.m_numNodes - 1];
                this.m_nodes[this.m_numNodes - 1].nextGR = this.m_nodes[0];
                this.m_nodes[this.m_numNodes - 1].prevGR = this.m_nodes[this.m_numNodes - 2];
            }
            // Starting the edge count at zero lets AddEdge overwrite halves left from the previous
            // graph.
            this.m_numEdges = 0;
        }

        /// <summary>
        /// Adds capacity cap between nodes i and j; if a pair already exists the capacity is merged
        /// into it, so AddEdge(0,1,1) twice yields one pair of halves with cap 2 and eCaps 2 at
        /// both ends.
        /// </summary>
        public void AddEdge(int i, int j, double cap)
        {
            bool insertFlag = true;
            Node v1 = this.m_nodes[i];
            Node v2 = this.m_nodes[j];

            if (v1.elist != null)
            {
                // earlier edges have been added to this Node
                Edge first = v1.elist;
                Edge q = first;
                do
                {
                    // A scan of i's adjacency ring finds any existing half that already leads to
                    // j.
                    if (q.adjac.id == j)
                    {
                        // parallel edge
                        q.cap = q.cap + cap;
                        q.twin.cap = q.twin.cap + cap;
                        v1.eCaps = v1.eCaps + cap;
                        // Here q.adjac is v2, so both endpoints' capacity sums grow just as for a
                        // new edge.
                        q.adjac.eCaps = q.adjac.eCaps + cap;
                        insertFlag = false; // the edge should not be inserted
                        break;
                    }
                    q = q.next;
                }
                while (q != first);
            }
            if (insertFlag)
            {
                // The new pair takes slot m_numEdges and its twin the matching slot in the second
                // half, so distinct pairs must stay below m_maxEdges.
                Edge newedge1 = this.m_edges[this.m_numEdges];
                Edge newedge2 = this.m_edges[this.m_numEdges + this.m_maxEdges];

                newedge1.adjac = v2;
                newedge2.adjac = v1;

                newedge1.twin = newedge2;
                newedge2.twin = newedge1;

                newedge1.cap = cap;
                newedge2.cap = newedge1.cap;

                v1.eCaps = v1.eCaps + newedge1.cap;
                v2.eCaps = v2.eCaps + newedge2.cap;

                this.InsertEdge(v1, newedge1);
                this.InsertEdge(v2, newedge2);

                this.m_numEdges++;
            }
        }

        /// <summary>
        /// Valid after MinimumCut; true for nodes whose original id lies on the reported shore.
        /// </summary>
        public bool InShore(int id)
        {
            return m_inShore[id];
        }

        /// <summary>
        /// Returns the minimum cut value and outputs how many nodes are on the shore, which
        /// SetShoreFlags publishes for InShore; it needs at least one node.
        /// </summary>
        public double MinimumCut(out int nShore)
        {
            Node v, v1;
            // Without edges the shore is node 0 alone and the cut value is 0.
            if (this.m_numEdges == 0)
            {
                // no edge exists in graph
                v1 = this.m_nodes[0];
                this.m_shore[0] = v1.id;
                this.m_nShore = 1;
                this.SetShoreFlags();
                nShore = this.m_nShore;
                return 0;
            }
            int i, n, l_min;
            Node p, p1;
            Edge q, qT, treptr;
            double minCutValue, stepSum;
            // Only the forward halves 0..m_numEdges-1 are scanned, giving the smallest single edge
            // capacity, a lower bound on any cut of a connected graph.
            double minPhaseValue = double.MaxValue;
            for (int j = this.m_numEdges - 1; j >= 0; j--)
            {
                q = this.m_edges[j];
                if (q.cap <= minPhaseValue)
                    minPhaseValue = q.cap;
            }

            minCutValue = double.MaxValue;
            // The best cut starts as the smallest weighted degree, since one node alone is a valid
            // shore; the downward loop with <= lets ties settle on the lowest id.
            for (int j = this.m_numNodes - 1; j >= 0; j--)
            {
                v1 = this.m_nodes[j];
                if (v1.eCaps <= minCutValue)
                {
                    minCutValue = v1.eCaps;
                    m_shore[0] = v1.id;
                    m_nShore = 1;
                }
                q = v1.elist;
                // An isolated node ends the search with value 0, and a node whose lone edge has
                // the smallest capacity ends it with that capacity because no cut can cross less.
                if (q == null || (q.next == q && q.cap == minPhaseValue))
                {
                    m_shore[0] = v1.id;
                    m_nShore = 1;
                    this.SetShoreFlags();
                    nShore = this.m_nShore;
                    return q == null ? 0 : minPhaseValue;
                }
            }
            // i counts the nodes still in the contracted graph and v is where each ordering
            // starts; ContractEdge moves v if its node is removed.
            v = this.m_nodes[0];
            i = this.m_numNodes;
            while (i >= 3)
            {
                this.m_order[0] = v;
                // compute legal ordering
                LegalOrdering(m_order, i, minCutValue, out stepSum, out l_min, out treptr);
                // stepSum is the smallest prefix cut found by the ordering; when it improves, the
                // shore becomes the union of the shore lists of order[0] through order[l_min].
                if (stepSum < minCutValue)
                {
                    minCutValue = stepSum;
                    n = 0;
                    for (int j = l_min; j >= 0; j--)
                    {
                        p1 = this.m_order[j];
                        v1 = p1;
                        do
                        {
                            this.m_shore[n++] = v1.id;
                            v1 = v1.nextSH;
                        } while (v1 != p1);
                        this.m_nShore = n;
                    }
                }
                // Each edge on the tight list is contracted in turn, lowering the node count, and
                // the merged node's weighted degree is tested as a new single-node cut.
                q = treptr;
                while (q != null && i >= 3)
                {
                    this.ContractEdge(q, out p, ref v);
                    i--;
                    if (p.eCaps < minCutValue)
                    {
                        minCutValue = p.eCaps;
                        n = 0;
                        v1 = p;
                        do
                        {
                            m_shore[n++] = v1.id;
                            v1 = v1.nextSH;
                        } while (v1 != p);
                        m_nShore = n;
                    }
                    // The next tight edge is read before the current half is detached.
                    qT = q;
                    q = q.nextT;
                    qT.next = null;
                }
            }
            // read the minimum cut from the shore array
            this.SetShoreFlags();
            // The value returned is the best cut found over all orderings and contractions.
            minPhaseValue = minCutValue;
            nShore = this.m_nShore;
            return minPhaseValue;
        }

        #endregion

        #region helper methods
        /// <summary>
        /// Orders n-1 nodes starting at order[0], each time taking the outside node with the
        /// largest rCaps, its capacity into the ordered set; d tracks the cut between the prefix
        /// and the rest, alpha_min and lmin the best prefix, and treptr collects edges at which a
        /// node's rCaps reaches lambda, linked through nextT. It needs n of at least 3 and edges at
        /// order[0].
        /// </summary>
        private void LegalOrdering(Node[] order, int n, double lambda, out double alpha_min, out int lmin, out Edge treptr)
        {
            Node v = order[0];
            Node u, w, wmax;
            Node p = v;
            do
            {
                // Every node in the graph ring starts outside V and W with no accumulated
                // capacity.
                p.inV = false;
                p.inW = false;
                p.rCaps = 0;
                p.alpha = 0;
                p = p.nextGR;
            } while (p != v);

            treptr = null;

            Edge q, first;
            double d = v.eCaps;
            alpha_min = d;
            v.alpha = d;
            lmin = 0;
            double wmax_rCaps;
            int i, l = 1;
            v.inV = true;
            // ADD NEIGHBOURS OF V TO SET W
            first = v.elist;
            // The first neighbour of the start node becomes the head of the W ring.
            u = first.adjac;

            u.inW = true;
            u.rCaps = first.cap;

            first.q = u.rCaps;
            first.twin.q = u.rCaps;

            wmax_rCaps = first.cap;

            w = u;
            q = first;
            // An edge already holding at least lambda goes straight onto the tight list.
            if (lambda <= q.cap)
            {
                q.nextT = treptr;
                treptr = q;
            }
            wmax = u;
            while (q.next != first)
            {
                q = q.next;

                p = q.adjac;

                w.nextW = p;
                p.prevW = w;
                if (lambda <= q.cap)
                {
                    q.nextT = treptr;
                    treptr = q;
                }
                p.rCaps = q.cap;

                q.q = p.rCaps;
                q.twin.q = p.rCaps;

                p.inW = true;
                if (q.cap > wmax_rCaps) { wmax_rCaps = q.cap; wmax = p; }

                w = p;
            }
            // Closing the ring makes W circular before wmax is removed from it.
            u.prevW = w;
            w.nextW = u;

            // If the head is the node being taken, the head moves to its successor, or W becomes
            // empty when it was alone.
            if (wmax == u)
                u = (u.nextW == u) ? null : u.nextW;
            DeleteW(wmax);

            wmax.inV = true;
            order[l++] = wmax;
            // Adding a node changes the prefix cut by its degree minus twice its capacity into the
            // prefix: with d 5, eCaps 4 and rCaps 3, d becomes 5 + 4 - 6 = 3.
            d = d + wmax.eCaps - 2 * wmax.rCaps;
            wmax.alpha = d;
            if (d < alpha_min)
            {
                alpha_min = d;
                lmin = l - 1;
            }

            // For n 5 the loop runs with i 1 and 0, placing order[2] and order[3], so n-1 nodes
            // are ordered in total.
            for (i = n - 4; i >= 0; i--)
            {
                v = wmax;
                first = v.elist;
                q = first;
                do
                {
                    p = q.adjac;
                    if (p.inV == false)
                    {
                        // An edge is listed exactly when it lifts p's rCaps from below lambda to
                        // at least lambda.
                        if (p.rCaps < lambda && lambda <= p.rCaps + q.cap)
                        {
                            q.nextT = treptr;
                            treptr = q;
                        }

                        p.rCaps = p.rCaps + q.cap;
                        q.q = p.rCaps;
                        q.twin.q = p.rCaps;

                        if (p.inW == false)
                        {
                            InsertW(ref u, p);
                        }
                    }
                    q = q.next;
                }
                while (q != first);

                // A linear scan of the W ring picks the candidate with the largest rCaps.
                wmax_rCaps = u.rCaps;
                wmax = u;
                p = u;
                while (p.nextW != u)
                {
                    p = p.nextW;
                    if (p.rCaps > wmax_rCaps)
                    {
                        wmax_rCaps = p.rCaps;
                        wmax = p;
                    }
                }
                if (u == wmax) u = (u.nextW == u) ? null : u.nextW;
                DeleteW(wmax);
                wmax.inV = true;
                order[l++] = wmax;
                d = d + wmax.eCaps - 2 * wmax.rCaps;
                wmax.alpha = d;
                if (d < alpha_min)
                {
                    alpha_min = d;
                    lmin = l - 1;
                }
            }

            // Only one node remains outside V, so the first unordered neighbour of the last chosen
            // node is it; its rCaps is updated for the tight list and the method returns.
            v = wmax;
            first = v.elist;
            q = first;
            do
            {
                p = q.adjac;
                if (p.inV == false)
                {
                    if (p.rCaps < lambda && lambda <= p.rCaps + q.cap)
                    {
                        q.nextT = treptr;
                        treptr = q;
                    }
                    p.rCaps = p.rCaps + q.cap;
                    q.q = p.rCaps;
                    q.twin.q = p.rCaps;
                    return;
                }
                q = q.next;
            }
            while (q != first);
        }

        /// <summary>
        /// Clears the flags for all active nodes and then sets the ones listed in m_shore.
        /// </summary>
        private void SetShoreFlags()
        {
            for (int i = 0; i < m_numNodes; i++)
            {
                m_inShore[i] = false;
            }
            for (int i = 0; i < m_nShore; i++)
            {
                m_inShore[m_shore[i]] = true;
            }
        }

        /// <summary>
        /// Merges the endpoints of delptr into one node returned in xpptr, and moves vpptr when the
        /// ordering start is the node removed from the graph ring.
        /// </summary>
        private void ContractEdge(Edge delptr, out Node xpptr, ref Node vpptr)
        {
            Node v1, x_G, v2, x;
            Edge q1, first, next, e2;

            v1 = delptr.twin.adjac;
            x_G = delptr.adjac;

            DeleteEdge(v1, delptr);
            DeleteEdge(x_G, delptr.twin);

            // When one endpoint had no other edges it is simply absorbed, and the survivor loses
            // the removed capacity from its degree.
            if (v1.elist == null)
            {
                xpptr = x_G;
                x_G.eCaps = x_G.eCaps - delptr.cap;
                MergeSHLists(x_G, v1);
                if (vpptr == v1)
                    vpptr = v1.nextGR;
                DeleteGR(v1);
            }
            else if (x_G.elist == null)
            {
                xpptr = v1;
                v1.eCaps = v1.eCaps - delptr.cap;
                MergeSHLists(v1, x_G);
                if (vpptr == x_G)
                    vpptr = x_G.nextGR;
                DeleteGR(x_G);
            }
            else
            {
                x = v1;
                xpptr = x;
                // The merged degree drops by twice the shared capacity: degrees 5 and 4 joined by
                // capacity 2 give 5.
                x.eCaps = x.eCaps + x_G.eCaps - 2 * delptr.cap;
                first = x.elist;
                q1 = first;
                do
                {
                    v2 = q1.adjac;
                    // Marking each neighbour of x with x's id and the half leading to it lets the
                    // next loop spot neighbours shared with x_G.
                    v2.tag = x.id;
                    v2.eTag = q1;
                    q1 = q1.next;
                } while (q1 != first);
                first = x_G.elist;
                q1 = first;
                do
                {
                    // The successor is saved first because re-homing q1 rewrites its list
                    // pointers.
                    next = q1.next;
                    v2 = q1.adjac;
                    if (v2.tag == x.id)
                    {
                        e2 = v2.eTag;
                        e2.cap = e2.cap + q1.cap;
                        e2.twin.cap = e2.twin.cap + q1.cap;
                        // A shared neighbour keeps its existing edge with the summed capacity, and
                        // its half pointing to x_G is unlinked.
                        DeleteEdge(v2, q1.twin);
                    }
                    else
                    {
                        InsertEdge(x, q1);
                        // A neighbour only of x_G now sees x at the far end of its half.
                        q1.twin.adjac = x;
                    }
                    q1 = next;
                } while (q1 != first);
                MergeSHLists(x, x_G);
                if (vpptr == x_G)
                    vpptr = x_G.nextGR;
                DeleteGR(x_G);
            }
        }

        /// <summary>
        /// Appends the half just before the list head, or makes it a one-element ring when the node
        /// had no edges.
        /// </summary>
        private void InsertEdge(Node pNode, Edge pEdge)
        {
            if (pNode.elist == null)
            { // first edge
                pNode.elist = pEdge;
                pEdge.next = pEdge;
                pEdge.prev = pEdge;
            }
            else
            {
                pEdge.next = pNode.elist;
                pEdge.prev = pNode.elist.prev;
                pEdge.prev.next = pEdge;
                pNode.elist.prev = pEdge;
            }
        }

        /// <summary>
        /// Unlinks the half from its node's ring and moves the head if it was removed; the half's
        /// own links are left as they were.
        /// </summary>
        private void DeleteEdge(Node pNode, Edge pEdge)
        {
            if (pEdge.next == pEdge)
            { //only edge
                pNode.elist = null;
            }
            else
            {
                pEdge.next.prev = pEdge.prev;
                pEdge.prev.next = pEdge.next;
                if (pNode.elist == pEdge)
                {
                    pNode.elist = pEdge.next;
                }
            }
        }

        /// <summary>
        /// Removes a node from the graph ring by joining its neighbours.
        /// </summary>
        private void DeleteGR(Node pNode)
        {
            // assumes that a node can only be deleted once
            pNode.prevGR.nextGR = pNode.nextGR;
            pNode.nextGR.prevGR = pNode.prevGR;
        }

        /// <summary>
        /// Inserts a node right after the W head, or makes it the head of a new one-node ring
        /// through the ref argument.
        /// </summary>
        private void InsertW(ref Node ppNode, Node pNodeI)
        {
            Node pNodeW = ppNode;
            if (pNodeW == null)
            {
                // insert node in empty W
                ppNode = pNodeI;
                pNodeI.nextW = pNodeI;
                pNodeI.prevW = pNodeI;
            }
            else
            {
                // insert node in non-empty W
                pNodeI.nextW = pNodeW.nextW;
                pNodeI.prevW = pNodeW;
                pNodeW.nextW.prevW = pNodeI;
                pNodeW.nextW = pNodeI;
            }
            pNodeI.inW = true;
        }

        /// <summary>
        /// Callers move the W head first when removing the head node, as LegalOrdering does.
        /// </summary>
        private void DeleteW(Node pNode)
        {
            pNode.prevW.nextW = pNode.nextW;
            pNode.nextW.prevW = pNode.prevW;
            pNode.inW = false;
        }

        private void InitSH(Node pNode)
        {
            pNode.nextSH = pNode;
            pNode.prevSH = pNode;
        }

        /// <summary>
        /// Splices two circular shore rings into one so that walking nextSH from either node visits
        /// both: rings {0} and {3} become 0→3→0.
        /// </summary>
        private void MergeSHLists(Node pNode1, Node pNode2)
        {
            pNode1.prevSH.nextSH = pNode2.nextSH;
            pNode2.nextSH.prevSH = pNode1.prevSH;
            pNode2.nextSH = pNode1;
            pNode1.prevSH = pNode2;
        }

        #endregion
    }
}
