/*
 * Shared base for algorithms that build random graphs into a mutable graph. It holds the random
 * source, the vertex and edge factories, and the self-loop and parallel-edge settings. At
 * construction it checks that the target graph can hold what the settings allow. Subclasses create
 * vertices and edges through the factory helpers, and GenerateVertices adds a batch of new
 * vertices to the graph and returns them in creation order.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Exceptions;

using i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators
{
public abstract class GraphGeneratorAlgorithmBase<TGraph,TVertex,TEdge> : GraphAlgorithmBase<TGraph,TVertex,TEdge>
    where TGraph : IMutableGraph<TVertex,TEdge>
    where TEdge : IEdge<TVertex>
{
    readonly Random           mRandom;
    readonly VertexFactory<TVertex> mVertexFactory;
    readonly EdgeFactory<TVertex,TEdge>   mEdgeFactory;
    readonly bool             mAllowSelfLoops;
    readonly bool             mAllowParallelEdges;

    public Random Random
    {
      get { return mRandom; }
    }

    public VertexFactory<TVertex> VertexFactory
    {
        get { return mVertexFactory; }    
    }

    public EdgeFactory<TVertex,TEdge> EdgeFactory
    {
        get { return mEdgeFactory; }
    }

    public bool AllowSelfLoops
    {
        get { return mAllowSelfLoops; }
    }

    public bool AllowParallelEdges 
    {
        get { return mAllowParallelEdges; }
    }

    public bool DirectedGraph
    {
      // Read from the graph on each call rather than stored.
      get { return VisitedGraph.IsDirected; }
    }

    protected GraphGeneratorAlgorithmBase(TGraph visitedGraph, bool allowSelfLoops, bool allowParallelEdges,
                                          VertexFactory<TVertex> vertexFactory, EdgeFactory<TVertex,TEdge> edgeFactory,
                                          Random random, NgCancellationToken cancelToken) : base(visitedGraph, cancelToken)
    {
        if (vertexFactory == null)
        {
            throw new ArgumentNullException("vertexFactory");
        }

        if (edgeFactory == null)
        {
            throw new ArgumentNullException("edgeFactory");
        }

        // Only a request for self-loops is checked against the graph; asking for none works on any
        // graph. The parallel-edge check below follows the same rule.
        if (allowSelfLoops && !visitedGraph.AllowSelfLoops)
        {
            throw new InvalidGraphTypeException("Graph type does not support self-loops");
        }

        if (allowParallelEdges && !visitedGraph.AllowParallelEdges)
        {
            throw new InvalidGraphTypeException("Graph type does not support parallel edges");
        }

        mRandom = random;
        mAllowSelfLoops = allowSelfLoops;
        mAllowParallelEdges = allowParallelEdges;
        mVertexFactory = vertexFactory;
        mEdgeFactory = edgeFactory;
    }

    protected TVertex CreateVertex()
    {
        return VertexFactory();
    }

    protected TEdge CreateEdge(TVertex v1, TVertex v2)
    {
        return EdgeFactory(v1, v2);
    }

    /// <summary>
    /// Creates n vertices, adding each to the graph as it is made. An n of 0 returns an empty list,
    /// and a negative n makes the List constructor throw ArgumentOutOfRangeException before any
    /// vertex is added.
    /// </summary>
    protected List<TVertex> GenerateVertices(int n)
    {
      List<TVertex> retval = new List<TVertex>(n);
      for( int i=0; i < n; i++ )
      {
        TVertex v = CreateVertex();
        VisitedGraph.AddVertex(v);
        retval.Add(v);
      }
      return retval;
    }
}
}
