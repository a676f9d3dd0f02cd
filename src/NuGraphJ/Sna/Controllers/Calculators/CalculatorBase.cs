/*
 * Abstract base for SNA calculators. It keeps the component list and the optional edge length and
 * weight functions, and at construction it captures two figures from the whole visited graph: its
 * vertex count and its maximum edge length. Its helper methods scan every edge of the visited
 * graph to find the extremes of length and weight. The maximum connection weight sums the weights
 * of edges that share a vertex pair, using a key built from vertex IDs.
 */
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Computations;
using System;
using System.Collections.Generic;
namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators{
/// <summary>
/// Base class for SNA calculation.
/// </summary>
public abstract class CalculatorBase<TGraph
, TComp
, TVertex
, TEdge
> : GraphAlgorithmBase<TGraph
, TVertex
, TEdge
>
where TGraph : IVertexListGraph<TVertex
, TEdge
>
, IEdgeListGraph<TVertex
, TEdge
>
where TComp : IVertexListGraph<TVertex
, TEdge
>
, IEdgeListGraph<TVertex
, TEdge
>
where TVertex : class, INgIdentifiable
where TEdge : IEdge<TVertex
> {
	private IList<TComp> mComponentList;
	private Func<TEdge
, double
> mEdgeLength;
	private Func<TEdge
, double
> mEdgeWeight;
	/// <summary>
	/// Both fields are computed once in the constructor and are not refreshed if the graph changes
	/// later.
	/// </summary>
	private int mGlobalVertexCount;
	private double mGlobalMaxEdgeLength;

	/// <summary>
	/// Component list.
	/// </summary>
	public IList<TComp> ComponentList {
		get {
			return mComponentList;
		}
	}
	/// <summary>
	/// Edge length function.
	/// </summary>
	public Func<TEdge
, double
> EdgeLength {
		get {
			return mEdgeLength;
		}
	}
	/// <summary>
	/// Edge weight function.
	/// </summary>
	public Func<TEdge
, double
> EdgeWeight {
		get {
			return mEdgeWeight;
		}
	}
	/// <summary>
	/// Global vertex count.
	/// </summary>
	public int GlobalVertexCount {
		get {
			return mGlobalVertexCount;
		}
	}
	/// <summary>
	/// Global maximum edge length.
	/// </summary>
	public double GlobalMaxEdgeLength {
		get {
			return mGlobalMaxEdgeLength;
		}
	}

	protected CalculatorBase(TGraph visitedGraph
, IList<TComp> componentList
, Func<TEdge
, double
> edgeLength
, Func<TEdge
, double
> edgeWeight
, NgCancellationToken cancelToken) : base(visitedGraph
, cancelToken
) {
		mComponentList = componentList;
		mEdgeLength = edgeLength;
		mEdgeWeight = edgeWeight;
		mGlobalVertexCount = VisitedGraph
.VertexCount;
		// Depends on mEdgeLength, so the edge length function must be assigned before this call.
		mGlobalMaxEdgeLength = GetMaxEdgeLength();
	}

	/// <summary>
	/// Gets maximum value of edge length.
	/// </summary>
	public double GetMaxEdgeLength() {
		double maxLength
 = 1
;
		// With no length function every edge counts as length 1. Otherwise the maximum starts at
		// 0, so a graph with no edges gives 0; lengths 2, 5 and 3 give 5.
		if(mEdgeLength != null) {
			maxLength
 = 0
;
			double d
;
			TGraph g
 = VisitedGraph;
			foreach(
var e
 in g
.Edges) {
				d
 = mEdgeLength(e
);
				maxLength
 = Math.Max(d
, maxLength
);
			}
		}
		return maxLength
;
	}

	/// <summary>
	/// Gets minimum value of edge length.
	/// </summary>
	public double GetMinEdgeLength() {
		double minLength
 = 1
;
		if(mEdgeLength != null) {
			// With no edges, double.MaxValue is returned unchanged.
			minLength
 = double.MaxValue;
			double d
;
			TGraph g
 = VisitedGraph;
			foreach(
var e
 in g
.Edges) {
				d
 = mEdgeLength(e
);
				minLength
 = Math.Min(d
, minLength
);
			}
		}
		return minLength
;
	}

	/// <summary>
	/// Gets maximum value of edge weight.
	/// </summary>
	public double GetMaxEdgeWeight() {
		double maxWeight
 = 1
;
		// Same rule as for length: no function gives 1, and a graph with no edges gives 0.
		if(mEdgeWeight != null) {
			maxWeight
 = 0
;
			double d
;
			TGraph g
 = VisitedGraph;
			foreach(
var e
 in g
.Edges) {
				d
 = mEdgeWeight(e
);
				maxWeight
 = Math.Max(d
, maxWeight
);
			}
		}
		return maxWeight
;
	}

	/// <summary>
	/// Gets maximum value of connection weight.
	/// </summary>
	public double GetMaxConnectionWeight() {
		double maxConnWeight
 = 0
;
		Dictionary<string
, double> connWeights
;
		string key
;
		double d
;
		double cweight
;
		TGraph g
 = VisitedGraph;
		connWeights
 = new Dictionary<string
, double>(g
.EdgeCount);
		TGraph g2
 = VisitedGraph;
		foreach(
var e
 in g2
.Edges) {
			key
 = GetConnectionKey(e
);
			// A null weight function counts each edge as 1, so the result is then the largest
			// number of edges sharing a key.
			d
 = (mEdgeWeight == null ? 1.0 : mEdgeWeight(e
));
			if(!(connWeights
.TryGetValue(key
, out cweight
))) {
				cweight
 = 0
;
			}
			// Parallel edges add up, for example two A–B edges with weights 2 and 3 give a
			// connection weight of 5.
			cweight
 += d
;
			connWeights
[key
] = cweight
;
			maxConnWeight
 = Math.Max(maxConnWeight
, cweight
);
		}
		return maxConnWeight
;
	}

	private string GetConnectionKey(TEdge e
) {
		TVertex v1
;
		TVertex v2
;
		string id1
;
		string id2
;
		string key
;
		TGraph g
 = VisitedGraph;
		v1
 = g
.Source(e
);
		TGraph g2
 = VisitedGraph;
		// The opposite of the source is the edge's other endpoint.
		v2
 = g2
.Opposite(e
, v1
);
		id1
 = v1
.ID;
		id2
 = v2
.ID;
		key
 = (v1
.ID + ("." + v2
.ID));
		// In an undirected graph the two IDs are put in String.Compare order, so A.B and B.A map
		// to one key. A directed graph keeps the source ID first, so each direction is counted
		// separately.
		if(!(VisitedGraph
.IsDirected) && String.Compare(id1
, id2
) > 0) {
			key
 = (v2
.ID + ("." + v1
.ID));
		}
		return key
;
	}
}}
