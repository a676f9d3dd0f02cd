/*
 * Finds the biconnected blocks of an undirected graph by running a depth-first search and reacting
 * to its events. Each DFS tree start, vertex discovery, tree edge, back edge and vertex finish
 * calls back into this class. Discovery assigns DFS and low numbers. Tree and back edges are
 * pushed onto an edge stack and record parent edges, and back edges lower the low number of their
 * source. After the search, vertices still unassigned take the block of an incident edge, and
 * self-loops, held aside during the search, are attached last.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Search;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity
{
/// <summary>
/// <para>The <see cref="BiconnectedComponentsAlgorithm{TGraph,TVertex,TEdge}"/> computes the biconnected connected components
/// of an undirected graph.  The components are numbered from 0 to <see cref="ComponentCount"/> - 1.</para>
/// <para>An edge or vertex belongs to at most one component.  A vertex might not belong to any component.</para>
/// </summary>
/// <typeparam name="TGraph">The type of the graph.</typeparam>
/// <typeparam name="TVertex">The type of the vertices.</typeparam>
/// <typeparam name="TEdge">The type of the edges.</typeparam>
public sealed partial class BiconnectedComponentsAlgorithm<TGraph, TVertex, TEdge> : RootedAlgorithmBase<TGraph, TVertex, TEdge>,
                                                                             IConnectedComponentAlgorithm<TGraph, TVertex, TEdge>
    where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
{
    #region Private Fields

    /// <summary>
    /// Number of DFS trees started so far; each tree counts as one connected component.
    /// </summary>
    private int mConnectedComponentCount;
    /// <summary>
    /// Null unless a caller sets ConnectedComponents; when set, each discovered vertex is mapped to
    /// its tree's number, starting at 1.
    /// </summary>
    private IDictionary<TVertex, int> mConnectedComponents;
    private int mComponentCount;
    /// <summary>
    /// Both result dictionaries come from the caller and are cleared at the start of each
    /// computation, so anything they held before is lost.
    /// </summary>
    private readonly IDictionary<TEdge, int> mEdgeComponents;
    /// <summary>
    /// An entry of -2 marks a vertex that has not yet been given a block.
    /// </summary>
    private readonly IDictionary<TVertex, int> mVertexComponents;

    /// <summary>
    /// Running discovery counter; the first discovered vertex gets 1.
    /// </summary>
    private int                      mDfsIndex;
    /// <summary>
    /// Low number: the smallest DFS number reachable from the vertex through a back edge, starting
    /// at the vertex's own DFS number.
    /// </summary>
    private Dictionary<TVertex, int> mLowNum;
    private Dictionary<TVertex, int> mDfsNum;
    /// <summary>
    /// Edge by which each vertex was reached; default(TEdge) marks a tree root.
    /// </summary>
    private Dictionary<TVertex, TEdge> mParentEdge;
    private NgStack<TEdge> mEdgeStack;
    /// <summary>
    /// Reset to zero whenever a new DFS tree starts.
    /// </summary>
    private int mRootChildCount;
    /// <summary>
    /// Self-loops seen during the search, kept apart so they can be given a block after all other
    /// edges have one.
    /// </summary>
    private List<TEdge> mSelfLoops;

    /// <summary>
    /// The callbacks are created once and kept, so the same instances registered with the search
    /// are the ones unregistered afterwards.
    /// </summary>
    private readonly VertexAction<TVertex> mStartVertexAction;
    private readonly VertexAction<TVertex> mDiscoverVertexAction;
    private readonly VertexEdgeAction<TVertex,TEdge> mTreeEdgeAction;
    private readonly VertexEdgeAction<TVertex,TEdge> mBackEdgeAction;
    private readonly VertexAction<TVertex> mFinishVertexAction;

    #endregion Private Fields

    #region Constructors

    /// <summary>
    /// <para>Construct a new <see cref="BiconnectedComponentsAlgorithm{TGraph,TVertex,TEdge}"/></para>
    /// </summary>
    /// <param name="g">The undirected graph to be analyzed.</param>
    public BiconnectedComponentsAlgorithm(TGraph g)
        : this(g, new Dictionary<TEdge, int>(), new Dictionary<TVertex, int>())
    {
    }

    public BiconnectedComponentsAlgorithm(TGraph g, IDictionary<TEdge, int> edgeComponents) :
        this(g, edgeComponents, new Dictionary<TVertex, int>())
    {
    }
    
    public BiconnectedComponentsAlgorithm(TGraph g, IDictionary<TEdge, int> edgeComponents,
                                          IDictionary<TVertex, int> vertexComponents)
        : this(g, edgeComponents, vertexComponents, NgCancellationToken.None)
    {
    }

    public BiconnectedComponentsAlgorithm(TGraph g, IDictionary<TEdge, int> edgeComponents,
                                          IDictionary<TVertex, int> vertexComponents, 
                                          NgCancellationToken cancelToken)
        : base(g, cancelToken)
    {
        // Null result dictionaries are rejected before any state is set.
        if (edgeComponents == null)
        {
            throw new ArgumentNullException("edgeComponents");
        }
        if (vertexComponents == null)
        {
            throw new ArgumentNullException("vertexComponents");
        }
        mComponentCount = 0;
        mEdgeComponents = edgeComponents;
        mVertexComponents = vertexComponents;

        mConnectedComponentCount = 0;
        // Connected-component numbering stays off until a dictionary is assigned through
        // ConnectedComponents.
        mConnectedComponents     = null;

        mStartVertexAction    = StartVertex;
        mDiscoverVertexAction = DiscoverVertex;
        mTreeEdgeAction       = TreeEdge;
        mBackEdgeAction       = BackEdge;
        mFinishVertexAction   = FinishVertex;
    }

    #endregion Constructors

    #region IConnectedComponentAlgorithm<TGraph,TVertex,TEdge> Members

    #region Public Properties

    /// <summary>
    /// Reset to 0 at the start of each computation.
    /// </summary>
    public int ComponentCount
    {
        get
        {
            return mComponentCount;
        }
    }

    public IDictionary<TEdge, int> EdgeComponents
    {
        get
        {
            return mEdgeComponents;
        }
    }

    public IDictionary<TVertex, int> VertexComponents
    {
        get
        {
            return mVertexComponents;
        }
    }

    /// <summary>
    /// Alias for VertexComponents, so vertex-based callers see the block numbers.
    /// </summary>
    public IDictionary<TVertex, int> Components
    {
        get
        {
            return VertexComponents;
        }
    }

    #endregion Public Properties

    #region Private Properties
    public int ConnectedComponentCount
    {
      get
      {
        return mConnectedComponentCount;
      }
    }

    /// <summary>
    /// Setting a dictionary here before computing turns on per-tree connected-component numbering;
    /// each run clears it rather than replacing it.
    /// </summary>
    public IDictionary<TVertex, int> ConnectedComponents
    {
      get
      {
        return mConnectedComponents;
      }
      set
      {
        mConnectedComponents = value;
      }
    }
    #endregion Private Properties

    #endregion IConnectedComponentAlgorithm<TGraph,TVertex,TEdge> Members

    #region Private Methods

    protected override void InternalCompute()
    {
        // An empty graph only resets the counts and dictionaries, then returns.
        if (VisitedGraph.VertexCount == 0)
        {
          mComponentCount = 0;
          mEdgeComponents.Clear();
          mVertexComponents.Clear();
          mConnectedComponentCount = 0;
          if (mConnectedComponents != null) {
              mConnectedComponents.Clear();
          }
          return;
        }
        TVertex root;
        // A chosen root is used when one is set; otherwise the graph's first vertex starts the
        // search.
        if (!TryGetRootVertex(out root))
        {
            root = VisitedGraph.FirstVertex();
        }

        mComponentCount = 0;
        mEdgeComponents.Clear();
        mVertexComponents.Clear();
        // Every vertex starts at -2, so the pass after the search can tell which vertices no edge
        // assignment has reached.
        foreach (TVertex v in VisitedGraph.Vertices)
        {
            mVertexComponents[v] = -2;
        }
        mConnectedComponentCount = 0;
        if (mConnectedComponents != null) {
            mConnectedComponents.Clear();
        }        
        // The per-run search state is rebuilt here, so a second Compute call starts from empty
        // tables.
        mDfsIndex = 0;
        mLowNum = new Dictionary<TVertex, int>();
        mDfsNum = new Dictionary<TVertex, int>();
        mParentEdge = new Dictionary<TVertex, TEdge>();
        mEdgeStack = new NgStack<TEdge>();
        mSelfLoops = new List<TEdge>();

        DepthFirstSearchAlgorithm<TGraph,TVertex,TEdge> algorithm = null;
        try
        {
          algorithm = new DepthFirstSearchAlgorithm<TGraph,TVertex,TEdge>(VisitedGraph);
          // The observers must be attached before Compute, because the search reports its events
          // only to registered callbacks.
          algorithm.AddStartVertexObserver(mStartVertexAction);
          algorithm.AddDiscoverVertexObserver(mDiscoverVertexAction);
          algorithm.AddTreeEdgeObserver(mTreeEdgeAction);
          algorithm.AddBackEdgeObserver(mBackEdgeAction);
          algorithm.AddFinishVertexObserver(mFinishVertexAction);
          algorithm.Compute(root);
        }
        finally
        {
          // Being in the finally block, this detaches the callbacks even when the search throws or
          // is cancelled.
          algorithm.RemoveStartVertexObserver(mStartVertexAction);
          algorithm.RemoveDiscoverVertexObserver(mDiscoverVertexAction);
          algorithm.RemoveTreeEdgeObserver(mTreeEdgeAction);
          algorithm.RemoveBackEdgeObserver(mBackEdgeAction);
          algorithm.RemoveFinishVertexObserver(mFinishVertexAction);
        }
        //assign vertices that have not been assigned to a component
        foreach(KeyValuePair<TEdge,int> edgeComponent in mEdgeComponents)
        {
          // A vertex still at -2 takes the block of the first edge in dictionary order that
          // touches it; a vertex with no edge in mEdgeComponents keeps -2.
          TEdge edge = edgeComponent.Key;
          int component = edgeComponent.Value;
          TVertex source = VisitedGraph.Source(edge);
          if (mVertexComponents[source]==-2) {
            mVertexComponents[source] = component;
          }
          TVertex target = VisitedGraph.Target(edge);
          if (mVertexComponents[target]==-2) {
            mVertexComponents[target] = component;
          }
        }
        // Runs last because it reads vertex and non-loop edge block numbers, which are complete
        // only at this point.
        AssignSelfLoopsToBlocks();
    }

    /// <summary>
    /// Returns the vertex across the parent edge, or default(TVertex) for a tree root. u must
    /// already have been reached by the search, or the dictionary lookup throws.
    /// </summary>
    private TVertex ParentVertex(TVertex u)
    {
        TVertex retval = default(TVertex);
        TEdge parentEdge = mParentEdge[u];
        if (!EqualityComparer<TEdge>.Default.Equals(parentEdge, default(TEdge)))
        {
            retval = GraphUtilities.Opposite(parentEdge, u);
        }
        return retval;
    }

    /// <summary>
    /// True exactly when u was entered as the start of a DFS tree, since only StartVertex stores
    /// default(TEdge) as a parent edge.
    /// </summary>
    private bool IsRoot(TVertex u)
    {
        TEdge parentEdge = mParentEdge[u];
        return EqualityComparer<TEdge>.Default.Equals(parentEdge, default(TEdge));
    }

    private void StartVertex(TVertex u)
    {
        // The root has no parent edge; default(TEdge) is the marker that IsRoot and ParentVertex
        // test for.
        mParentEdge[u] = default(TEdge);
        mRootChildCount = 0;
      //the current tree becomes a connected component
      ++mConnectedComponentCount;
    }

    private void DiscoverVertex(TVertex u)
    {
        // The pre-increment gives 1 to the first vertex. The low number starts equal to the DFS
        // number and can only fall, in BackEdge.
        mDfsNum[u] = ++mDfsIndex;
        mLowNum[u] = mDfsNum[u];
        if (mConnectedComponents != null)
        {
          mConnectedComponents[u] = mConnectedComponentCount;
        }
    }

    private void TreeEdge(TVertex s, TEdge e)
    {
        // s is the vertex being explored, so t is the newly reached child, and e becomes its
        // parent edge.
        TVertex t = GraphUtilities.Opposite(e, s);
        mEdgeStack.Push(e);
        mParentEdge[t] = e;
    }

    private void BackEdge(TVertex s, TEdge e)
    {
        TVertex t = GraphUtilities.Opposite(e, s);
        //self-loops are a trivial component by themselves
        //they should be assigned in LC time, so we add them
        //to a separate list
        if (s.Equals(t))
        {
            mSelfLoops.Add(e);
            return;
        }

        // In an undirected graph the tree edge to the parent is reported again as a back edge, and
        // skipping it keeps the low number from dropping to the parent's own number. Only that
        // exact edge is skipped. For example, if s is numbered 5 and its parent 4, low[s] stays 5
        // unless another edge reaches lower; a second, parallel edge to the parent would set it to
        // 4.
        if (e.Equals(mParentEdge[s])) return;
        mEdgeStack.Push(e);

        // Example: if s has DFS number 5 and low 5, and t was discovered as 2, low[s] becomes 2.
        mLowNum[s] = Math.Min(mLowNum[s], mDfsNum[t]);
    }

    private void AssignSelfLoopsToBlocks()
    {
        // Assign self loops to the component of an adjacent non-loop
        // edge. There must be at least one, since self-loops do not form
        // biconnected componenets, by themselves.
        foreach (TEdge e in mSelfLoops)
        {
            // Both ends of a loop are the same vertex, so Vertex1 stands for it.
            TVertex u = e.Vertex1;
            // any adjacent edge will do
            int component = mVertexComponents[u];
            // Only a vertex whose entry is -1 looks up a block through its edges; any other entry,
            // including -2, is copied to the loop unchanged.
            if (component == -1)
            {
              // The block of the first non-loop incident edge is used; if u has no such edge,
              // component stays -1.
              foreach (TEdge adjEdge in VisitedGraph.UEdges(u).GetNonLoops<TVertex, TEdge>())
              {
                  component = mEdgeComponents[adjEdge];
                  break;
              }
            }
            mEdgeComponents[e] = component;
        }
    }
    #endregion Private Methods
}
}
