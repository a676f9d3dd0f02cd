/*
 * Wraps exactly one inner graph, a BidirectionalGraph when created directed or an UndirectedGraph
 * otherwise, and forwards each call to it based on the readonly mIsDirected flag chosen in the
 * constructor. Members valid in both modes dispatch to whichever graph exists. Members that belong
 * to only one mode throw HybridGraphException in the other mode before touching the null field.
 * Single-item add and remove calls and ReverseEdge raise this class's events only after the inner
 * graph has made the change, and the batch methods loop through those single-item calls so each
 * success raises its own event. Predicate, clear and sort members call the inner graph directly
 * and raise no events.
 */
using System.Collections.Generic;

using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Exceptions;
using i2.Notebook.NuGraph.Concepts.Traversals;

namespace i2.Notebook.NuGraph.Representations
{
    /// <summary>
    /// 混合图类，同时支持有向图和无向图的所有操作
    /// </summary>
    /// <typeparam name="TVertex">顶点的类型</typeparam>
    /// <typeparam name="TEdge">边的类：它实现了IEdge接口</typeparam>
    public class HybridGraph<TVertex, TEdge> :
        IMutableGraph<TVertex, TEdge>,
        IMutableVertexListGraph<TVertex, TEdge>,
        IVertexMutableGraph<TVertex, TEdge>,
        ISortableVertexListGraph<TVertex, TEdge>,
        IMutableEdgeListGraph<TVertex, TEdge>,
        ISortableEdgeListGraph<TVertex, TEdge>,
        IMutableUndirectedAdjacencyListGraph<TVertex, TEdge>,
        ISortableUndirectedAdjacencyListGraph<TVertex, TEdge>,
        IMutableBidirectionalAdjacencyListGraph<TVertex, TEdge>,
        IMutableDirectedAdjacencyListGraph<TVertex, TEdge>,
        IMutableAdjacencyListGraph<TVertex, TEdge>,
        IEdgeMutableGraph<TVertex, TEdge>,
        ISortableBidirectionalAdjacencyListGraph<TVertex, TEdge>,
        ISortableDirectedAdjacencyListGraph<TVertex, TEdge>,
        ISortableAdjacencyListGraph<TVertex, TEdge>,
        IEdgeReversibleGraph<TVertex, TEdge>,
        IUndirectedVertexAndEdgeListGraph<TVertex, TEdge>,
        IUndirectedVertexListGraph<TVertex, TEdge>,
        IUndirectedAdjacencyListGraph<TVertex, TEdge>,
        IBidirectionalVertexAndEdgeListGraph<TVertex, TEdge>,
        IBidirectionalVertexListGraph<TVertex, TEdge>,
        IDirectedVertexAndEdgeListGraph<TVertex, TEdge>,
        IDirectedVertexListGraph<TVertex, TEdge>,
        IBidirectionalAdjacencyListGraph<TVertex, TEdge>,
        IDirectedAdjacencyListGraph<TVertex, TEdge>,
        IAdjacencyListGraph<TVertex, TEdge>,
        IVertexAndEdgeListGraph<TVertex, TEdge>,
        IVertexListGraph<TVertex, TEdge>,
        IEdgeListGraph<TVertex, TEdge>,
        IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /* 有向图状态的异常消息 */
        private const string DirectedStateException = "Invalid operation on a directed hybrid graph";

        /* 非有向图状态的异常消息 */
        private const string UndirectedStateException = "Invalid operation on an undirected hybrid graph";

        /* 指示是否是有向图 */
        private readonly bool mIsDirected;

        /* 有向图实例 */
        private readonly BidirectionalGraph<TVertex, TEdge> mDirectedGraph;

        /* 无向图实例 */
        private readonly UndirectedGraph<TVertex, TEdge> mUndirectedGraph;

        /* 初始化一个混合图 */
        public HybridGraph(bool directed, bool allowParallelEdges)
        {
            // The flag is readonly, so the mode chosen here holds for the object's whole lifetime
            // and every later dispatch depends on it.
            mIsDirected = directed;

            // Exactly one of the two inner graphs is created and the other field stays null, which
            // is why every member tests mIsDirected before using either field.
            if (mIsDirected)
            {
                // The first argument is always false here and cannot be set through this
                // constructor; only allowParallelEdges comes from the caller.
                mDirectedGraph = new BidirectionalGraph<TVertex, TEdge>(false, allowParallelEdges);
                mUndirectedGraph = null;
            }
            else
            {
                mDirectedGraph = null;
                // The undirected graph takes only the parallel-edge setting, so self-loop
                // permission is left to it and read back through AllowSelfLoops.
                mUndirectedGraph = new UndirectedGraph<TVertex, TEdge>(allowParallelEdges);
            }
        }

        #region IGraph成员

        /* 是否是有向图 */
        /// <summary>
        /// IGraph接口成员
        /// </summary>
        public bool IsDirected
        {
            // Reads the stored flag rather than testing which field is null; the two always agree
            // because both are set together in the constructor.
            get { return mIsDirected; }
        }

        /* 图是否允许自回路边 */
        /// <summary>
        /// IGraph接口成员
        /// </summary>
        public bool AllowSelfLoops
        {
            get
            {
                // Self-loop permission is not a constructor parameter, so the answer comes from
                // whichever inner graph was built.
                if (!mIsDirected) return mUndirectedGraph.AllowSelfLoops;
                return mDirectedGraph.AllowSelfLoops;
            }
        }

        /* 图是否允许平行边 */
        /// <summary>
        /// IGraph接口成员
        /// </summary>
        public bool AllowParallelEdges
        {
            get
            {
                if (!mIsDirected) return mUndirectedGraph.AllowParallelEdges;
                return mDirectedGraph.AllowParallelEdges;
            }
        }

        /* 返回边的起始顶点 */
        /// <summary>
        /// IGraph接口成员
        /// </summary>
        public TVertex Source(TEdge e)
        {
            // Both branches ask the inner graph, so on an undirected graph which end counts as the
            // source is whatever UndirectedGraph reports.
            if (!mIsDirected) return mUndirectedGraph.Source(e);
            return mDirectedGraph.Source(e);
        }

        /* 返回边的终止顶点 */
        /// <summary>
        /// IGraph接口成员
        /// </summary>
        public TVertex Target(TEdge e)
        {
            if (!mIsDirected) return mUndirectedGraph.Target(e);
            return mDirectedGraph.Target(e);
        }

        /* 返回另一端的对称顶点 */
        /// <summary>
        /// IGraph接口成员
        /// </summary>
        public TVertex Opposite(TEdge e, TVertex v)
        {
            // Unlike its neighbours, this member consults neither inner graph: it works only from
            // the edge and vertex given, so it does not depend on the edge belonging to this
            // graph.
            return GraphUtilities.Opposite(e, v);
        }

        /* 清空图 */
        /// <summary>
        /// IGraph接口成员
        /// </summary>
        public virtual void Clear()
        {
            // Clear raises no VertexRemoved or EdgeRemoved events, so listeners that mirror the
            // graph must reset themselves separately.
            if (mIsDirected) mDirectedGraph.Clear();
            else mUndirectedGraph.Clear();
        }

        #endregion

        #region IMutableVertexListGraph成员

        /* 顶点添加事件 */
        /// <summary>
        /// IMutableVertexListGraph接口成员
        /// </summary>
        public event VertexAction<TVertex> VertexAdded;

        /* 激发顶点添加事件 */
        /// <summary>
        /// IMutableVertexListGraph接口成员
        /// </summary>
        protected virtual void OnVertexAdded(TVertex v)
        {
            // Copying the delegate to a local first means that a handler unsubscribing on another
            // thread between the null check and the call cannot make the call hit null. Every On*
            // method below uses the same pattern.
            VertexAction<TVertex> temp = VertexAdded;
            if (temp != null) temp(v);
        }

        /* 在图中添加顶点 */
        /// <summary>
        /// IMutableVertexListGraph接口成员
        /// </summary>
        public virtual bool AddVertex(TVertex v)
        {
            // The event fires only when the inner graph returns true; a call whose inner add
            // returns false is invisible to listeners.
            bool b = mIsDirected ? mDirectedGraph.AddVertex(v) : mUndirectedGraph.AddVertex(v);
            if (b) OnVertexAdded(v);
            return b;
        }

        /* 在图中添加一组顶点 */
        /// <summary>
        /// IMutableVertexListGraph接口成员
        /// </summary>
        public int AddVertices(IEnumerable<TVertex> vertices)
        {
            // Each item goes through the virtual AddVertex, so overrides and the VertexAdded event
            // apply per item. The count is the number of true results: three vertices where the
            // inner add refuses one give 2 and two events. An empty sequence returns 0, and a null
            // sequence throws when foreach starts.
            int counter = 0;
            foreach (TVertex v in vertices)
            {
                if (AddVertex(v)) ++counter;
            }
            return counter;
        }

        #endregion

        #region IVertexMutableGraph成员

        /* 顶点移除事件 */
        /// <summary>
        /// IVertexMutableGraph接口成员
        /// </summary>
        public event VertexAction<TVertex> VertexRemoved;

        /* 激发顶点移除事件 */
        /// <summary>
        /// IVertexMutableGraph接口成员
        /// </summary>
        protected virtual void OnVertexRemoved(TVertex v)
        {
            // Raised only from RemoveVertex, after the inner removal returned true.
            VertexAction<TVertex> temp = VertexRemoved;
            if (temp != null) temp(v);
        }

        /* 从图中删除顶点 */
        /// <summary>
        /// IVertexMutableGraph接口成员
        /// </summary>
        public virtual bool RemoveVertex(TVertex v)
        {
            // As with AddVertex, the event fires only on a true result. Only the vertex itself is
            // announced; no EdgeRemoved event is raised here for any edges that leave with it.
            bool b = mIsDirected ? mDirectedGraph.RemoveVertex(v) : mUndirectedGraph.RemoveVertex(v);
            if (b) OnVertexRemoved(v);
            return b;
        }

        /* 从图中删除一组顶点 */
        /// <summary>
        /// IVertexMutableGraph接口成员
        /// </summary>
        public int RemoveVertices(IEnumerable<TVertex> vertices)
        {
            // Counts true results of the virtual RemoveVertex. For example, removing 1, 2 and 9
            // when the inner graph returns false for 9 gives 2 and raises two events.
            int counter = 0;
            foreach (TVertex v in vertices)
            {
                if (RemoveVertex(v)) ++counter;
            }
            return counter;
        }

        #endregion

        #region IMutableEdgeListGraph成员

        /* 边添加事件 */
        /// <summary>
        /// IMutableEdgeListGraph接口成员
        /// </summary>
        public event EdgeAction<TVertex, TEdge> EdgeAdded;

        /* 激发边添加事件 */
        /// <summary>
        /// IMutableEdgeListGraph接口成员
        /// </summary>
        protected virtual void OnEdgeAdded(TEdge e)
        {
            // Shared by both AddEdge overloads, so EdgeAdded covers directed and undirected adds
            // alike.
            EdgeAction<TVertex, TEdge> temp = EdgeAdded;
            if (temp != null) temp(e);
        }

        /* 在图中添加边 */
        /// <summary>
        /// IMutableEdgeListGraph接口成员
        /// </summary>
        public virtual bool AddEdge(TEdge e)
        {
            // Acceptance is decided entirely by the inner graph, and EdgeAdded fires only after it
            // returns true, so handlers run against the updated graph.
            bool b = mIsDirected ? mDirectedGraph.AddEdge(e) : mUndirectedGraph.AddEdge(e);
            if (b) OnEdgeAdded(e);
            return b;
        }

        /* 在图中添加一组边 */
        /// <summary>
        /// IMutableEdgeListGraph接口成员
        /// </summary>
        public int AddEdges(IEnumerable<TEdge> edges)
        {
            // Same counting rule as AddVertices. This calls the one-argument AddEdge, never the
            // AddEdge(e, reversed) overload, so it works in both modes.
            int counter = 0;
            foreach (TEdge e in edges)
            {
                if (AddEdge(e)) ++counter;
            }
            return counter;
        }

        #endregion

        #region IEdgeMutableGraph成员

        /* 边移除事件 */
        /// <summary>
        /// IEdgeMutableGraph接口成员
        /// </summary>
        public event EdgeAction<TVertex, TEdge> EdgeRemoved;

        /* 激发边移除事件 */
        /// <summary>
        /// IEdgeMutableGraph接口成员
        /// </summary>
        protected virtual void OnEdgeRemoved(TEdge e)
        {
            EdgeAction<TVertex, TEdge> temp = EdgeRemoved;
            if (temp != null) temp(e);
        }

        /* 从图中删除边 */
        /// <summary>
        /// IEdgeMutableGraph接口成员
        /// </summary>
        public virtual bool RemoveEdge(TEdge e)
        {
            // EdgeRemoved fires only on a true result from the inner graph; a false result raises
            // nothing.
            bool b = mIsDirected ? mDirectedGraph.RemoveEdge(e) : mUndirectedGraph.RemoveEdge(e);
            if (b) OnEdgeRemoved(e);
            return b;
        }

        /* 从图中删除一组边 */
        /// <summary>
        /// IEdgeMutableGraph接口成员
        /// </summary>
        public int RemoveEdges(IEnumerable<TEdge> edges)
        {
            // Counts only the edges whose RemoveEdge call returned true, so an empty sequence
            // returns 0.
            int counter = 0;
            foreach (TEdge e in edges)
            {
                if (RemoveEdge(e)) ++counter;
            }
            return counter;
        }

        #endregion

        #region IVertexListGraph成员

        /* 顶点的数量 */
        /// <summary>
        /// IVertexListGraph接口成员
        /// </summary>
        public int VertexCount
        {
            get
            {
                if (!mIsDirected) return mUndirectedGraph.VertexCount;
                return mDirectedGraph.VertexCount;
            }
        }

        /* 判断是否没有顶点 */
        /// <summary>
        /// IVertexListGraph接口成员
        /// </summary>
        public bool IsVerticesEmpty
        {
            get
            {
                if (!mIsDirected) return mUndirectedGraph.IsVerticesEmpty;
                return mDirectedGraph.IsVerticesEmpty;
            }
        }

        /* 获得顶点集(有序集) */
        /// <summary>
        /// IVertexListGraph接口成员
        /// </summary>
        public IEnumerable<TVertex> Vertices
        {
            get
            {
                if (!mIsDirected) return mUndirectedGraph.Vertices;
                return mDirectedGraph.Vertices;
            }
        }

        /* 判断是否包含顶点v */
        /// <summary>
        /// IVertexListGraph接口成员
        /// </summary>
        public bool ContainsVertex(TVertex v)
        {
            if (!mIsDirected) return mUndirectedGraph.ContainsVertex(v);
            return mDirectedGraph.ContainsVertex(v);
        }

        /* 根据测试结果移除顶点 */
        /// <summary>
        /// IVertexListGraph接口成员
        /// </summary>
        public int RemoveVertexIf(IVertexPredicate<TVertex> pred)
        {
            // Removes through the inner graph directly, so no VertexRemoved events are raised for
            // the vertices the predicate selects; only the returned count tells how many were
            // removed.
            if (!mIsDirected) return mUndirectedGraph.RemoveVertexIf(pred);
            return mDirectedGraph.RemoveVertexIf(pred);
        }

        /* 根据比较大小排出顶点 */
        /// <summary>
        /// IVertexListGraph接口成员
        /// </summary>
        public IEnumerable<TVertex> SortVertices(IComparer<TVertex> comp)
        {
            // Returns whatever sequence the inner graph produces for the comparer; the comparer is
            // passed through without any check here.
            if (!mIsDirected) return mUndirectedGraph.SortVertices(comp);
            return mDirectedGraph.SortVertices(comp);
        }

        #endregion

        #region IEdgeListGraph成员

        /* 边的数量 */
        /// <summary>
        /// IEdgeListGraph接口成员
        /// </summary>
        public int EdgeCount
        {
            get
            {
                if (!mIsDirected) return mUndirectedGraph.EdgeCount;
                return mDirectedGraph.EdgeCount;
            }
        }

        /* 是否没有边 */
        /// <summary>
        /// IEdgeListGraph接口成员
        /// </summary>
        public bool IsEdgesEmpty
        {
            get
            {
                if (!mIsDirected) return mUndirectedGraph.IsEdgesEmpty;
                return mDirectedGraph.IsEdgesEmpty;
            }
        }

        /* 获得边集(有序集) */
        /// <summary>
        /// IEdgeListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> Edges
        {
            get
            {
                if (!mIsDirected) return mUndirectedGraph.Edges;
                return mDirectedGraph.Edges;
            }
        }

        /* 判断是否包含边e */
        /// <summary>
        /// IEdgeListGraph接口成员
        /// </summary>
        public bool ContainsEdge(TEdge e)
        {
            if (!mIsDirected) return mUndirectedGraph.ContainsEdge(e);
            return mDirectedGraph.ContainsEdge(e);
        }

        /* 根据测试结果移除边 */
        /// <summary>
        /// IEdgeListGraph接口成员
        /// </summary>
        public int RemoveEdgeIf(IEdgePredicate<TVertex, TEdge> pred)
        {
            // Like RemoveVertexIf, this bypasses RemoveEdge, so EdgeRemoved is not raised for the
            // matched edges.
            if (!mIsDirected) return mUndirectedGraph.RemoveEdgeIf(pred);
            return mDirectedGraph.RemoveEdgeIf(pred);
        }

        /* 根据比较大小排出边 */
        /// <summary>
        /// IEdgeListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> SortEdges(IComparer<TEdge> comp)
        {
            if (!mIsDirected) return mUndirectedGraph.SortEdges(comp);
            return mDirectedGraph.SortEdges(comp);
        }

        #endregion

        #region IAdjacencyListGraph成员

        /* 顶点的度 */
        /// <summary>
        /// IAdjacencyListGraph接口成员
        /// </summary>
        public int AdjDegree(TVertex v)
        {
            // AdjDegree and the other Adj* members work in both modes, unlike UDegree, OutDegree
            // and Degree, which are each tied to one mode. Code that must handle either kind of
            // graph should use these.
            if (!mIsDirected) return mUndirectedGraph.AdjDegree(v);
            return mDirectedGraph.AdjDegree(v);
        }

        /* 判断是否没有邻接边 */
        /// <summary>
        /// IAdjacencyListGraph接口成员
        /// </summary>
        public bool IsAdjEdgesEmpty(TVertex v)
        {
            if (!mIsDirected) return mUndirectedGraph.IsAdjEdgesEmpty(v);
            return mDirectedGraph.IsAdjEdgesEmpty(v);
        }

        /* 获得邻接边集合 */
        /// <summary>
        /// IAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> AdjEdges(TVertex v)
        {
            if (!mIsDirected) return mUndirectedGraph.AdjEdges(v);
            return mDirectedGraph.AdjEdges(v);
        }

        /* 获得顶点u到顶点v的邻接边集合 */
        /// <summary>
        /// IAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> AdjEdges(TVertex u, TVertex v)
        {
            if (!mIsDirected) return mUndirectedGraph.AdjEdges(u, v);
            return mDirectedGraph.AdjEdges(u, v);
        }

        /* 清空顶点的邻接边列表 */
        /// <summary>
        /// IAdjacencyListGraph接口成员
        /// </summary>
        public void ClearAdjEdges(TVertex v)
        {
            // Clears through the inner graph without raising any EdgeRemoved events.
            if (mIsDirected) mDirectedGraph.ClearAdjEdges(v);
            else mUndirectedGraph.ClearAdjEdges(v);
        }

        /* 根据测试结果移除顶点的邻接边 */
        /// <summary>
        /// IAdjacencyListGraph接口成员
        /// </summary>
        public int RemoveAdjEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            // This also bypasses RemoveEdge, so matched edges raise no EdgeRemoved events; the
            // return value is the inner graph's count.
            if (!mIsDirected) return mUndirectedGraph.RemoveAdjEdgeIf(v, pred);
            return mDirectedGraph.RemoveAdjEdgeIf(v, pred);
        }

        /* 根据比较大小排出顶点的邻接边集合 */
        /// <summary>
        /// IAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> SortAdjEdges(TVertex v, IComparer<TEdge> comp)
        {
            if (!mIsDirected) return mUndirectedGraph.SortAdjEdges(v, comp);
            return mDirectedGraph.SortAdjEdges(v, comp);
        }

        #endregion

        #region IUndirectedAdjacencyListGraph成员

        /* 顶点的无向度 */
        /// <summary>
        /// IUndirectedAdjacencyListGraph接口成员
        /// </summary>
        public int UDegree(TVertex v)
        {
            // Every undirected-only member starts with this guard. On a directed graph it throws
            // HybridGraphException with DirectedStateException, naming the graph's actual state,
            // before the null mUndirectedGraph could be touched.
            if (mIsDirected) throw new HybridGraphException(DirectedStateException);
            return mUndirectedGraph.UDegree(v);
        }

        /* 判断是否没有无向邻接边 */
        /// <summary>
        /// IUndirectedAdjacencyListGraph接口成员
        /// </summary>
        public bool IsUEdgesEmpty(TVertex v)
        {
            if (mIsDirected) throw new HybridGraphException(DirectedStateException);
            return mUndirectedGraph.IsUEdgesEmpty(v);
        }

        /* 获得无向邻接边集合 */
        /// <summary>
        /// IUndirectedAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> UEdges(TVertex v)
        {
            if (mIsDirected) throw new HybridGraphException(DirectedStateException);
            return mUndirectedGraph.UEdges(v);
        }

        /* 获得u到v的无向邻接边集合 */
        /// <summary>
        /// IUndirectedAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> UEdges(TVertex u, TVertex v)
        {
            if (mIsDirected) throw new HybridGraphException(DirectedStateException);
            return mUndirectedGraph.UEdges(u, v);
        }

        /* 清空顶点的无向邻接边 */
        /// <summary>
        /// IUndirectedAdjacencyListGraph接口成员
        /// </summary>
        public void ClearUEdges(TVertex v)
        {
            if (mIsDirected) throw new HybridGraphException(DirectedStateException);
            // Clearing undirected adjacency raises no events.
            mUndirectedGraph.ClearUEdges(v);
        }

        /* 根据测试结果移除顶点的无向邻接边 */
        /// <summary>
        /// IUndirectedAdjacencyListGraph接口成员
        /// </summary>
        public int RemoveUEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            if (mIsDirected) throw new HybridGraphException(DirectedStateException);
            // Returns the inner graph's count and raises no EdgeRemoved events for the removed
            // edges.
            return mUndirectedGraph.RemoveUEdgeIf(v, pred);
        }

        /* 根据比较大小排出顶点的无向邻接边集合 */
        /// <summary>
        /// IUndirectedAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> SortUEdges(TVertex v, IComparer<TEdge> comp)
        {
            if (mIsDirected) throw new HybridGraphException(DirectedStateException);
            return mUndirectedGraph.SortUEdges(v, comp);
        }

        #endregion

        #region IDirectedAdjacencyListGraph成员

        /* 顶点的出度 */
        /// <summary>
        /// IDirectedAdjacencyListGraph接口成员
        /// </summary>
        public int OutDegree(TVertex v)
        {
            // Directed-only members mirror the guard above: an undirected graph throws
            // HybridGraphException with UndirectedStateException, because mDirectedGraph is null
            // in that mode.
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.OutDegree(v);
        }

        /* 判断是否没有出邻接边 */
        /// <summary>
        /// IDirectedAdjacencyListGraph接口成员
        /// </summary>
        public bool IsOutEdgesEmpty(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.IsOutEdgesEmpty(v);
        }

        /* 获得出邻接边集合 */
        /// <summary>
        /// IDirectedAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> OutEdges(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.OutEdges(v);
        }

        /* 获得顶点u到顶点v的出邻接边集合 */
        /// <summary>
        /// IDirectedAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> OutEdges(TVertex u, TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.OutEdges(u, v);
        }

        /* 在图中添加边 */
        /// <summary>
        /// IDirectedAdjacencyListGraph接口成员
        /// </summary>
        public virtual bool AddEdge(TEdge e, bool reversed)
        {
            // Unlike the one-argument AddEdge, this overload is refused on an undirected graph;
            // the reversed flag is passed to the inner graph unchanged.
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            bool b = mDirectedGraph.AddEdge(e, reversed);
            // Raises the same EdgeAdded event as AddEdge(e), so listeners cannot tell from the
            // event which overload was used.
            if (b) OnEdgeAdded(e);
            return b;
        }

        /* 清空顶点的出邻接边 */
        /// <summary>
        /// IDirectedAdjacencyListGraph接口成员
        /// </summary>
        public void ClearOutEdges(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            // No EdgeRemoved events are raised for the cleared out-edges.
            mDirectedGraph.ClearOutEdges(v);
        }

        /* 根据测试结果移除顶点的出邻接边 */
        /// <summary>
        /// IDirectedAdjacencyListGraph接口成员
        /// </summary>
        public int RemoveOutEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.RemoveOutEdgeIf(v, pred);
        }

        /* 根据比较大小排出顶点的出邻接边集合 */
        /// <summary>
        /// IDirectedAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> SortOutEdges(TVertex v, IComparer<TEdge> comp)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.SortOutEdges(v, comp);
        }

        #endregion

        #region IBidirectionalAdjacencyListGraph成员

        /* 顶点的度 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public int Degree(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            // Degree belongs to the bidirectional interface and works only on a directed graph
            // here, while AdjDegree gives a degree in either mode.
            return mDirectedGraph.Degree(v);
        }

        /* 顶点的入度 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public int InDegree(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.InDegree(v);
        }

        /* 判断是否没有入邻接边 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public bool IsInEdgesEmpty(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.IsInEdgesEmpty(v);
        }

        /* 获得入邻接边集合 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> InEdges(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.InEdges(v);
        }

        /* 获得顶点u到顶点v的入邻接边集合 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> InEdges(TVertex u, TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.InEdges(u, v);
        }

        /* 清空顶点的邻接边 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public void ClearEdges(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            // ClearEdges, ClearInEdges and RemoveInEdgeIf all act on the inner graph without
            // raising EdgeRemoved.
            mDirectedGraph.ClearEdges(v);
        }

        /* 清空顶点的入邻接边 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public void ClearInEdges(TVertex v)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            mDirectedGraph.ClearInEdges(v);
        }

        /* 根据测试结果移除顶点的入邻接边 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public int RemoveInEdgeIf(TVertex v, IEdgePredicate<TVertex, TEdge> pred)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.RemoveInEdgeIf(v, pred);
        }

        /* 根据比较大小排出顶点的入邻接边集合 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public IEnumerable<TEdge> SortInEdges(TVertex v, IComparer<TEdge> comp)
        {
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            return mDirectedGraph.SortInEdges(v, comp);
        }

        /* 反转一条边，该边要在图中存在 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public virtual void ReverseEdge(TEdge e)
        {
            // An undirected graph cannot reverse edges; the guard throws before the null directed
            // field is used.
            if (!mIsDirected) throw new HybridGraphException(UndirectedStateException);
            mDirectedGraph.ReverseEdge(e);
            // Raised unconditionally once the inner call returns. If the inner call throws, the
            // exception propagates and no event fires.
            OnEdgeReversed(e);
        }

        /* 边反转事件 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        public event EdgeAction<TVertex, TEdge> EdgeReversed;

        /* 激发边反转事件 */
        /// <summary>
        /// IBidirectionalAdjacencyListGraph接口成员
        /// </summary>
        protected virtual void OnEdgeReversed(TEdge e)
        {
            // Uses the same local-copy pattern as OnVertexAdded, so a concurrent unsubscribe
            // cannot cause a call on null.
            EdgeAction<TVertex, TEdge> temp = EdgeReversed;
            if (temp != null) temp(e);
        }

        #endregion
    }

}
