/*
 * Computes a connecting network for a set of terminal vertices. For every ordered pair of distinct
 * terminals it collects all minimum-weight paths, counts how often each vertex (endpoints
 * excluded) and each edge lies on them, and turns the counts into percentage scores. Each path is
 * then scored by the mean score of its edges or of its interior vertices. Paths are sorted best
 * first and added greedily until the terminals are connected, along with any further paths tied
 * with the last score. Edges and vertices around the chosen network are reported as context.
 * Scoring must finish before ranking, because path scores are read from its dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraph.Algorithms.RankedShortestPath;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Algorithms.ShortestPath;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Paths;
using i2.Notebook.NuGraph.Representations;



namespace i2.Notebook.NuGraph.Algorithms.ConnectingNetwork {
	public sealed class ConnectingNetworkAlgorithm<TGraph, TVertex, TEdge> : AlgorithmBase<TGraph, TVertex, TEdge>
		where TEdge : IEdge<TVertex>
		where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>{
		/// <summary>
		/// Tolerance within which two consecutive path scores count as a tie in AssignProperties.
		/// </summary>
		double mEPSILON;
		private readonly Func<TVertex, int> mVertexIndex;
		private readonly Func<TEdge, double> mEdgeWeight;
		private int mPathsRequired;
		/// <summary>
		/// Edges are kept unique by their endpoint pair in either orientation, via CheckEdge.
		/// </summary>
		private IList<TEdge> mConnectingNetworkEdges;
		/// <summary>
		/// Holds only non-terminal vertices; terminals are tracked separately, in
		/// mTerminalVertices.
		/// </summary>
		private IList<TVertex> mConnectingNetworkVertices;
		private IEnumerable<TVertex> mTerminalVertices;
		private IList<TEdge> mContextEdgesInner;
		private IList<TEdge> mContextEdgesOuter;
		private IList<TVertex> mContextVertices;
		/// <summary>
		/// Percentage scores keyed by every graph vertex, filled by EvalTerminalBetweenness and
		/// left empty if it is cancelled.
		/// </summary>
		private IDictionary<TVertex, double> mTerminalBetweennessVertex;
		private IDictionary<TEdge, double> mTerminalBetweennessEdge;
		/// <summary>
		/// Read at compute time: true ranks paths by edge scores, false ranks them by interior
		/// vertex scores.
		/// </summary>
		private bool mByEdge;
		/// <summary>
		/// When true, AssignProperties also fills ContextEdgesPlus and ContextVertices from
		/// shortest paths it did not choose.
		/// </summary>
		private bool mOuterContext;
		private bool mIsCancelling;



		public bool ByEdge {
			get { return this.mByEdge; }
			set { this.mByEdge = value; }
		}
		public bool OuterContext {
			get { return this.mOuterContext; }
			set { this.mOuterContext = value; }
		}
		public Func<TVertex, int> VertexIndex {
			get { return this.mVertexIndex; }
		}

		public Func<TEdge, double> EdgeWeights {
			get { return this.mEdgeWeight; }
		}

		public IEnumerable<TEdge> ConnectingNetworkEdges {
			get { return this.mConnectingNetworkEdges; }
		}

		public IEnumerable<TVertex> ConnectingNetworkVertices {
			get { return this.mConnectingNetworkVertices; }
		}

		public IEnumerable<TEdge> ContextEdges {
			get { return this.mContextEdgesInner; }
		}

		public IEnumerable<TEdge> ContextEdgesPlus {
			get { return this.mContextEdgesOuter; }
		}
		public IEnumerable<TVertex> ContextVertices {
			get { return this.mContextVertices; }
		}
		public IDictionary<TVertex, double> TerminalBetweenVertex {
			get { return this.mTerminalBetweennessVertex; }
		}
		public IDictionary<TEdge, double> TerminalBetweenEdge {
			get { return this.mTerminalBetweennessEdge; }
		}
		public int PathsRequired {
			get { return this.mPathsRequired; }
		}

		public ConnectingNetworkAlgorithm(TGraph visitedGraph, Func<TVertex, int> vertexIndex, Func<TEdge, double> edgeWeight, IEnumerable<TVertex> terminalVertices)
			: this(null, visitedGraph, vertexIndex, edgeWeight, terminalVertices) { }

		public ConnectingNetworkAlgorithm(IComputationComponent host, TGraph visitedGraph, Func<TVertex, int> vertexIndex, Func<TEdge, double> edgeWeight, IEnumerable<TVertex> terminalVertices)
			: base(host, visitedGraph) {
			// A cancel request from the host only sets mIsCancelling, which the compute steps poll
			// between stages.
			this.Services.CancelManager.CancelRequested += CancelManager_CancelRequested;
			this.mVertexIndex = vertexIndex;
			if(vertexIndex == null)
				this.mVertexIndex = DefaultVertexIndexer();
			this.mEdgeWeight = edgeWeight;
			if(edgeWeight == null)
				this.mEdgeWeight = delegate(TEdge e) { return 1; };
			this.mEPSILON = 0.000001;
			this.mByEdge = false;
			this.mOuterContext = false;
			this.mTerminalVertices = terminalVertices;
			this.mConnectingNetworkEdges = new List<TEdge>();
			this.mConnectingNetworkVertices = new List<TVertex>();
			this.mContextEdgesInner = new List<TEdge>();
			this.mContextEdgesOuter = new List<TEdge>();
			this.mContextVertices = new List<TVertex>();
			this.mTerminalBetweennessVertex = new Dictionary<TVertex, double>();
			this.mTerminalBetweennessEdge = new Dictionary<TEdge, double>();
		}

		/// <summary>
		/// Returns true when any edge in sEdges joins the same two endpoints as e, in either
		/// direction, so parallel edges count as duplicates. The cost is linear in sEdges.
		/// </summary>
		bool CheckEdge(IList<TEdge> sEdges, TEdge e)
		{
			TVertex e1 = e.Vertex1;
			TVertex e2 = e.Vertex2;
			foreach(TEdge edge in sEdges) {
				if(edge.Vertex1.Equals(e2) && edge.Vertex2.Equals(e1))
					return true;
				else if(edge.Vertex1.Equals(e1) && edge.Vertex2.Equals(e2))
					return true;
			}

			return false;
		}



		/// <summary>
		/// The index dictionary is built once, here, and captured by the delegate. A vertex added
		/// to the graph afterwards has no entry, and the dictionary lookup throws
		/// KeyNotFoundException.
		/// </summary>
		private Func<TVertex, int> DefaultVertexIndexer() {
			Dictionary<TVertex, int> vertexIndex = new Dictionary<TVertex, int>(this.VisitedGraph.VertexCount);
			int index = 0;
			foreach(TVertex v in this.VisitedGraph.Vertices) {
				vertexIndex[v] = index++;
			}
			return delegate(TVertex v) {
				return vertexIndex[v];
			};
		}
        List<Path<TVertex, TEdge>> FindShortestPaths(TVertex sSource, TVertex sTarget)
        {

            // Requests every path of minimal total weight from sSource to sTarget, with no count
            // limit. The search is rebuilt on every call, so each pair of terminals is searched
            // again in each stage that needs it.
            var spa = new HoffmanPavleyRankedShortestPathAlgorithm<TGraph, TVertex, TEdge>(this,
                this.VisitedGraph,
                this.mEdgeWeight,
                DistanceRelaxers.ShortestDistance);
            spa.SetRootVertex(sSource);
            spa.SetGoalVertex(sTarget);
            spa.ShortestPathCount = Int32.MaxValue;
            spa.ShortestPathsOnly = true;
            spa.Compute();
            List<Path<TVertex, TEdge>> Paths = new List<Path<TVertex, TEdge>>(spa.ComputedShortestPaths);
            return Paths;
        }
		/*SOTTO COMPUTO BETWEENNESS PER ARCHI E NODI TERMINALI*/
		void EvalTerminalBetweenness() {
			// Each terminal pair is visited in both orders, so every path is counted twice, once
			// from each end. A cancel returns before the normalisation, which leaves both score
			// dictionaries empty.
			ICancelManager cManager = this.Services.CancelManager;
			// Every vertex and edge starts at zero, so the path scoring later never meets a
			// missing key.
			IDictionary<TVertex, double> vertexBetween = new PropertyMap<TVertex, double>(this.VisitedGraph.Vertices, 0);
			IDictionary<TEdge, double> edgeBetween = new PropertyMap<TEdge, double>(this.VisitedGraph.Edges, 0);
			int allShortestPathsCount = 0;
			Path<TVertex, TEdge> path;
            List<Path<TVertex, TEdge>> ShortPathsList;
			foreach(TVertex ter1 in this.mTerminalVertices) {
                if (cManager.IsCanceling || this.mIsCancelling)
                    return;
				foreach(TVertex ter2 in this.mTerminalVertices) {
					if(!ter1.Equals(ter2)) {
                        ShortPathsList = FindShortestPaths(ter1, ter2);
                        if (cManager.IsCanceling || this.mIsCancelling)
                            return;
                        foreach (var Path in ShortPathsList)
                        {
                            path = Path;
                            allShortestPathsCount++;
                            /*List Of Terminal Betweenness for Vertices*/
                            foreach (TVertex v in path.Vertices)
                                if (!v.Equals(ter1) && !v.Equals(ter2))
                                    vertexBetween[v] = vertexBetween[v]+1;
                                
                            /*List Of Terminal Betweenness for Edges*/
                            foreach (TEdge edge in path.Edges)
                                edgeBetween[edge] = edgeBetween[edge]+1;
                        }
					}
				}
			}

            if (cManager.IsCanceling || this.mIsCancelling)
                return;


            /*Normalizza le Metriche*/
			foreach(TVertex key in vertexBetween.Keys) {
				// Example: with 6 paths found in total, a vertex on 2 of them scores 100*2/6 =
				// 33.3.
				this.mTerminalBetweennessVertex[key] = 100*(double)vertexBetween[key]/allShortestPathsCount;
			}
			foreach(TEdge key in edgeBetween.Keys) {
				// Edges use a factor of 200 instead of 100, so an edge on 2 of 6 paths scores
				// 66.7.
				this.mTerminalBetweennessEdge[key] = 200*(double)edgeBetween[key]/allShortestPathsCount;
			}
		}
		/// <summary>
		/// Scores each shortest path by the mean score of its edges. The result is keyed by path
		/// object, and ties are kept for RankPaths to sort.
		/// </summary>
		PropertyMap<Path<TVertex, TEdge>, double> FindAllBestPathsEdge() {
			PropertyMap<Path<TVertex, TEdge>, double> ListOfPaths = new PropertyMap<Path<TVertex, TEdge>, double>();
			List<Path<TVertex, TEdge>> ShortPathsList;
			foreach(TVertex ter1 in this.mTerminalVertices) {
				foreach(TVertex ter2 in this.mTerminalVertices) {
					if(!ter1.Equals(ter2)) {
                        ShortPathsList = FindShortestPaths(ter1, ter2);
						foreach(var Path in ShortPathsList)
						{
							double metric = 0;
							foreach(TEdge edge in Path.Edges) {
								metric+= this.mTerminalBetweennessEdge[edge];
							}
							metric = metric/Path.Edges.Count();
                            // A path of one edge between two terminals gets 100, the top score.
                            if (Path.Vertices.Count() <= 2)
                                metric = 100;
							ListOfPaths.Add(Path, metric);
						}
					}
				}
			}
			return ListOfPaths;
		}

		/// <summary>
		/// Scores each shortest path by the mean score of its interior vertices, which excludes the
		/// source and the target.
		/// </summary>
		PropertyMap<Path<TVertex, TEdge>, double> FindAllBestPathsVertex() {
			PropertyMap<Path<TVertex, TEdge>, double> ListOfPaths = new PropertyMap<Path<TVertex, TEdge>, double>();
			List<Path<TVertex, TEdge>> ShortPathsList;
			foreach(TVertex ter1 in this.mTerminalVertices) {
				foreach(TVertex ter2 in this.mTerminalVertices) {
					if(!ter1.Equals(ter2)) {
                        ShortPathsList = FindShortestPaths(ter1, ter2);
						foreach(var Path in ShortPathsList)
						{
							double metric = 0;
							foreach(TVertex vertex in Path.Vertices) {
								metric+= this.mTerminalBetweennessVertex[vertex];
							}
                            if (Path.Vertices.Count() <= 2)
                                metric = 100;
                            else
                            {
                                // Example: path A-x-y-B with x = 40 and y = 20 gives (40+20)/2 =
                                // 30.
                                metric = metric - this.mTerminalBetweennessVertex[Path.Target] - this.mTerminalBetweennessVertex[Path.Source];
                                metric = metric / (Path.Vertices.Count() - 2);
                            }
							ListOfPaths.Add(Path, metric);
						}
					}
				}
			}
			return ListOfPaths;
		}

		/*Ranking dei Cammini*/
		List<Tuple<Path<TVertex, TEdge>, double>> RankPaths() {
			// Flattens the scored paths from the chosen mode into a list sorted best first.
			// Returns null on cancel, and AssignProperties treats null as no paths.
			ICancelManager cManager = this.Services.CancelManager;
			List<Tuple<Path<TVertex, TEdge>, double>> ListOfPairs = new List<Tuple<Path<TVertex, TEdge>, double>>();
			if(this.mByEdge) {
				PropertyMap<Path<TVertex, TEdge>, double> ListOfPaths = this.FindAllBestPathsEdge();
				foreach(KeyValuePair<Path<TVertex, TEdge>, double> pair in ListOfPaths) {
                    if (cManager.IsCanceling || this.mIsCancelling)
                        return null;
					Tuple<Path<TVertex, TEdge>, double> tuple = new Tuple<Path<TVertex, TEdge>, double>(pair.Key, pair.Value);
					ListOfPairs.Add(tuple);
				}
			}
			else {
				PropertyMap<Path<TVertex, TEdge>, double> ListOfPaths = this.FindAllBestPathsVertex();
				foreach(KeyValuePair<Path<TVertex, TEdge>, double> pair in ListOfPaths) {
                    if (cManager.IsCanceling || this.mIsCancelling)
                        return null;
					Tuple<Path<TVertex, TEdge>, double> tuple = new Tuple<Path<TVertex, TEdge>, double>(pair.Key, pair.Value);
					ListOfPairs.Add(tuple);
				}
			}
			// The arguments are compared in reverse order, which makes this a descending sort by
			// score.
			ListOfPairs.Sort(delegate(Tuple<Path<TVertex, TEdge>, double> nextPair, Tuple<Path<TVertex, TEdge>, double> firstPair) {
				return firstPair.Item2.CompareTo(nextPair.Item2);
			});
			return ListOfPairs;
		}
		/*Assegnazione delle proprietà di rete e di contesto*/

		void AssignProperties(List<Tuple<Path<TVertex, TEdge>, double>> ListOfPaths) {
			// Greedy selection: paths are taken in rank order while the network is unconnected,
			// whatever their score.
			if(ListOfPaths == null || ListOfPaths.Count == 0)
				return;
			double metric = ListOfPaths[0].Item2;
			double prevMetric = ListOfPaths[0].Item2;
			List<TVertex> terminalVertices = new List<TVertex>(this.mTerminalVertices);
			List<Path<TVertex, TEdge>> pathsChosen = new List<Path<TVertex, TEdge>>();
			UGraph<TVertex, TEdge> CNetwork = new UGraph<TVertex, TEdge>();
			CNetwork.AddVertices(terminalVertices);
			foreach(Tuple<Path<TVertex, TEdge>, double> tuple in ListOfPaths) {
				metric = tuple.Item2;
                // Connectivity is tested before the current path is added. The check covers
                // terminals plus the vertices added so far.
                System.Boolean isCon = AlgorithmUtilities.IsConnected<UGraph<TVertex, TEdge>, TVertex, TEdge>(CNetwork);
                // Example: with scores 100, 100, 60, 60, 40 and connection reached after the first
                // 60, the second 60 is a tie and is still taken, and the 40 stops the loop.
                System.Boolean isMet = (Math.Abs(metric - prevMetric) > this.mEPSILON);
				if(isCon) {
                    if (isMet)
						break;
				}
				pathsChosen.Add(tuple.Item1);
				foreach(TVertex v in tuple.Item1.Vertices) {
					// Terminals were added to CNetwork up front, so only new non-terminal vertices
					// are added here.
					if(!terminalVertices.Contains(v) && !this.mConnectingNetworkVertices.Contains(v)) {
						CNetwork.AddVertex(v);
						this.mConnectingNetworkVertices.Add(v);
					}
				}
				foreach(TEdge edge in tuple.Item1.Edges) {
					if(!this.CheckEdge(this.mConnectingNetworkEdges, edge)) {
						CNetwork.AddEdge(edge);
						this.mConnectingNetworkEdges.Add(edge);
					}
				}
				prevMetric = metric;
			}
			// Counts the paths actually taken, including tied paths added after connection.
			this.mPathsRequired = pathsChosen.Count();
			foreach(TEdge edge in this.VisitedGraph.Edges) {
				// && binds tighter than ||, so an edge qualifies when both its ends are network
				// vertices or both ends are terminals. An edge joining a terminal to a network
				// vertex fails this test.
				var flag = this.mConnectingNetworkVertices.Contains(edge.Vertex1) && this.mConnectingNetworkVertices.Contains(edge.Vertex2) ||
					terminalVertices.Contains(edge.Vertex1) && terminalVertices.Contains(edge.Vertex2);
				if(flag && !this.CheckEdge(this.mConnectingNetworkEdges, edge) && !this.CheckEdge(this.mContextEdgesInner, edge))
					this.mContextEdgesInner.Add(edge);
			}
			// Outer context reruns the shortest-path search for every terminal pair. It collects
			// edges and non-network vertices from paths not in pathsChosen, skipping edges that
			// already belong to the network or to the inner context.
			if(this.mOuterContext) {
				foreach(TVertex Ti in this.mTerminalVertices) {
					foreach(TVertex Tj in this.mTerminalVertices) {
						if(!Tj.Equals(Ti)) {
                            var ShortPathsList = FindShortestPaths(Ti, Tj);
							foreach(var Path in ShortPathsList)
							{
								if(!pathsChosen.Contains(Path)) {
									foreach(TEdge edge in Path.Edges) {
										if(!this.CheckEdge(this.mConnectingNetworkEdges, edge) && !this.CheckEdge(this.mContextEdgesInner, edge) && !this.CheckEdge(this.mContextEdgesOuter, edge))
											this.mContextEdgesOuter.Add(edge);
									}
									foreach(TVertex v in Path.Vertices) {
										if(!this.mConnectingNetworkVertices.Contains(v) && !terminalVertices.Contains(v) && !this.mContextVertices.Contains(v))
											this.mContextVertices.Add(v);
									}
								}
							}
						}
					}
				}
			}



		}

		void CancelManager_CancelRequested(object sender, EventArgs e) {
			this.Cancel();
		}

		public void Cancel() {
			// Only sets a flag; the compute stages poll it at their next check and return.
			this.mIsCancelling = true;
		}

		protected override void InternalCompute() {
			// The order is fixed: scores first, then ranking, then selection, because both later
			// stages read the score dictionaries.
			ICancelManager cManager = this.Services.CancelManager;
            if (cManager.IsCanceling || this.mIsCancelling)
                return;
			// Clears the network and score results from any previous run before recomputing.
			this.mConnectingNetworkEdges.Clear();
			this.mConnectingNetworkVertices.Clear();
			this.mContextEdgesInner.Clear();
			this.mContextEdgesOuter.Clear();
			this.mContextVertices.Clear();
			this.mTerminalBetweennessVertex.Clear();
			this.mTerminalBetweennessEdge.Clear();
            if (cManager.IsCanceling || this.mIsCancelling)
                return;
			this.EvalTerminalBetweenness();
            if (cManager.IsCanceling || this.mIsCancelling)
                return;
			List<Tuple<Path<TVertex, TEdge>, double>> ListOfPaths = this.RankPaths();
            if (cManager.IsCanceling || this.mIsCancelling)
                return;
            this.AssignProperties(ListOfPaths);
		}
	}
}
