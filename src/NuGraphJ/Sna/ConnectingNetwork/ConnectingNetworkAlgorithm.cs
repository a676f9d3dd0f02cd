using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.RankedShortestPath;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Paths;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Collections;

using System;
using System.Collections.Generic;
namespace i2.Notebook.NuGraphJ.Sna.ConnectingNetwork{ public sealed class ConnectingNetworkAlgorithm<TGraph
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
, IBidirectionalAdjacencyListGraph<TVertex
, TEdge
>
where TEdge : IEdge<TVertex
> {
	/// <summary>
	/// When true, paths are ranked by the mean terminal betweenness of their edges; when false, by
	/// the mean over their interior vertices.
	/// </summary>
	public bool ByEdge {
		get {
			return mByEdge;
		}
		set {
			mByEdge = value;
		}
	}
	/// <summary>
	/// When true, the compute step also gathers edges and vertices of unchosen shortest terminal
	/// paths into ContextEdgesPlus and ContextVertices.
	/// </summary>
	public bool OuterContext {
		get {
			return mOuterContext;
		}
		set {
			mOuterContext = value;
		}
	}
	public Func<TEdge
, double
> EdgeWeights {
		get {
			return mEdgeWeight;
		}
	}
	public IEnumerable<TEdge
> ConnectingNetworkEdges {
		get {
			return mConnectingNetworkEdges;
		}
	}
	public IEnumerable<TVertex
> ConnectingNetworkVertices {
		get {
			return mConnectingNetworkVertices;
		}
	}
	public IEnumerable<TEdge
> ContextEdges {
		get {
			return mContextEdgesInner;
		}
	}
	public IEnumerable<TEdge
> ContextEdgesPlus {
		get {
			return mContextEdgesOuter;
		}
	}
	public IEnumerable<TVertex
> ContextVertices {
		get {
			return mContextVertices;
		}
	}
	public IDictionary<TVertex
, double
> TerminalBetweenVertex {
		get {
			return mTerminalBetweennessVertex;
		}
	}
	public IDictionary<TEdge
, double
> TerminalBetweenEdge {
		get {
			return mTerminalBetweennessEdge;
		}
	}
	public IDictionary<string
, double
> PathRanking {
		get {
			return mPathRanking;
		}
	}
	public int PathsRequired {
		get {
			return mPathsRequired;
		}
	}

	/// <summary>
	/// Creates a new instance of the algorithm to compute graph connecting network.
	/// </summary>
	/// <param name="visitedGraph">directed/undirected graph to compute connecting network on.</param>
	/// <param name="edgeWeight">function to get edge weight, set to Null of no weight.</param>
	/// <param name="terminalVertices">list of terminal vertices used for computing context.</param>
	public ConnectingNetworkAlgorithm(TGraph visitedGraph
, Func<TEdge
, double
> edgeWeight
, IEnumerable<TVertex
> terminalVertices) : this(visitedGraph
, edgeWeight
, terminalVertices
, NgCancellationToken.None
) {}

	/// <summary>
	/// cancelable - Creates a new instance of the algorithm to compute graph connecting network with cancel request.
	/// </summary>
	/// <param name="visitedGraph">directed/undirected graph to compute connecting network on.</param>
	/// <param name="edgeWeight">function to get edge weight, set to Null of no weight.</param>
	/// <param name="terminalVertices">list of terminal vertices used for computing context.</param>
	/// <param name="cancelToken">token to control cancel operation</param>
	public ConnectingNetworkAlgorithm(TGraph visitedGraph
, Func<TEdge
, double
> edgeWeight
, IEnumerable<TVertex
> terminalVertices
, NgCancellationToken cancelToken) : base(visitedGraph
, cancelToken
) {
		// A null weight function becomes a constant 1.0, so path length equals hop count.
		mEdgeWeight = edgeWeight;
		if(edgeWeight == null) {
			mEdgeWeight = (TEdge e
) => {
				return 1.0;
			}
;
		}
		// Tolerance used when comparing ranking scores of consecutive paths in AssignProperties.
		mEPSILON = 0.000001;
		mByEdge = false;
		mOuterContext = false;
		mTerminalVertices = terminalVertices;
		mConnectingNetworkEdges = new List<TEdge
>();
		mConnectingNetworkVertices = new List<TVertex
>();
		mContextEdgesInner = new List<TEdge
>();
		mContextEdgesOuter = new List<TEdge
>();
		mContextVertices = new List<TVertex
>();
		mTerminalBetweennessVertex = new Dictionary<TVertex
, double
>();
		mTerminalBetweennessEdge = new Dictionary<TEdge
, double
>();
		mPathRanking = new Dictionary<string
, double
>();
	}


	/// <summary>
	/// This method checks for presence of new edge in visited edge set.
	/// </summary>
	/// <param name="sEdges">visited edge set.</param>
	/// <param name="e">edge to be tested.</param>
	/// <returns>true, if edge found.</returns>
	bool CheckEdge(IList<TEdge
> sEdges
, TEdge e
) {
		// Edge match ignores direction: an edge counts as present if either orientation of its
		// endpoints is already in the list.
		TVertex v1
 = e.Vertex1;
		TVertex v2
 = e.Vertex2;
		foreach(
var e2
 in sEdges) {
			TVertex a1
 = e2.Vertex1;
			if(a1.Equals(v2
)) {
				TVertex a2
 = e2.Vertex2;
				if(a2.Equals(v1
)) {
					return true;
				}
			}
			TVertex b1
 = e2.Vertex1;
			if(b1.Equals(v1
)) {
				if(e2.Vertex2.Equals(v2
)) {
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// Finds all the shortest paths between source and target vertex.
	/// </summary>
	/// <param name="sSource">source vertex.</param>
	/// <param name="sTarget">target/goal vertex.</param>
	/// <returns>list of paths.</returns>
	List<
Path<TVertex
, TEdge
>> FindShortestPaths(TVertex sSource
, TVertex sTarget
) {
		// Requests every shortest path (count Int32.MaxValue, shortest only), so pairs with tied
		// shortest lengths contribute each tied path.
		HoffmanPavleyRankedShortestPathAlgorithm<TGraph
, TVertex
, TEdge
> sph
 = new HoffmanPavleyRankedShortestPathAlgorithm<TGraph
, TVertex
, TEdge
>(VisitedGraph
, mEdgeWeight
, DistanceRelaxers.ShortestDistance
, GetCancellationToken());
		sph
.SetRootVertex(sSource
);
		sph
.SetGoalVertex(sTarget
);
		sph
.ShortestPathCount = Int32.MaxValue;
		sph
.ShortestPathsOnly = true;
		sph
.Compute();
		List<
Path<TVertex
, TEdge
>> spps
 = new List<
Path<TVertex
, TEdge
>>(sph
.ComputedShortestPaths);
		return spps
;
	}


	/// <summary>
	/// Finds the terminal betweenness of the vertices and edges.
	/// </summary>
	void EvalTerminalBetweenness() {
		// Counts how often each vertex and edge lies on a shortest path between two distinct
		// terminals, taken over ordered pairs, so each unordered pair is searched twice.
		Dictionary<TVertex
, double> vCountDict
;
		Dictionary<TEdge
, double> eCountDict
;
		TGraph g
 = VisitedGraph;
		vCountDict = NgCollectionUtilities.CreateDictionary(g
.Vertices, 0.0
);
		eCountDict = NgCollectionUtilities.CreateDictionary(VisitedGraph
.Edges, 0.0
);
		int numPaths
 = 0;
		foreach(
var rvtx
 in mTerminalVertices) {
			ThrowIfCancellationRequested();
			foreach(
var bvtx
 in mTerminalVertices) {
				if(!(rvtx
.Equals(bvtx
))) {
					List<
Path<TVertex
, TEdge
>> paths
 = FindShortestPaths(rvtx
, bvtx
);
					ThrowIfCancellationRequested();
					foreach(
var path
 in paths
) {
						numPaths
++;
						// count ++ of each vertex in a path
						foreach(
var v
 in path
.Vertices) {
							// Path endpoints are excluded, so a terminal only gains count when it
							// lies inside another pair's path.
							if(!v.Equals(rvtx
) && !v.Equals(bvtx
)) {
								vCountDict
[v
] = vCountDict
[v
] + 1.0;
							}
						}
						// count ++ of each edge in a path
						foreach(
var e
 in path
.Edges) {
							eCountDict
[e
] = eCountDict
[e
] + 1.0;
						}
					}
				}
			}
		}
		ThrowIfCancellationRequested();
		foreach(
var v
 in vCountDict
.Keys) {
			// Vertex share as a percentage of all paths. Example: a vertex on 3 of 12 paths scores
			// 25. If no terminal pair has a path, numPaths is 0 and the division yields NaN or
			// infinity.
			mTerminalBetweennessVertex
[v
] = (100.0 * vCountDict
[v
]) / numPaths
;
		}
		foreach(
var e
 in eCountDict
.Keys) {
			// Edges are scaled by 200 rather than 100; an edge on 3 of 12 paths scores 50.
			mTerminalBetweennessEdge
[e
] = (200.0 * eCountDict
[e
]) / numPaths
;
		}
	}


	/// <summary>
	/// Finds all the best paths between each terminal pair and ranks them on running terminal betweenness of edges.
	/// </summary>
	/// <returns></returns>
	Dictionary<
Path<TVertex
, TEdge
>, double
> FindAllBestPathsEdge() {
		Dictionary<
Path<TVertex
, TEdge
>, double
> allBestPaths
 = new Dictionary<
Path<TVertex
, TEdge
>, double
>();
		foreach(
var term_v
 in mTerminalVertices) {
			foreach(
var term_w
 in mTerminalVertices) {
				if(!(term_v
.Equals(term_w
))) {
					List<
Path<TVertex
, TEdge
>> paths
 = FindShortestPaths(term_v
, term_w
);
					foreach(
var path
 in paths
) {
						double terminalBetweenness
 = 0
;
						foreach(
var e
 in path
.Edges) {
							terminalBetweenness
 += mTerminalBetweennessEdge
[e
];
						}
						// Mean edge score along the path; a one-edge path is then overridden to
						// 100.
						terminalBetweenness
 /= path
.EdgeCount;
						// A path of at most two vertices links its terminals directly and gets the
						// fixed top score of 100.
						if(path
.VertexCount <= 2) {
							// if path length == 2 then both terminals are connected
							terminalBetweenness
 = 100
;
						}
						allBestPaths
.Add(path
, terminalBetweenness
);
					}
				}
			}
		}
		return allBestPaths
;
	}


	/// <summary>
	/// Finds all the best paths between each terminal pair and ranks them on running terminal betweenness of vertices.
	/// </summary>
	/// <returns></returns>
	Dictionary<
Path<TVertex
, TEdge
>, double
> FindAllBestPathsVertex() {
		Dictionary<
Path<TVertex
, TEdge
>, double
> allBestPaths
 = new Dictionary<
Path<TVertex
, TEdge
>, double
>();
		foreach(
var term_v
 in mTerminalVertices) {
			foreach(
var term_w
 in mTerminalVertices) {
				if(!(term_v
.Equals(term_w
))) {
					List<
Path<TVertex
, TEdge
>> paths
 = FindShortestPaths(term_v
, term_w
);
					foreach(
var path
 in paths
) {
						double terminalBetweenness
 = 0
;
						foreach(
var v
 in path
.Vertices) {
							terminalBetweenness
 += mTerminalBetweennessVertex
[v
];
						}
						if(path
.VertexCount <= 2) {
							// if path length == 2 then both terminal are connected
							terminalBetweenness
 = 100
;
						} else {
							// Endpoint scores are removed so the mean covers interior vertices
							// only. Example: interior scores 20 and 40 on a 4-vertex path give
							// (20+40)/2 = 30.
							terminalBetweenness
 = terminalBetweenness
 - mTerminalBetweennessVertex
[path
.Target] - mTerminalBetweennessVertex
[path
.Source];
							terminalBetweenness
 /= path
.VertexCount - 2;
						}
						allBestPaths
.Add(path
, terminalBetweenness
);
					}
				}
			}
		}
		return allBestPaths
;
	}


	/// <summary>
	/// List of all the paths between terminal pair which are ordered on running terminal betweenness.
	/// </summary>
	/// <returns></returns>
	List<NgTuple<
Path<TVertex
, TEdge
>, double
>> RankPaths() {
		List<NgTuple<
Path<TVertex
, TEdge
>, double
>> orderedPaths
 = new List<NgTuple<
Path<TVertex
, TEdge
>, double
>>();
		if(mByEdge) {
			// connecting network paths by edge
			Dictionary<
Path<TVertex
, TEdge
>, double
> allBestPaths
 = FindAllBestPathsEdge();
			foreach(
var path
 in allBestPaths
) {
				ThrowIfCancellationRequested();
				NgTuple<
Path<TVertex
, TEdge
>, double
> p
 = new NgTuple<
Path<TVertex
, TEdge
>, double
>(path
.Key, path
.Value);
				orderedPaths
.Add(p
);
			}
			// Parameters are swapped in the comparer, so the list sorts by descending score.
			orderedPaths
.Sort(delegate(NgTuple<
Path<TVertex
, TEdge
>, double
> nextPair
, NgTuple<
Path<TVertex
, TEdge
>, double
> firstPair
) {
				return firstPair
.Item2.CompareTo(nextPair
.Item2);
			}
);
		} else {
			// connecting network paths by vertex
			Dictionary<
Path<TVertex
, TEdge
>, double
> allBestPaths
 = FindAllBestPathsVertex();
			foreach(
var path
 in allBestPaths
) {
				ThrowIfCancellationRequested();
				NgTuple<
Path<TVertex
, TEdge
>, double
> p
 = new NgTuple<
Path<TVertex
, TEdge
>, double
>(path
.Key, path
.Value);
				orderedPaths
.Add(p
);
			}
			orderedPaths
.Sort(delegate(NgTuple<
Path<TVertex
, TEdge
>, double
> nextPair
, NgTuple<
Path<TVertex
, TEdge
>, double
> firstPair
) {
				return firstPair
.Item2.CompareTo(nextPair
.Item2);
			}
);
		}
		return orderedPaths
;
	}


	/// <summary>
	/// Assigns computed connecting and context edges/vertices.
	/// </summary>
	/// <param name="ListOfPaths">Ordered List of paths between all possible terminal pair</param>
	void AssignProperties(List<NgTuple<
Path<TVertex
, TEdge
>, double
>> ListOfPaths
) {
		// An empty ranked list yields an empty network.
		if(ListOfPaths
.Count == 0) {
			mPathsRequired
 = 0;
			return;
		}
		double orgTerminaBetween
 = ListOfPaths
[0].Item2;
		double nextTerminaBetween
 = ListOfPaths
[0].Item2;
		List<TVertex
> termVertices
 = new List<TVertex
>(mTerminalVertices
);
		List<
Path<TVertex
, TEdge
>> choosenPaths
 = new List<
Path<TVertex
, TEdge
>>();
		UGraph<TVertex
, TEdge
> tempUndirGraph
 = new UGraph<TVertex
, TEdge
>();
		// Terminals are seeded into a scratch undirected graph so connectivity can be tested as
		// chosen paths add vertices and edges.
		tempUndirGraph
.AddVertices(termVertices
);
		foreach(
var nextPath
 in ListOfPaths
) {
			orgTerminaBetween
 = nextPath
.Item2;
			// Paths are taken in descending score order until the terminals are connected, but all
			// paths tied with the last taken score are still included, so ties are never split.
			bool isG1Connected
 = AlgorithmUtilities.IsConnected<UGraph<TVertex, TEdge>, TVertex, TEdge>(tempUndirGraph
);
			bool isEqual
 = Math.Abs(orgTerminaBetween
 - nextTerminaBetween
) > mEPSILON
;
			if(isG1Connected
 && isEqual
) {
				break;
			}
			choosenPaths
.Add(nextPath
.Item1);
			foreach(
var item
 in nextPath
.Item1.Vertices) {
				if(!(termVertices
.Contains(item
))) {
					if(!(mConnectingNetworkVertices
.Contains(item
))) {
						//check vertex
						tempUndirGraph
.AddVertex(item
);
						mConnectingNetworkVertices
.Add(item
);
					}
				}
			}
			foreach(
var item
 in nextPath
.Item1.Edges) {
				if(!(CheckEdge(mConnectingNetworkEdges
, item
))) {
					// check edge
					tempUndirGraph
.AddEdge(item
);
					mConnectingNetworkEdges
.Add(item
);
				}
			}
			// Remembers the last accepted score so the next path can be tested for a tie.
			nextTerminaBetween
 = orgTerminaBetween
;
		}
		mPathsRequired
 = choosenPaths
.Count;
		TGraph cG
 = VisitedGraph;
		foreach(
var originalEdge
 in cG
.Edges) {
			// Inner context: graph edges whose endpoints are both network vertices or both
			// terminals, but not already a network edge.
			bool case1
 = mConnectingNetworkVertices
.Contains(originalEdge
.Vertex1) && mConnectingNetworkVertices
.Contains(originalEdge
.Vertex2);
			bool case2
 = termVertices
.Contains(originalEdge
.Vertex1) && termVertices
.Contains(originalEdge
.Vertex2);
			if((case1
 || case2
) && !(CheckEdge(mConnectingNetworkEdges
, originalEdge
)) && !(CheckEdge(mContextEdgesInner
, originalEdge
))) {
				mContextEdgesInner
.Add(originalEdge
);
			}
		}
		if(mOuterContext) {
			foreach(
var vtx1
 in mTerminalVertices) {
				foreach(
var vtx2
 in mTerminalVertices) {
					if(!(vtx2
.Equals(vtx1
))) {
						List<
Path<TVertex
, TEdge
>> possiblePaths
 = FindShortestPaths(vtx1
, vtx2
);
						// Only the constructor runs for this pair; it is not read afterwards.
						NgTuple<TVertex
, TVertex
> possiblePair
 = new NgTuple<TVertex
, TVertex
>(vtx2
, vtx1
);
						foreach(
var vaildPath
 in possiblePaths
) {
							if(!(choosenPaths
.Contains(vaildPath
))) {
								foreach(
var vtEdge
 in vaildPath
.Edges) {
									if(!(CheckEdge(mConnectingNetworkEdges
, vtEdge
))) {
										if(!(CheckEdge(mContextEdgesInner
, vtEdge
)) && !(CheckEdge(mContextEdgesOuter
, vtEdge
))) {
											mContextEdgesOuter
.Add(vtEdge
);
										}
									}
								}
								foreach(
var vertex
 in vaildPath
.Vertices) {
									if(!(mConnectingNetworkVertices
.Contains(vertex
))) {
										if(!(termVertices
.Contains(vertex
)) && !(mContextVertices
.Contains(vertex
))) {
											mContextVertices
.Add(vertex
);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// calculates connecting network for given graph.
	/// </summary>
	protected override void InternalCompute() {
		// Results are cleared before each run; PathRanking and mPathsRequired are not reset here.
		mConnectingNetworkEdges
.Clear();
		mContextEdgesInner
.Clear();
		mContextEdgesOuter
.Clear();
		mContextVertices
.Clear();
		mConnectingNetworkVertices
.Clear();
		mTerminalBetweennessVertex
.Clear();
		mTerminalBetweennessEdge
.Clear();
		ThrowIfCancellationRequested();
		EvalTerminalBetweenness();
		ThrowIfCancellationRequested();
		List<NgTuple<
Path<TVertex
, TEdge
>, double
>> orderedPaths
 = RankPaths();
		ThrowIfCancellationRequested();
		AssignProperties(orderedPaths
);
	}

	readonly Func<TEdge
, double
> mEdgeWeight;
	double mEPSILON;
	int mPathsRequired;
	IList<TEdge
> mConnectingNetworkEdges;
	IList<TVertex
> mConnectingNetworkVertices;
	IEnumerable<TVertex
> mTerminalVertices;
	IList<TEdge
> mContextEdgesInner;
	IList<TEdge
> mContextEdgesOuter;
	IList<TVertex
> mContextVertices;
	IDictionary<TVertex
, double
> mTerminalBetweennessVertex;
	IDictionary<TEdge
, double
> mTerminalBetweennessEdge;
	IDictionary<string
, double
> mPathRanking;
	// bool attribute to store option selected for computing context.
	// true - if context by edge.
	// false - if context by vertex (default).

	bool mByEdge;
	// bool attribute to store option selected for computing OuterContext.
	// true - compute outer context.
	// false - do not compute outer context (default).

	bool mOuterContext;
}}
