using System;
using System.Collections;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
    /// <summary>
    /// Graph that keeps nodes and edges in ordered lists, with per-item data maps and id tables. It
    /// supports hiding and restoring items, reversal pairs for edges and face data for planar maps.
    /// Almost every structural change discards the faces unless the face lock is held.
    /// </summary>
    public class GmpGraph : IVertexListGraph<GmpNode, GmpEdge>, IEdgeListGraph<GmpNode, GmpEdge>, IUndirectedAdjacencyListGraph<GmpNode, GmpEdge>, IBidirectionalAdjacencyListGraph<GmpNode, GmpEdge>, IEdgeReversibleGraph<GmpNode, GmpEdge>, IDirectedAdjacencyListGraph<GmpNode, GmpEdge>, IAdjacencyListGraph<GmpNode, GmpEdge>, IGraph<GmpNode, GmpEdge>
    {

        #region // Member Variables
        /// <summary>
        /// True by default. Self-loops and reversals are allowed only while this is true.
        /// </summary>
        bool mblnDirected;

        object mvarGraphProp;

        /// <summary>
        /// Counts the ids ever generated and is never decremented, so "v"/"e" ids from deleted
        /// items are not reused. Explicit ids can still collide with them.
        /// </summary>
        int mlngNodeIndex;
        GmpNodeList mobjNodeList;
        GmpNodeMap<object> mobjNodeMap;
        Dictionary<string, GmpNode> mobjNodeTable;

        int mlngEdgeIndex;
        GmpEdgeList mobjEdgeList;
        GmpEdgeMap<object> mobjEdgeMap;
        Dictionary<string, GmpEdge> mobjEdgeTable;

        /// <summary>
        /// Face data is valid only while this is set. RemoveFaces clears the face list and map and
        /// resets it.
        /// </summary>
        bool mblnFaceData;
        /// <summary>
        /// Set only for the length of an in-place split, so RemoveFaces leaves the faces alone
        /// during that time.
        /// </summary>
        bool mblnFaceLock;

        int mlngFaceIndex;
        GmpFaceList mobjFaceList;
        GmpFaceMap<object> mobjFaceMap;

        GmpNodeList mobjHiddenNodeList;
        GmpEdgeList mobjHiddenEdgeList;
        #endregion

        #region //Variables
        /// <summary>
        /// Gets grpah prop
        /// </summary>
        public object GraphProp
        {
            get { return mvarGraphProp; }
            set { mvarGraphProp = value; }
        }

        /// <summary>
        /// Gets the node index
        /// </summary>
        public int NodeIndex
        {
            get { return mlngNodeIndex; }
        }

        /// <summary>
        /// Gets all the nodes
        /// </summary>
        public i2.Notebook.NuGraphJ.Collections.INgCursor<GmpNode> AllNodes
        {
            get { return mobjNodeList; }
        }

        /// <summary>
        /// Gets the count of nodes
        /// </summary>
        public int NodeCount
        {
            get { return mobjNodeList.Count; }
        }

        /// <summary>
        /// Gets the node data
        /// </summary>
        public object this[GmpNode v]
        {
            get { return mobjNodeMap[v]; }
            set { mobjNodeMap[v] = value; }
        }

        /// <summary>
        /// Gets the hidden node
        /// </summary>
        public i2.Notebook.NuGraphJ.Collections.INgCursor<GmpNode> HiddenNodes
        {
            get { return mobjHiddenNodeList; }
        }

        /// <summary>
        /// Gets the ndoe from the ID
        /// </summary>
        public GmpNode GetNodeById(string id)
        {
            // Throws KeyNotFoundException for an unknown id. A node that is hidden stays in the
            // table and can still be found.
            return mobjNodeTable[id];
        }

        /// <summary>
        /// Gets the edge index
        /// </summary>
        public int EdgeIndex
        {
            get { return mlngEdgeIndex; }
        }

        /// <summary>
        /// Gets all the edges
        /// </summary>
        public i2.Notebook.NuGraphJ.Collections.INgCursor<GmpEdge> AllEdges
        {
            get { return mobjEdgeList; }
        }
        
        /// <summary>
        /// Gets the edge data
        /// </summary>
        public object this[GmpEdge e]
        {
            get { return mobjEdgeMap[e]; }
            set { mobjEdgeMap[e] = value; }
        }

        /// <summary>
        /// Gets the hidden edges
        /// </summary>
        public i2.Notebook.NuGraphJ.Collections.INgCursor<GmpEdge> HiddenEdges
        {
            get { return mobjHiddenEdgeList; }
        }

        /// <summary>
        /// Gets the edge from ID
        /// </summary>
        public GmpEdge GetEdgeById(string id)
        {
            // Throws KeyNotFoundException for an unknown id. An edge that is hidden stays in the
            // table and can still be found.
            return mobjEdgeTable[id];
        }

        /// <summary>
        /// Gets if it is directed
        /// </summary>
        public bool IsDirected
        {
            get { return mblnDirected; }
        }

        /// <summary>
        /// Gets if it allows self loops
        /// </summary>
        public bool AllowSelfLoops
        {
            // Self-loops are rejected only in undirected mode, so this reports the directed flag.
            get { return mblnDirected; }
        }

        /// <summary>
        /// Gets if it allows parallel edges
        /// </summary>
        public bool AllowParallelEdges
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the source
        /// </summary>
        public GmpNode Source(GmpEdge e)
        {
            return e.Source;
        }

        /// <summary>
        /// Gets the target
        /// </summary>
        public GmpNode Target(GmpEdge e)
        {
            return e.Target;
        }

        /// <summary>
        /// Gets the opposite end of nodes
        /// </summary>
        public GmpNode Opposite(GmpEdge e, GmpNode v)
        {
            return e.Opposite(v);
        }

        /// <summary>
        /// Gets the count of vertices
        /// </summary>
        public int VertexCount
        {
            get { return mobjNodeList.Count; }
        }
        
        /// <summary>
        /// Gets if the vertex collection is empty
        /// </summary>
        public bool IsVerticesEmpty
        {
            get { return mobjNodeList.Count == 0; }
        }

        /// <summary>
        /// Gets the vertices
        /// </summary>
        public IEnumerable<GmpNode> Vertices
        {
            get { return mobjNodeList; }
        }
        /// <summary>
        /// Gets if it contains the specified vertice
        /// </summary>
        public bool ContainsVertex(GmpNode v)
        {
            return mobjNodeList.Contains(v);
        }

        /// <summary>
        /// Gets the edge count
        /// </summary>
        public int EdgeCount
        {
            get { return mobjEdgeList.Count; }
        }
        
        /// <summary>
        /// Gets if the collection is edge empty
        /// </summary>
        public bool IsEdgesEmpty
        {
            get { return mobjEdgeList.Count == 0; }
        }

        /// <summary>
        /// Gets the edges
        /// </summary>
        public IEnumerable<GmpEdge> Edges
        {
            get { return mobjEdgeList; }
        }
        
        
        /// <summary>
        /// Gets if it contains the specified edge
        /// </summary>
        public bool ContainsEdge(GmpEdge e)
        {
            return mobjEdgeList.Contains(e);
        }

        /// <summary>
        /// Gets the adjcent degree of the specified vertice
        /// </summary>		
        public int AdjDegree(GmpNode v)
        {
            return v.AdjEdges.Count;
        }
                
        /// <summary>
        /// Gets if the adjacent edges is collection is empty
        /// </summary>
        public bool IsAdjEdgesEmpty(GmpNode v)
        {
            return v.AdjEdges.Count == 0;
        }

        /// <summary>
        /// Gets the adjacent edges
        /// </summary>
        public IEnumerable<GmpEdge> AdjEdges(GmpNode v)
        {
            return v.AdjEdges;
        }
        
        /// <summary>
        /// Not supported
        /// </summary>
        public IEnumerable<GmpEdge> AdjEdges(GmpNode u, GmpNode v)
        {
            throw new GmpException("The method or operation is not implemented.");
        }
        
        /// <summary>
        /// Gets the undirected degree of the vertice
        /// </summary>
        public int UDegree(GmpNode v)
        {
            return v.UDegree;
        }

        /// <summary>
        /// Gets if the U edges are empty
        /// </summary>
        public bool IsUEdgesEmpty(GmpNode v)
        {
            return v.UDegree == 0;
        }
        
        /// <summary>
        /// Gets the U edges
        /// </summary>		
        public IEnumerable<GmpEdge> UEdges(GmpNode v)
        {
            return v.UEdges;
        }
                
        /// <summary>
        /// Not supported
        /// </summary>
        public IEnumerable<GmpEdge> UEdges(GmpNode u, GmpNode v)
        {
            throw new GmpException("The method or operation is not implemented.");
        }

        /// <summary>
        /// Gets the out degree
        /// </summary>
        public int OutDegree(GmpNode v)
        {
            // In/out/degree queries are meaningful only in directed mode. Undirected edges are
            // stored entirely as out-edges at both ends.
            if (!mblnDirected)
                throw new GmpException("The GmpGraph is not directed.");

            return v.OutDegree;
        }

        /// <summary>
        /// Gets if the out edges are empty
        /// </summary>
        public bool IsOutEdgesEmpty(GmpNode v)
        {
            if (!mblnDirected)
                throw new GmpException("The GmpGraph is not directed.");

            return v.OutDegree == 0;
        }

        /// <summary>
        /// Gets the out edges
        /// </summary>
        public IEnumerable<GmpEdge> OutEdges(GmpNode v)
        {
            if (!mblnDirected)
                throw new GmpException("The GmpGraph is not directed.");

            return v.OutEdges;
        }
        
        /// <summary>
        /// Not supported
        /// </summary>
        public IEnumerable<GmpEdge> OutEdges(GmpNode u, GmpNode v)
        {
            throw new GmpException("The method or operation is not implemented.");
        }
        
        
        /// <summary>
        /// Gets the degree
        /// </summary>
        public int Degree(GmpNode v)
        {
            if (!mblnDirected)
                throw new GmpException("The GmpGraph is not directed.");

            return v.Degree;
        }

        /// <summary>
        /// Gets the in degree
        /// </summary>
        public int InDegree(GmpNode v)
        {
            if (!mblnDirected)
                throw new GmpException("The GmpGraph is not directed.");

            return v.InDegree;
        }

        /// <summary>
        /// Gets the in edge is empty
        /// </summary>
        public bool IsInEdgesEmpty(GmpNode v)
        {
            if (!mblnDirected)
                throw new GmpException("The GmpGraph is not directed.");

            return v.InDegree == 0;
        }
        
        /// <summary>
        /// Gets the in edges
        /// </summary>
        public IEnumerable<GmpEdge> InEdges(GmpNode v)
        {
            if (!mblnDirected)
                throw new GmpException("The GmpGraph is not directed.");

            return v.InEdges;
        }
        
        /// <summary>
        /// Not supported
        /// </summary>
        public IEnumerable<GmpEdge> InEdges(GmpNode u, GmpNode v)
        {
            throw new Exception("The method or operation is not implemented.");              
        }

        /// <summary>
        /// Occurs when the edge is reversed
        /// </summary>
        public event EdgeAction<GmpNode,GmpEdge> EdgeReversed;
            
        /// <summary>
        /// Reverses the edge
        /// </summary>
        public void ReverseEdge(GmpEdge e)
        {
            // Reversing changes the edge orientation, which makes the face cycles invalid, so
            // faces are dropped first unless the lock is held.
            RemoveFaces();
            e.ReverseEdge();
            OnEdgeReversed(e);
        }

        /// <summary>
        /// Reverses a collection of edges
        /// </summary>
        public void ReverseEdges(IEnumerable<GmpEdge> edges)
        {
            foreach (GmpEdge e in edges)
                ReverseEdge(e);
        }

        #endregion
        
        #region // Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public GmpGraph()
        {
            mblnDirected = true;

            mlngNodeIndex = 0;
            mobjNodeList = new GmpNodeList();
            mobjNodeMap = new GmpNodeMap<object>();
            mobjNodeTable = new Dictionary<string, GmpNode>();

            mlngEdgeIndex = 0;
            mobjEdgeList = new GmpEdgeList();
            mobjEdgeMap = new GmpEdgeMap<object>();
            mobjEdgeTable = new Dictionary<string, GmpEdge>();

            mblnFaceData = false;
            mblnFaceLock = false;

            mlngFaceIndex = 0;
            mobjFaceList = new GmpFaceList();
            mobjFaceMap = new GmpFaceMap<object>();

            mobjHiddenNodeList = new GmpNodeList();
            mobjHiddenEdgeList = new GmpEdgeList();
        }
        #endregion

        #region // Events

        protected virtual void OnCreateNode(GmpNode objNode) { }
        protected virtual void OnDeleteNode(GmpNode objNode) { }

        protected virtual void OnCreateEdge(GmpEdge objEdge) { }
        protected virtual void OnDeleteEdge(GmpEdge objEdge) { }


          #endregion

        #region // Event Handlers
        /// <summary>
        /// Occurs when the edge is reversed
        /// </summary>
        protected virtual void OnEdgeReversed(GmpEdge e)
        {
            // Invoke the delegate
            var objEvent = EdgeReversed;
            // Reads the delegate into a local first, so a handler that unsubscribes at the same
            // moment cannot leave a null here.
            if (objEvent != null)
                objEvent(e);
        }
        
        /// <summary>
        /// Gets the face index
        /// </summary>
        public int FaceIndex
        {
            get { return mlngFaceIndex; }
        }
        
        /// <summary>
        /// Gets the faces
        /// </summary>
        public i2.Notebook.NuGraphJ.Collections.INgCursor<GmpFace> AllFaces
        {
            get { return mobjFaceList; }
        }
        
        /// <summary>
        /// Gets the face count
        /// </summary>
        public int FaceCount
        {
            get { return mobjFaceList.Count; }
        }
        
        /// <summary>
        /// Gets the face value
        /// </summary>
        public object this[GmpFace f]
        {
            get { return mobjFaceMap[f]; }
            set { mobjFaceMap[f] = value; }
        }
        #endregion

        #region // Methods

        /// <summary>
        /// Faces are dropped before nodes and edges because they refer to edges. Node and edge ids
        /// are not reset, because the index counters are left as they are.
        /// </summary>
        public void Clear()
        {
            // Cascade delete faces
            RemoveFaces();

            // Cascade delete nodes
            mobjNodeMap.Clear();
            mobjNodeList.Clear();
            mobjNodeTable.Clear();

            // Cascade delete hidden nodes
            mobjHiddenNodeList.Clear();
            
            // Cascade delete edges
            mobjEdgeMap.Clear();
            mobjEdgeList.Clear();
            mobjEdgeTable.Clear();

            // Cascade delete hidden edges
            mobjHiddenEdgeList.Clear();
        }
        
        public GmpGraph Copy() 
        {
            // Create graph
            GmpGraph objGraph = new GmpGraph();

            // Copy graph prop
            objGraph.GraphProp = this;

            // Set if directed
            if (!this.IsDirected)
                objGraph.MakeUnDirected();

            // Create node copies and store mapping
            GmpNodeMap<GmpNode> objNodeCopy = new GmpNodeMap<GmpNode>();
            // The old node is passed as the new node's data, so the copy's data maps a new node
            // back to its original. Ids are generated afresh.
            foreach(GmpNode objOldNode in this.AllNodes)
                // Create node with nodeid and nodedata
                objNodeCopy[objOldNode] = objGraph.CreateNodeWithData(objOldNode);
                
            // Create edge copies and store mapping
            GmpEdgeMap<GmpEdge> objEdgeCopy = new GmpEdgeMap<GmpEdge>();
            // Each edge is copied once, from the node it is a source of. Undirected edges appear
            // in both end lists, and this test skips the second copy. The edge order then follows
            // each node's adjacency order.
            foreach(GmpNode objOldNode in this.AllNodes)
                foreach(GmpEdge objOldEdge in objOldNode.AdjEdges)
                    if (objOldEdge.Source.Equals(objOldNode))
                        // Create edge with edgeid, sourcenode, targetnode, edgedata
                        objEdgeCopy[objOldEdge] = objGraph.CreateEdgeWithData(objNodeCopy[objOldEdge.Source], objNodeCopy[objOldEdge.Target], objOldEdge);
                                                
            // Copy edge cycles
            foreach(GmpEdge objOldEdge in this.AllEdges)
                if (objOldEdge.Reversal != null)
                    // create reversals
                    objGraph.SetReversal(objEdgeCopy[objOldEdge], objEdgeCopy[objOldEdge.Reversal]);

            // Add faces
            if (this.mblnFaceData) 
            {
                // compute faces
                objGraph.ComputeFaces();
                // for each face
                foreach(GmpFace objOldFace in objGraph.AllFaces)
                {
                    GmpEdge objSourceEdge = objOldFace.AdjEdges.First;
                    objSourceEdge = (GmpEdge)objGraph[objSourceEdge];
                    objGraph[objOldFace] = objSourceEdge.AdjFace;
                }
            }

            // Return new graph copy
            return objGraph;
        }
        
        // Node operations

        // Private
        private string GenerateNodeId()
        {
            return "v" + mlngNodeIndex.ToString();
        }

        // Public
        public GmpNode CreateNode()
        {
            // create node with auto-generated nodeid and no nodedata
            return CreateNodeWithData(GenerateNodeId(), null);
        }

        public GmpNode CreateNode(string id)
        {
            // create node with specified nodeid and no nodedata
            return CreateNodeWithData(id, null);
        }

        public GmpNode CreateNodeWithData(object NodeData)
        {
            // create node with auto-generated nodeid and specified nodedata
            return CreateNodeWithData(GenerateNodeId(), NodeData);
        }

        public GmpNode CreateNodeWithData(string id, object NodeData)
        {
            // remove faces, if found
            RemoveFaces();

            // increment current node index
            mlngNodeIndex++;

            // create node with id
            GmpNode objNodeCP = new GmpNode(this, id);

            // add node to nodelist and nodetable
            mobjNodeList.AddLast(objNodeCP);
            // A duplicate id replaces the table entry, while both nodes stay in the list. After
            // that, GetNodeById finds only the later node.
            mobjNodeTable[objNodeCP.ID] = objNodeCP;

            // store nodedata in nodemap
            mobjNodeMap[objNodeCP] = NodeData;

            // fire oncreatenode event
            OnCreateNode(objNodeCP);

            return objNodeCP;
        }

        /// <summary>
        /// The override hook runs before anything is removed, so it still sees the node with its
        /// edges.
        /// </summary>
        public void DeleteNode(GmpNode Node)
        {
            // fire ondeletenode event
            OnDeleteNode(Node);

            // remove faces, if found
            RemoveFaces();

            // delete incoming edges of node
            foreach (GmpEdge e in new List<GmpEdge>(Node.InEdges))
                DeleteEdge(e);

            // delete outgoing edges of node
            foreach (GmpEdge e in new List<GmpEdge>(Node.OutEdges))
                DeleteEdge(e);

            // remove node data from nodemap
            mobjNodeMap.Remove(Node);

            // remove node from nodelist
            mobjNodeList.Remove(Node);

            // remove node from nodetable
            mobjNodeTable.Remove(Node.ID);
        }
        
        public void DeleteNodes(GmpNodeList NodeList)
        {
            // delete each node
            foreach (GmpNode Node in NodeList)
                DeleteNode(Node);

            // clear nodelist 
            NodeList.Clear();
        }

        public void DeleteAllNodes()
        {
            // delete each node 
            Clear();
        }
        
        public void SortNodes(IComparer<GmpNode> CompareNodes) 
        {
            // sort nodes
            mobjNodeList.Sort(CompareNodes);
        }
        
        // Hidden
        public void HideNode(GmpNode Node)
        {
            HideNode(Node, null);
        }

        public void HideNode(GmpNode Node, GmpEdgeList HiddenEdges)
        {
            // hide nodes, if contained in graph
            if (!this.mobjNodeList.Contains(Node))
                throw new GmpException("Cannot hide node");

            // remove faces, if found
            RemoveFaces();

            // hide incident edges
            bool blnHEL = (HiddenEdges != null);
            // HideEdge detaches the edge from this node, so taking First again after each hide
            // drains the cursor without editing a list while it is being enumerated.
            INgCursor<GmpEdge> objAdjEdges; objAdjEdges = Node.AdjEdges;
            while (objAdjEdges.Count > 0)
            {
                GmpEdge Edge = objAdjEdges.First;
                if (blnHEL) HiddenEdges.AddLast(Edge);
                HideEdge(Edge);
            }
            // The second loop catches the in-edges of a directed node. In undirected mode every
            // edge was already an out-edge and the first loop took it.
            INgCursor<GmpEdge> objInEdges; objInEdges = Node.InEdges;
            while (objInEdges.Count > 0)
            {
                GmpEdge Edge = objInEdges.First;
                if (blnHEL) HiddenEdges.AddLast(Edge);
                HideEdge(Edge);
            }

            // remove from nodelist
            mobjNodeList.Remove(Node);

            // add to hiddennodelist
            mobjHiddenNodeList.AddLast(Node);
        }

        public void HideNodes(GmpNodeList NodeList)
        {
            // hide nodes
            foreach (GmpNode Node in NodeList) HideNode(Node);
        }

        public void HideNodes(GmpNodeList NodeList, GmpEdgeList HiddenEdges)
        {
            // hide nodes
            foreach (GmpNode Node in NodeList) HideNode(Node, HiddenEdges);
        }

        public bool IsHiddenNode(GmpNode Node)
        {
            return mobjHiddenNodeList.Contains(Node);
        }

        public void RestoreNode(GmpNode Node)
        {
            // restore node, if contained in hidden node list
            if (!IsHiddenNode(Node))
                throw new GmpException("Cannot restore node");

            // get from hiddennodelist, add to nodelist
            mobjNodeList.AddLast(Node);
            // Incident edges hidden with the node are not brought back here. They need RestoreEdge
            // afterwards.
            mobjHiddenNodeList.Remove(Node);
        }

        public void RestoreNodes(GmpNodeList NodeList)
        {
            // restore nodes
            foreach (GmpNode Node in NodeList) RestoreNode(Node);
        }

        /// <summary>
        /// RestoreNode shrinks the hidden list, so repeatedly taking First ends when the list is
        /// empty.
        /// </summary>
        public void RestoreAllNodes()
        {
            // restore all nodes
            while (mobjHiddenNodeList.Count > 0)
                RestoreNode(mobjHiddenNodeList.First);
        }
        
        
        // Edge operations
        
        // Private
        private string GenerateEdgeId()
        {
            return "e" + mlngEdgeIndex.ToString();
        }

        // Public
        // default
        public GmpEdge CreateEdge(GmpNode Source, GmpNode Target)
        {
            return CreateEdgeWithData(GenerateEdgeId(), Source, Target, null);                
        }
        public GmpEdge CreateEdge(string id, GmpNode Source, GmpNode Target)
        {
            return CreateEdgeWithData(id, Source, Target, null);                
        }
        public GmpEdge CreateEdgeWithData(GmpNode Source, GmpNode Target, object EdgeData)
        {
            return CreateEdgeWithData(GenerateEdgeId(), Source, Target, EdgeData);                
        }
        public GmpEdge CreateEdgeWithData(string id, GmpNode Source, GmpNode Target, object EdgeData)
        {
            // remove faces, if found
            RemoveFaces();

            // check for not adding selfloops if graph is not directed
            if (!(this.mblnDirected) & Source.Equals(Target))
                throw new GmpException("Cannot create self-loop in undirected graph");

            // increment current edge index
            mlngEdgeIndex++;

            // create edge with id
            GmpEdge Edge = new GmpEdge(this, id, Source, Target);

            // add incoming outgoing edge
            if (this.mblnDirected)
            {
                // Directed edges are stored as an out-edge at the source and an in-edge at the
                // target.
                Source.AddOutEdge(Edge);
                Target.AddInEdge(Edge);
            }
            else
            {
                // Undirected edges are stored as out-edges at both ends. That is why undirected
                // searches use Opposite.
                Source.AddOutEdge(Edge);
                Target.AddOutEdge(Edge);
            }

            // add edge to edgelist and edgetable
            mobjEdgeList.AddLast(Edge);
            mobjEdgeTable[Edge.ID] = Edge;

            // store edgedata data in edgemap
            mobjEdgeMap[Edge] = EdgeData;

            // fire oncreateedge event
            OnCreateEdge(Edge);

            return Edge;
        }

        // AC-Cyc
        public GmpEdge CreateEdge2(GmpEdge SourceEdge, GmpNode TargetNode, GmpListPos sourcePos)
        {
            return CreateEdgeWithData2(GenerateEdgeId(), SourceEdge, TargetNode, sourcePos, null);
        }
        public GmpEdge CreateEdge2(string id, GmpEdge SourceEdge, GmpNode TargetNode, GmpListPos sourcePos)
        {
            return CreateEdgeWithData2(id, SourceEdge, TargetNode, sourcePos, null);
        }
        public GmpEdge CreateEdgeWithData2(GmpEdge SourceEdge, GmpNode TargetNode, GmpListPos sourcePos, object EdgeData)
        {
            return CreateEdgeWithData2(GenerateEdgeId(), SourceEdge, TargetNode, sourcePos, EdgeData);
        }        
        public GmpEdge CreateEdgeWithData2(string id, GmpEdge SourceEdge, GmpNode TargetNode, GmpListPos sourcePos, object EdgeData)
        {
            // remove faces, if found
            RemoveFaces();

            // Obtain relevant node
            GmpNode SourceNode = SourceEdge.Source;

            // check for not adding selfloops if graph is not directed
            if (!this.mblnDirected && SourceNode.Equals(TargetNode))
                throw new GmpException("Cannot create self-loop in undirected graph");

            // increment current edge index
            mlngEdgeIndex++;

            // create edge with id
            GmpEdge objEdgeCP = new GmpEdge(this, id, SourceNode, TargetNode);

            // add edge to the source buckets
            SourceNode.AddOutEdgeAt(objEdgeCP, sourcePos, SourceEdge);

            // add incoming outgoing edge
            if (this.mblnDirected)
                TargetNode.AddInEdge(objEdgeCP);
            else
                TargetNode.AddOutEdge(objEdgeCP);

            // add edge to edgelist and edgetable
            mobjEdgeList.AddLast(objEdgeCP);
            mobjEdgeTable[objEdgeCP.ID] = objEdgeCP;

            // store edgedata data in edgemap
            mobjEdgeMap[objEdgeCP] = EdgeData;

            // fire oncreateedge event
            OnCreateEdge(objEdgeCP);

            // return object
            return objEdgeCP;
        }

        // AC-Entry
        public GmpEdge CreateEdge3(GmpNode SourceNode, GmpEdge TargetEdge, GmpListPos targetPos)
        {
            return CreateEdgeWithData3(GenerateEdgeId(), SourceNode, TargetEdge, targetPos, null);
        }
        public GmpEdge CreateEdge3(string id, GmpNode SourceNode, GmpEdge TargetEdge, GmpListPos targetPos)
        {
            return CreateEdgeWithData3(id, SourceNode, TargetEdge, targetPos, null);
        }
        public GmpEdge CreateEdgeWithData3(GmpNode SourceNode, GmpEdge TargetEdge, GmpListPos targetPos, object EdgeData)
        {
            return CreateEdgeWithData3(GenerateEdgeId(), SourceNode, TargetEdge, targetPos, EdgeData);
        }
        public GmpEdge CreateEdgeWithData3(string id, GmpNode SourceNode, GmpEdge TargetEdge, GmpListPos targetPos, object EdgeData)
        {
            // remove faces, if found
            RemoveFaces();

            // Obtain relevant node
            GmpNode TargetNode = TargetEdge.Target;

            // check for not adding selfloops if graph is not directed
            if (!this.mblnDirected && SourceNode.Equals(TargetNode))
                throw new GmpException("Cannot create self-loop in undirected graph");

            // increment current edge index
            mlngEdgeIndex++;

            // create edge with id
            GmpEdge objEdgeCP = new GmpEdge(this, id, SourceNode, TargetNode);

            // add edge to the source buckets
            SourceNode.AddOutEdge(objEdgeCP);

            // add incoming outgoing edge
            if (this.mblnDirected)
                TargetNode.AddInEdgeAt(objEdgeCP, targetPos, TargetEdge);
            else
                TargetNode.AddOutEdgeAt(objEdgeCP, targetPos, TargetEdge);

            // add edge to edgelist and edgetable
            mobjEdgeList.AddLast(objEdgeCP);
            mobjEdgeTable[objEdgeCP.ID] = objEdgeCP;

            // store edgedata data in edgemap
            mobjEdgeMap[objEdgeCP] = EdgeData;

            // fire oncreateedge event
            OnCreateEdge(objEdgeCP);

            // return object
            return objEdgeCP;
        }

        // AC-Cross
        public GmpEdge CreateEdge4(GmpEdge SourceEdge, GmpEdge TargetEdge, GmpListPos sourcePos, GmpListPos targetPos)
        {
            return CreateEdgeWithData4(GenerateEdgeId(), SourceEdge, TargetEdge, sourcePos, targetPos, null);
        }
        public GmpEdge CreateEdge4(string id, GmpEdge SourceEdge, GmpEdge TargetEdge, GmpListPos sourcePos, GmpListPos targetPos)
        {
            return CreateEdgeWithData4(id, SourceEdge, TargetEdge, sourcePos, targetPos, null);
        }
        public GmpEdge CreateEdgeWithData4(GmpEdge SourceEdge, GmpEdge TargetEdge, GmpListPos sourcePos, GmpListPos targetPos, object EdgeData)
        {
            return CreateEdgeWithData4(GenerateEdgeId(), SourceEdge, TargetEdge, sourcePos, targetPos, EdgeData);
        }
        public GmpEdge CreateEdgeWithData4(string id, GmpEdge SourceEdge, GmpEdge TargetEdge, GmpListPos sourcePos, GmpListPos targetPos, object EdgeData)
        {
            // remove faces, if found
            RemoveFaces();

            // Obtain relevant nodes
            GmpNode SourceNode = SourceEdge.Source;
            GmpNode TargetNode = TargetEdge.Target;

            // check for not adding selfloops if graph is not directed
            if (!this.mblnDirected && SourceNode.Equals(TargetNode))
                throw new GmpException("Cannot create self-loop in undirected graph");

            // increment current edge index
            mlngEdgeIndex++;

            // create edge with id
            GmpEdge objEdgeCP = new GmpEdge(this, id, SourceNode, TargetNode);

            // source node, edge placement
            SourceNode.AddOutEdgeAt(objEdgeCP, sourcePos, SourceEdge);

            // add incoming outgoing edge
            if (this.mblnDirected)
                // target node, edge placement
                TargetNode.AddInEdgeAt(objEdgeCP, targetPos, TargetEdge);
            else
                TargetNode.AddOutEdgeAt(objEdgeCP, targetPos, TargetEdge);

            // add edge to edgelist and edgetable
            mobjEdgeList.AddLast(objEdgeCP);
            mobjEdgeTable[objEdgeCP.ID] = objEdgeCP;

            // store edgedata data in edgemap
            mobjEdgeMap[objEdgeCP] = EdgeData;

            // fire oncreateedge event
            OnCreateEdge(objEdgeCP);

            // return object
            return objEdgeCP;
        }

        /// <summary>
        /// Splits Edge into two collinear halves joined by a new node, keeping the rotation order
        /// at both end nodes so an embedded map stays an embedding. Edge must have a reversal,
        /// because r is dereferenced below. The face lock keeps the nested create, move and
        /// reversal calls from discarding face data that is about to be patched in place.
        /// </summary>
        public GmpEdge SplitMapEdge(GmpEdge Edge)
        {
            // lock facedata
            this.mblnFaceLock = this.mblnFaceData;

            // Initialise handles
            GmpEdge e = Edge;
            // In an embedded map every edge is paired with a reversal running the other way, so r
            // goes from n2 to n1.
            GmpEdge r = Edge.Reversal;
            GmpNode n1 = Edge.Source;
            GmpNode n2 = Edge.Target;            

            // create and initialise new node            
            GmpNode n = this.CreateNode();

            // create and initialise new edges            
            GmpEdge e1 = this.CreateEdge3(n, e, GmpListPos.Before);
            // r1 leaves n2 just before r in n2's outgoing order and ends at n, mirroring e1 in the
            // other direction.
            GmpEdge r1 = this.CreateEdge2(r, n, GmpListPos.Before);

            // link edges together as a reversal pair            
            this.SetReversal(e1, r1);

            // move edges into their proper place            
            this.MoveEdge4(e, e, r1, GmpListPos.After, GmpListPos.Before);
            // Moves r so it leaves n just before e1 and keeps its own slot at its target n1.
            // Afterwards r runs n to n1 and r1 runs n2 to n, so both pairs line up again.
            this.MoveEdge4(r, e1, r, GmpListPos.Before, GmpListPos.After);

            // link edges together as a reversal pair            
            this.SetReversal(e, r);

            // initialise and split edge faces            
            if (this.mblnFaceData)
            {
                // Each face is re-initialised from one of its edges so its edge cycle takes in the
                // two new half-edges. This only works because the lock kept the face lists alive.
                e.AdjFace.Initialise(e);
                r.AdjFace.Initialise(r);
            }

            // unlock facedata
            this.mblnFaceLock = false;

            // return value
            return e1;
        }
                
        /// <summary>
        /// The reversal partner is unpaired on both sides here. The hook runs first,
        /// while the edge is still fully attached.
        /// </summary>
        public void DeleteEdge(GmpEdge Edge)
        {
            // fire ondeleteedge event
            OnDeleteEdge(Edge);
            
            // remove faces, if found
            RemoveFaces();

            // sever reversal relationship
            ClearReversal(Edge);

            // remove edge from nodes
            Edge.Source.RemoveEdge(Edge);
            Edge.Target.RemoveEdge(Edge);

            // remove edge data from edgemap
            mobjEdgeMap.Remove(Edge);

            // remove edge from edgelist
            mobjEdgeList.Remove(Edge);

            // remove edge from edgetable
            mobjEdgeTable.Remove(Edge.ID);
        }
        
        public void DeleteEdges(GmpEdgeList EdgeList)
        {
            // delete each edge
            foreach (GmpEdge Edge in EdgeList)
                DeleteEdge(Edge);

            // clear edgelist
            EdgeList.Clear();
        }
        
        /// <summary>
        /// Deletes the first edge of the live edge list until the list is empty.
        /// </summary>
        public void DeleteAllEdges()
        {
            // delete each edge
            while (mobjEdgeList.Count > 0)
                DeleteEdge(mobjEdgeList.First);
        }

        public void ReverseEdges(GmpEdgeList EdgeList)
        {
            // reverse edges
            foreach (GmpEdge Edge in EdgeList)
                ReverseEdge(Edge);
        }

        public void ReverseAllEdges()
        {
            // reverse edges
            ReverseEdges(mobjEdgeList);
        }
        
        // Reconnect (general)
        public void MoveEdge(GmpEdge Edge, GmpNode NewSource, GmpNode NewTarget)
        {
            // remove faces, if found
            RemoveFaces();

            // reconnect edge
            Edge.MoveEdge(NewSource, NewTarget);
        }

        // Reconnect (AC-Cyc)
        public void MoveEdge2(GmpEdge Edge, GmpEdge SourceEdge, GmpNode TargetNode, GmpListPos sourcePos)
        {
            // remove faces, if found
            RemoveFaces();

            // reconnect edge
            Edge.MoveEdge2(SourceEdge, TargetNode, sourcePos);
        }

        // Reconnect (AC-Entry)
        public void MoveEdge3(GmpEdge Edge, GmpNode SourceNode, GmpEdge TargetEdge, GmpListPos targetPos)
        {
            // remove faces, if found
            RemoveFaces();

            // reconnect edge
            Edge.MoveEdge3(SourceNode, TargetEdge, targetPos);
        }

        // Reconnect (AC-Cross)
        public void MoveEdge4(GmpEdge Edge, GmpEdge SourceEdge, GmpEdge TargetEdge, GmpListPos sourcePos, GmpListPos targetPos)
        {
            // remove faces, if found
            RemoveFaces();

            // reconnect edge
            Edge.MoveEdge4(SourceEdge, TargetEdge, sourcePos, targetPos);
        }
        
        public void SortEdges(IComparer<GmpEdge> CompareEdges) 
        {
            // sort edges
            mobjEdgeList.Sort(CompareEdges);

            // sort edges at each node
            foreach (GmpNode Node in mobjNodeList)            					
                Node.SortEdges(CompareEdges);
        } 

        /// <summary>
        /// Scans whichever endpoint list is shorter. With AnyEdge false, only an A to B edge is
        /// accepted in directed mode. Undirected mode matches either orientation. Returns null when
        /// nothing is found.
        /// </summary>
        public GmpEdge FindEdge(GmpNode NodeA, GmpNode NodeB, bool AnyEdge)
        {
            if (mblnDirected)
            {
                // search outdegree of nodea or indegree of nodeb
                if (NodeA.OutDegree < NodeB.InDegree)
                {
                    // search outegdes of nodea

                    foreach (GmpEdge Edge in NodeA.OutEdges)
                        if (Edge.Target.Equals(NodeB))
                            return Edge;                    
                }
                else
                {
                    // search inedges of nodeb
                    
                    foreach (GmpEdge Edge in NodeB.InEdges)
                        if (Edge.Source.Equals(NodeA))
                            return Edge;                    
                }

                // return null, if anyedge = false
                if (!AnyEdge) return null;

                // search outdegree of nodeb or indegree of nodea
                if (NodeB.OutDegree < NodeA.InDegree)
                {
                    // search outegdes of nodesb
                    
                    foreach (GmpEdge Edge in NodeB.OutEdges)
                        if (Edge.Target.Equals(NodeA))
                            return Edge;                    
                }
                else
                {
                    // search inedges of nodea
                    
                    foreach (GmpEdge Edge in NodeA.InEdges)
                        if (Edge.Source.Equals(NodeB))
                            return Edge;                    
                }
            }
            else
            {
                // search outdegree of nodea or outdegree of nodeb
                if (NodeA.OutDegree < NodeB.OutDegree)
                {
                    // search outegdes of nodea
                    foreach (GmpEdge Edge in NodeA.OutEdges)
                        if (Edge.Opposite(NodeA).Equals(NodeB))
                            return Edge;                    
                }
                else
                {
                    // search outedges of nodeb
                    foreach (GmpEdge Edge in NodeB.OutEdges)
                        if (Edge.Opposite(NodeB).Equals(NodeA))
                            return Edge;                    
                }
            }

            return null;
        }


        /// <summary>
        /// Reversals are cleared first, since they can only hold in directed mode. Faces are kept
        /// here, unlike in MakeUnDirected.
        /// </summary>
        public void MakeDirected() 
        {
            // check for necessity
            if (!this.mblnDirected)
            {
                // reset all reversals
                ClearAllReversals();

                // make node
                foreach(GmpNode Node in mobjNodeList) 												
                    Node.MakeDirected();

                // set directed
                mblnDirected = true;
            }
        }
        
        public void MakeUnDirected() 
        {
            // check for necessity
            if (mblnDirected)
            {
                // remove faces, if found
                RemoveFaces();

                // reset all reversals
                ClearAllReversals();
            
                // make node
                foreach (GmpNode Node in mobjNodeList) 												
                    Node.MakeUnDirected();

                // set undirected
                mblnDirected = false;
            }
        }

        /// <summary>
        /// The pair must run between the same two nodes in opposite directions and must be two
        /// distinct edges. The old partners of both edges are unpaired first, so no edge is ever
        /// left pointing at a partner that no longer points back.
        /// </summary>
        public void SetReversal(GmpEdge Edge, GmpEdge RevEdge)
        {
            // remove faces, if found
            RemoveFaces();

            // check for undirected
            if (!this.mblnDirected)
                throw new GmpException("Cannot set reversals in undirected graph");

            // check for valid reversal link
            if (Edge.Source.Equals(RevEdge.Target) && Edge.Target.Equals(RevEdge.Source) && !Edge.Equals(RevEdge))
            {
                // clear current reversal
                ClearReversal(Edge);
                ClearReversal(RevEdge);

                // set reversal of ACycNets
                Edge.Reversal = RevEdge;
                RevEdge.Reversal = Edge;
            }
            else
                throw new GmpException("Inconsistent reversal edges");
        }

        /// <summary>
        /// Clears both sides of a pair, so the partner never keeps a one-sided link.
        /// </summary>
        public void ClearReversal(GmpEdge Edge)
        {
            // remove faces, if found
            RemoveFaces();

            // clear reversals of ACycNets
            GmpEdge OpEdge = Edge.Reversal;
            if (OpEdge != null)
            {
                Edge.Reversal = null;
                OpEdge.Reversal = null;
            }
        }

        public void ClearReversals(GmpEdgeList EdgeList)
        {
            // clear reversals
            foreach (GmpEdge Edge in EdgeList)
                ClearReversal(Edge);
        }

        public void ClearAllReversals()
        {
            // clear reversals
            ClearReversals(mobjEdgeList);
        }  
      
        // Hiding
        public void HideEdge(GmpEdge Edge)
        {
            // hide edge, if contained in graph
            if (!this.mobjEdgeList.Contains(Edge))
                throw new GmpException("Cannot hide edge");

            // remove faces, if found
            RemoveFaces();

            // sever reversal
            ClearReversal(Edge);

            // remove edge from target node and source node            
            Edge.Source.RemoveEdge(Edge);
            Edge.Target.RemoveEdge(Edge);

            // remove edge from edgelist, add to hiddenedgelist
            mobjEdgeList.Remove(Edge);
            mobjHiddenEdgeList.AddLast(Edge);
        }

        public void HideEdges(GmpEdgeList EdgeList)
        {
            // hide edges
            foreach (GmpEdge Edge in EdgeList) HideEdge(Edge);
        }

        public bool IsHiddenEdge(GmpEdge Edge)
        {
            return mobjHiddenEdgeList.Contains(Edge);
        }

        /// <summary>
        /// An edge can come back only when both of its end nodes are visible. It is rejected in
        /// undirected mode if it is a self-loop, since the mode may have changed while it was
        /// hidden. Its reversal was severed on hiding and is not restored.
        /// </summary>
        public void RestoreEdge(GmpEdge Edge)
        {
            // restore edge, if contained in hidden edge list
            if (!IsHiddenEdge(Edge))
                throw new GmpException("Cannot restore edge");

            // dont restore edge if source or target nodes are hidden
            if (this.IsHiddenNode(Edge.Source) || this.IsHiddenNode(Edge.Target))
                throw new GmpException("Cannot restore edge");

            // check for not self-loops if graph is not directed
            if (!this.mblnDirected & Edge.IsSelfLoop)
                throw new GmpException("Cannot create self-loop in undirected graph");

            // remove faces, if found
            RemoveFaces();

            // add to opposite nodes
            if (mblnDirected)
            {
                Edge.Source.AddOutEdge(Edge);
                Edge.Target.AddInEdge(Edge);
            }
            else
            {
                Edge.Source.AddOutEdge(Edge);
                Edge.Target.AddOutEdge(Edge);
            }

            // get from hiddenedgelist, add to edgelist
            mobjEdgeList.AddLast(Edge);
            mobjHiddenEdgeList.Remove(Edge);
        }

        public void RestoreEdges(GmpEdgeList EdgeList)
        {
            // restore edges
            foreach (GmpEdge Edge in EdgeList) RestoreEdge(Edge);
        }

        /// <summary>
        /// RestoreEdge shrinks the hidden list. If it throws for an edge with a hidden end node,
        /// that edge stays first and the loop stops at the exception.
        /// </summary>
        public void RestoreAllEdges()
        {
            // restore all edges
            while (mobjHiddenEdgeList.Count > 0)
                RestoreEdge(mobjHiddenEdgeList.First);
        }

        
        // Face operations
        
        // Initialise facedata
        public void ComputeFaces()
        {
            // check if we already have face data
            if (mblnFaceData) return;

            // check if proper map
            if (!MMaps.IsMap(this))
                throw new GmpException("Graph is not a map");

            // for each source edge of graph
            foreach (GmpEdge Edge in mobjEdgeList)
            {
                // create new face if first edge is not on a face
                if (Edge.AdjFace == null)
                    CreateFace(Edge);
            }

            // set facedata flag
            mblnFaceData = true;
        }

        // Private - create face from object
        private GmpFace CreateFace(GmpEdge objFirstEdge)
        {
            // increment current face index
            mlngFaceIndex++;

            // create face with id                        
            GmpFace objFace = new GmpFace(objFirstEdge);

            // add face to facelist
            mobjFaceList.AddLast(objFace);

            // return value
            return objFace;
        }

        // Private - create face from object with data
        private GmpFace CreateFace(GmpEdge objFirstEdge, object FaceData)
        {
            // create face
            GmpFace objFace = CreateFace(objFirstEdge);

            // store facedata data in facemap
            mobjFaceMap[objFace] = FaceData;

            // return value
            return objFace;
        }

        // Remove facedata
        private void RemoveFaces()
        {
            // dont do anything if we dont have face data
            if (!this.mblnFaceData) return;
            // While SplitMapEdge or SplitFace holds the lock, every nested mutator returns here
            // and the face data survives, so those methods must repair the faces themselves.
            if (this.mblnFaceLock) return;

            // clear all facemaps
            this.mobjFaceMap.Clear();

            // clear all facelists
            this.mobjFaceList.Clear();

            // unset facedata flag
            this.mblnFaceData = false;
        }

        // Split Face at Edge1 and Edge2, maintaining traversal order.                
        public GmpEdge SplitFace(GmpEdge Edge1, GmpEdge Edge2)
        {
            // Check if edges x1 and x2 are members of the same face cycle.
            if (!(SameFaceCycle(Edge1, Edge2)))
                throw new GmpException("Invalid split edges");

            // lock facedata
            mblnFaceLock = mblnFaceData;

            // Create new edge y1 between source node of edge2, after edge1, and on face of edge1
            GmpEdge Edge3 = CreateEdge2(Edge1, Edge2.Source, GmpListPos.After);

            // Create new edge y2 between source node of edge1, after edge2, and on face of edge2
            GmpEdge Edge4 = CreateEdge2(Edge2, Edge1.Source, GmpListPos.After);

            // Link edges y1 and y2 as reverse edges
            SetReversal(Edge3, Edge4);

            // update facedata
            if (mblnFaceData)
            {
                // Link face of x1-to-x2-path to edge y2 and face of x2-to-x1-path to face.
                Edge1.AdjFace.Initialise(Edge4);

                // Create new face and link to new edge y1
                CreateFace(Edge3);
            }

            // unlock facedata
            mblnFaceLock = false;

            // return value
            return Edge3;
        }

        /// <summary>
        /// With face data, two edges lie on the same cycle when they share a face. Without it, the
        /// method walks FaceCycleSucc from objEdge1 until it either meets objEdge2 or comes back to
        /// the start. The walk ends only if the successor chain returns to objEdge1.
        /// </summary>
        private bool SameFaceCycle(GmpEdge objEdge1, GmpEdge objEdge2)
        {
            bool blnValue = false;

            if (mblnFaceData)
                // uses precomputed faces                
                blnValue = objEdge1.AdjFace.Equals(objEdge2.AdjFace);
            else
            {
                // undirected search
                GmpEdge objEdge = objEdge1;
                // do/while is used so that objEdge1 itself is tested before the stop condition is
                // checked, which covers Edge1 equal to Edge2.
                do
                {
                    if (objEdge.Equals(objEdge2))
                    {
                        blnValue = true;
                        break;
                    }
                    objEdge = objEdge.FaceCycleSucc;
                } while (!objEdge.Equals(objEdge1));
            }

            return blnValue;
        }

        /// <summary>
        /// Setting and then clearing the lock has no effect here. The method always throws.
        /// </summary>
        public GmpFace JoinFaces(GmpEdge Edge)
        {
            // lock facedata
            this.mblnFaceLock = mblnFaceData;

            // unlock facedata
            this.mblnFaceLock = false;

            // not supported
            throw new GmpException("Not Implemented");
        }

        #endregion
    }
}
