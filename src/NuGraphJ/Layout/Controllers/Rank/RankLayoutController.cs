/*
 * Lays out a graph in ranks, one connected component at a time, then places the finished
 * components relative to each other. InternalCompute labels every vertex with a component index,
 * builds an undirected graph per component, and turns each into a directed graph according to the
 * configured root selection. It then runs a rank layout on each directed graph, all writing into
 * the shared VisitedLayout. Finally, the component layout algorithm uses the same
 * vertex-to-component map to arrange the components, and the Y axis is flipped if the base class
 * requires it.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraphJ.Layout.Algorithms;
using i2.Notebook.NuGraphJ.Layout.Enums;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Component;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.Connectivity;
using i2.Notebook.NuGraphJ.Graphs.Representations.Factories;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;

using i2.Notebook.NuGraphJ.Layout.Algorithms.Rank;
using i2.Notebook.NuGraphJ.Layout.Controllers.Component;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Rank
{
  public class RankLayoutController<TGraph, TVertex, TEdge> :
    LayoutController<TGraph, TVertex, TEdge>
    where TGraph : IVertexListGraph<TVertex, TEdge>,
        IEdgeListGraph<TVertex, TEdge>,
        IUndirectedAdjacencyListGraph<TVertex, TEdge>
    where TVertex : class
    where TEdge : IEdge<TVertex>
  {
    private RankLayoutSettings mRankLayoutSettings;
    private ComponentLayoutSettings mComponentLayoutSettings;

    public RankLayoutController(TGraph visitedGraph, Layout<TVertex,TEdge>
        visitedLayout, IComparer<TVertex> vertexComparer,
        List<TVertex> selectedVertices, List<TEdge> selectedEdges,
        RankLayoutSettings rankLayoutSettings,
        ComponentLayoutSettings componentLayoutSettings,
        NgCancellationToken cancelToken) : 
        base(visitedGraph, visitedLayout, vertexComparer,
            selectedVertices, selectedEdges, cancelToken)
		{
      // The copy constructor copies all five rank values, so later edits to the caller's settings
      // object do not reach a layout already set up here.
      mRankLayoutSettings = new RankLayoutSettings(rankLayoutSettings);
      mComponentLayoutSettings = new ComponentLayoutSettings(componentLayoutSettings);
    }

    /// <summary>
    /// The component map is computed first because both later steps need it. The component layout
    /// runs last, after every component's rank layout has written its positions into VisitedLayout.
    /// </summary>
    protected override void InternalCompute()
		{
      int componentCount;
      Dictionary<TVertex, int> componentMap = FindConnectedComponents(out componentCount);
      DoRankLayout(componentMap, componentCount);
      DoComponentLayout(componentMap, componentCount);
    }

    /// <summary>
    /// Fills a map from each vertex to its component index and reports how many components were
    /// found. DoRankLayout relies on these indices running from 0 to componentCount - 1.
    /// </summary>
    private Dictionary<TVertex, int> FindConnectedComponents(out int componentCount)
		{
      Dictionary<TVertex, int> componentMap =
          new Dictionary<TVertex, int>(VisitedGraph.VertexCount);
      ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge> compAlg =
          new ConnectedComponentsAlgorithm<TGraph, TVertex, TEdge>(
          VisitedGraph, componentMap, GetCancellationToken());
      compAlg.Compute();
      componentCount = compAlg.ComponentCount;
      return componentMap;      
    }

    /// <summary>
    /// Each component gets its own RankLayoutAlgorithm over a directed copy of the component. The
    /// vertex and edge selections are narrowed to component i, so root choice only sees selections
    /// inside that component.
    /// </summary>
    private void DoRankLayout(Dictionary<TVertex, int> componentMap, int componentCount)
		{
      List<UGraph<TVertex, TEdge>> componentList =
                          BuildComponentList(componentMap, componentCount);
      for (int i = 0; i < componentCount; i++)
			{
        UGraph<TVertex, TEdge> comp = componentList[i];
        List<TVertex> selectedVertices = GetComponentVertexSelection(i, componentMap);
        List<TEdge> selectedEdges = GetComponentEdgeSelection(i, componentMap);
        DGraph<TVertex, TEdge> directedComponent = 
            BuildDirectedComponentGraph(comp, selectedVertices, selectedEdges);
                
        RankLayoutAlgorithm<DGraph<TVertex,TEdge>,TVertex,TEdge> rankAlg =
            new RankLayoutAlgorithm<DGraph<TVertex,TEdge>,TVertex,TEdge>(
            directedComponent, VisitedLayout, VertexComparer, GetCancellationToken());
        rankAlg.LayerJustification = mRankLayoutSettings.LayerJustification;
        rankAlg.LayerSeparation = mRankLayoutSettings.LayerSeparation;
        rankAlg.VertexSeparation = mRankLayoutSettings.VertexSeparation;
        rankAlg.LayoutOrientation = mRankLayoutSettings.LayoutOrientation;
        rankAlg.Compute();
      }
    }
			
		/// <summary>
		/// DoRankLayout uses position i in this list as the graph for component index i, so list
		/// order must match the indices in componentMap.
		/// </summary>
		private List<UGraph<TVertex, TEdge>> BuildComponentList(
        Dictionary<TVertex, int> componentMap, int componentCount)
		{
      UGraphFactory<TVertex, TEdge> factory =
          new UGraphFactory<TVertex, TEdge>();
      List<UGraph<TVertex, TEdge>> componentList =
          AlgorithmUtilities.ConnectedComponents(VisitedGraph, componentMap, factory);
      return componentList;
    }

    private void DoComponentLayout(Dictionary<TVertex, int> componentMap, int componentCount)
    {
      ComponentLayoutAlgorithm<TGraph, TVertex, TEdge> compLayoutAlg =
          new ComponentLayoutAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph,
          VisitedLayout, componentMap, null,
          VertexComparer, GetCancellationToken());
      compLayoutAlg.AspectRatio = mComponentLayoutSettings.AspectRatio;
      compLayoutAlg.ComponentSeparation = mComponentLayoutSettings.ComponentSeparation;
      compLayoutAlg.Origin = mComponentLayoutSettings.Origin;
      compLayoutAlg.SingleRow = mComponentLayoutSettings.SingleRow;
      compLayoutAlg.OrderByHeight = mComponentLayoutSettings.OrderByHeight;
      compLayoutAlg.SubRowPacking = mComponentLayoutSettings.SubRowPacking;
      compLayoutAlg.SingletonLayout = mComponentLayoutSettings.SingletonLayout;
      compLayoutAlg.Compute();

      // Inversion comes after the component layout so that it applies to the final, combined
      // coordinates.
      if (VerticalInversionRequired)
			{
        VisitedLayout.InvertY();
      }
    }

    /// <summary>
    /// Picks how edge directions are derived for the rank algorithm. Any RootSelection value other
    /// than the three handled cases leaves result null, and null is returned.
    /// </summary>
    private DGraph<TVertex, TEdge> BuildDirectedComponentGraph(UGraph<TVertex,
        TEdge> comp, List<TVertex> selectedVertices, List<TEdge> selectedEdges)
		{
      DGraph<TVertex, TEdge> result = null;
      switch (mRankLayoutSettings.RootSelection)
			{
        case RootSelectionEnum.Automatic:
          result = DoRootAutomatic(comp);
          break;
        case RootSelectionEnum.Selection:
          result = DoRootSelection(comp, selectedVertices);
          break;
        case RootSelectionEnum.Implicit:
          result = DoRootImplicit(comp, selectedEdges);
          break;
      }
      return result;
    }

    /// <summary>
    /// Every vertex that shares the highest undirected degree becomes a root, in enumeration order.
    /// For example, degrees A=3, B=1, C=3 give roots [A, C]. Because maxDegree starts at -1, even a
    /// single isolated vertex with degree 0 becomes a root.
    /// </summary>
    private DGraph<TVertex, TEdge> DoRootAutomatic(UGraph<TVertex, TEdge> comp)
		{
      List<TVertex> rootVertices = new List<TVertex>();
      int maxDegree = -1;
      foreach (TVertex v in comp.Vertices)
			{
        int degree = comp.UDegree(v);
        if (degree > maxDegree)
				{
          rootVertices.Clear();
          rootVertices.Add(v);
          maxDegree = degree;
        }
        else if (degree == maxDegree)
				{
          rootVertices.Add(v);
        }
      }
      DGraph<TVertex, TEdge> directedComponent = DoRootBFS(comp, rootVertices);
      return directedComponent;
    }

    private DGraph<TVertex, TEdge> DoRootSelection(UGraph<TVertex, TEdge> comp,
        List<TVertex> selectedVertices)
		{
      DGraph<TVertex, TEdge> directedComponent = null;
      // With nothing selected in this component, automatic root choice is used instead.
      if (selectedVertices.Count == 0)
			{
        directedComponent = DoRootAutomatic(comp);
      }
			else
			{
        directedComponent = DoRootBFS(comp, selectedVertices);
      }
      return directedComponent;
    }

    /// <summary>
    /// No search happens here; each edge keeps its stored Vertex1-to-Vertex2 direction, and only
    /// the selected edges are handed to ReverseEdges.
    /// </summary>
    private DGraph<TVertex, TEdge> DoRootImplicit(UGraph<TVertex, TEdge> g,
        List<TEdge> selectedEdges)
		{
      DGraph<TVertex, TEdge> directedComponent = MakeDGraph(g);
      directedComponent.ReverseEdges(selectedEdges);
      return directedComponent;
    }

    /// <summary>
    /// Numbers the vertices by breadth-first discovery, then points every edge from the lower
    /// number to the higher one. This numbering is a strict order on distinct vertices, so the
    /// directed edges between them cannot form a cycle.
    /// </summary>
    private DGraph<TVertex, TEdge> DoRootBFS(UGraph<TVertex, TEdge> comp,
        List<TVertex> rootVertices)
    {
      Dictionary<TVertex, int> order = NgCollectionUtilities.CreateDictionary<TVertex, int>(
          comp.Vertices, -1);
      int level = 0;
      NgQueue<TVertex> Q = new NgQueue<TVertex>();
      foreach (TVertex u in rootVertices)
			{
        // Roots get 1..k in list order. Counting from 1 keeps -1 free as the unvisited marker set
        // just above.
        level++;
        order[u] = level;
        Q.Enqueue(u);
      }
      while (Q.Count > 0)
      {
        TVertex u = Q.Dequeue();
        foreach (TEdge e in comp.UEdges(u))
        {
          TVertex v = comp.Opposite(e, u);
          // A vertex is numbered only on its first discovery, so each vertex enters the queue
          // once.
          if (order[v] == -1)
          {
            level++;
            order[v] = level;
            Q.Enqueue(v);
          }
        }
      }

      DGraph<TVertex, TEdge> directedComponent = MakeDGraph(comp);

      List<TEdge> reverseList = new List<TEdge>();
      foreach (TEdge e in directedComponent.Edges)
			{
        TVertex v1 = e.Vertex1;
        TVertex v2 = e.Vertex2;
        // Edges stored against the numbering are reversed. Example: with root A, an edge stored as
        // (B, A) has order B=2 > A=1, so it is reversed to run A to B.
        if (order[v1] > order[v2])
        {
          reverseList.Add(e);
        }
      }
      directedComponent.ReverseEdges(reverseList);

      return directedComponent;
    }

    /// <summary>
    /// All vertices are added before any edge, so both endpoints exist in the directed graph when
    /// each edge is added.
    /// </summary>
    private DGraph<TVertex, TEdge> MakeDGraph(UGraph<TVertex, TEdge> comp)
		{
      DGraph<TVertex, TEdge> directedComponent = new DGraph<TVertex,TEdge>();
      foreach (TVertex v in comp.Vertices)
      {
        directedComponent.AddVertex(v);
      }
      foreach (TVertex v in comp.Vertices)
      {
        foreach (TEdge e in comp.UEdges(v))
        {
          // UEdges reaches an edge from both of its endpoints. Adding it only when v is its
          // Vertex1, compared by reference, adds each edge once.
          if ((object)e.Vertex1 == (object)v)
          {
            directedComponent.AddEdge(e);
          }
        }
      }
      return directedComponent;
    }
  }
}
