/*
 * Computes a linear ordering of the graph's vertices that keeps heavily weighted edges short.
 * InternalCompute numbers the vertices from one and builds a compact adjacency table whose first
 * entry for each vertex is the vertex itself, carrying minus its weighted degree. It seeds
 * positions from the Laplacian eigenvector at index 1, then repeatedly moves each vertex to the
 * weighted median of its neighbours' positions, keeping a pass only when the summed stretch cost
 * does not rise. The nested static MedianIteration holds the random generator that every pivot
 * choice uses, so it must be set before any sort or median call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Algorithms.Ordering
{
	/// <summary>
	/// Given a graph
	/// <see cref="IVertexListGraph{TVertex,TEdge}"/>
	/// and a function
	/// <see cref="Func{TVertex,TResult}"/>
	/// that maps a vertex to an index value an ordering of vertices is presented to that
	/// minimises edge weights between (ab) vertices that  are disjoint as is possible.
	/// </summary>
	/// <remarks>
	/// <para>This algorithm can handle directed graphs but might not produce the
	/// ordering you would expect.  For best results the graph should not be directed</para>
	/// </remarks>
	/// <typeparam name="TGraph">graph type implementing
	/// <see cref="IVertexListGraph{TVertex,TEdge}"/>.</typeparam>
	/// <typeparam name="TVertex">Type of the vertex the graph is based upon.</typeparam>
	/// <typeparam name="TEdge">Type of the edge type connecting two vertices.</typeparam>
	public sealed class MinimumLinearOrderingAlgorithm<TGraph, TVertex, TEdge> : OrderingAlgorithmBase<TGraph, TVertex, TEdge>
		where TGraph: IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
		where TEdge : IEdge<TVertex>
	{
		/// <summary>
		/// Maps each vertex to a distinct zero-based index below VertexCount. Every internal array
		/// is sized VertexCount + 1 and addressed with this index plus one, so an index outside
		/// that range, or one shared by two vertices, breaks the result.
		/// </summary>
		private readonly Func<TVertex, int> mVertexIndex;
		/// <summary>
		/// Number of median passes. Zero or a negative value runs none and keeps the eigenvector
		/// ordering.
		/// </summary>
		private int mMedianIterations;
		private int mRandomSeed;
		private Random mRandomGenerator;


		/// <summary>
		/// Get the function to find the vertex  from a TVertex.
		/// </summary>
		public Func<TVertex, int> VertexIndex
		{
			get { return mVertexIndex; }
		}

		/// <summary>
		/// Gets or sets the number of medial iterations to perform.
		/// </summary>
		/// <remarks>The default value is 50</remarks>
		public int MedianIterations
		{
			get { return mMedianIterations; }
			set { mMedianIterations = value; }
		}

		/// <summary>
		/// Gets or sets the random seed to used to make the ordering repeatable.
		/// </summary>
		/// <remarks>Setting this value to <em>0</em> will turn off random ordering.</remarks>
		public int RandomSeed
		{
			get { return mRandomSeed; }
			set { mRandomSeed = value; }
		}
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="MinimumLinearOrderingAlgorithm{TGraph,TVertex,TEdge}"/> class.
		/// </summary>
		/// <param name="visitedGraph">
		/// The undirected graph from which we will attempt to find a minimum linear ordering.
		/// </param>
		/// <param name="vertexIndex">
		/// <see cref="Func{TVertex,TResult}"/> that return a zero offset index from a
		/// <see cref="TVertex"/> instance.
		/// </param>
		/// <param name="edgeWeight">
		/// A <see cref="Func{TEdge,Double}"/> that maps an edge to its edgeWeighting. (optional)
		/// </param>
		public MinimumLinearOrderingAlgorithm(TGraph visitedGraph, Func<TVertex, int> vertexIndex, 
			Func<TEdge, double> edgeWeight) : this(null, visitedGraph, vertexIndex, edgeWeight)
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="MinimumLinearOrderingAlgorithm{TGraph,TVertex,TEdge}"/> class.
		/// </summary>
		/// <param name="host">
		/// A host for the algorithm implementing the
		/// <see cref="IComputationComponent"/> interface.
		/// </param>
		/// <param name="visitedGraph">
		/// The undirected graph from which we will attempt to find a minimum linear ordering.
		/// </param>
		/// <param name="vertexIndex">
		/// <see cref="Func{TVertex,TResult}"/> that return a zero offset index from a
		/// <see cref="TVertex"/> instance.
		/// </param>
		/// <param name="edgeWeight">
		/// A <see cref="Func{TEdge,Double}"/> that maps an edge to its edgeWeighting. (optional)
		/// </param>
		public MinimumLinearOrderingAlgorithm(IComputationComponent host, TGraph visitedGraph,
			Func<TVertex, int> vertexIndex, Func<TEdge, double> edgeWeight) 
			: base(host, visitedGraph, edgeWeight)
		{
			// The default indexer numbers vertices in the order VisitedGraph.Vertices yields them
			// at construction time, so it relies on the base constructor having already stored the
			// graph.
			mVertexIndex = vertexIndex == null ? DefaultVertexIndexer() : vertexIndex;
			mMedianIterations = 50;
			mRandomSeed = 42;
			mRandomGenerator = null;
		}

		#region Internal Help

		#region Internal Computation

		/// <summary>
		/// Do the heavy lifting.
		/// </summary>
		protected override void InternalCompute()
		{
			// Must run before any sorting, because every partition step draws its pivot from
			// MedianIteration.RandomGenerator.
			InitialiseRandomGenerator();

			// The generator is a static of the nested class, shared by every instance with the
			// same type arguments, so each compute replaces whatever another instance set there.
			MedianIteration.RandomGenerator = mRandomGenerator;

			var n = VisitedGraph.VertexCount;
			var n1 = n + 1;
			// Slot 0 of these arrays is not used, and entry k stands for the vertex whose index is
			// k - 1. ordering maps a rank to a vertex number, and invOrdering maps a vertex number
			// to its rank.
			var ordering = new int[n1];
			var invOrdering = new int[n1];
			var cost = new double[n1]; // all at zero in cost
			
			for (var i = 0; i < n1; i++)
			{
				ordering[i] = i;
				invOrdering[i] = i;
				cost[i] = 0;
			}

			// With two or fewer vertices the identity ordering is kept, so the vertices come out
			// in index order.
			if (n > 2)
			{
				var graph = BuildVtxDataGraph();

				var initCost = MedianIteration.ComputeAbsEnergy(invOrdering, graph, n);

				var fiedlerCost = DoFiedlerOrdering(cost, graph, n, ordering, invOrdering);

				DoMedianRefinement(cost, graph, n, fiedlerCost, ordering, invOrdering);
			}

			// setup the ordering based on the calculated ordering.
			var vertices = OrderedVertices;
			foreach (var v in VisitedGraph.Vertices)
			{
				var idx = GetVertexIndex1(v);
				var pos = invOrdering[idx];
				// invOrdering holds one-based ranks, hence the minus one. For example, a vertex
				// with index 0 and rank 3 lands at position 2.
				vertices[pos - 1] = v;
			}

		}

		/// <summary>
		/// Get the vertices index +1
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		private int GetVertexIndex1(TVertex v)
		{
			var idx = mVertexIndex(v) + 1;
			return idx;
		}

		/// <summary>
		/// Default function to map vertex to index.
		/// </summary>
		/// <returns></returns>
		private Func<TVertex, int> DefaultVertexIndexer()
		{
			var vIndex = new Dictionary<TVertex, Int32>(VisitedGraph.VertexCount);
			int i = 0;
			foreach (var v in VisitedGraph.Vertices)
			{
				vIndex[v] = i++;
			}
			// A vertex not present when the dictionary was filled has no entry, so the returned
			// function throws KeyNotFoundException for it.
			return v => vIndex[v];
		}


		/// <summary>
		/// Initialise the random number generator.
		/// </summary>
		private void InitialiseRandomGenerator()
		{
			// Zero leaves no generator at all, so the first entry is the pivot. A negative seed gives a time-seeded generator whose
			// pivots differ on each run, and a positive seed repeats the same pivot sequence on
			// each compute.
			if (mRandomSeed == 0)
			{
				mRandomGenerator = null;
			}
			else if (mRandomSeed < 0)
			{
				mRandomGenerator = new Random();
			}
			else mRandomGenerator = new Random(mRandomSeed);
		}


		#region Preparation


		/// <summary>
		/// Helper class for data from algorithm.
		/// </summary>
		private class VtxData 
		{
			public int vwgt;      /* Vertex weight: unused, but may be useful. */
			public int nedges;    /* Number of edges incident on this vertex. */
			public int[] edges;     /* List of edges incident on this vertex. */
			public double[] ewgts;     /* Weights for each edge, or NULL if unweighted. */

			public VtxData(int vertexWeight, int[] adjVertexArray, double[] adjWeightArray)
			{
				vwgt = vertexWeight;
				// nedges also counts the leading self entry, so the real neighbours sit at
				// positions 1 to nedges - 1.
				nedges = adjVertexArray.GetLength(0);
				// edges and ewgts are parallel arrays, so the weight for edges[k] is ewgts[k]. The
				// median steps later reorder both arrays together from position 1 onward.
				edges = adjVertexArray;
				ewgts = adjWeightArray;
			}
		}
		
		/// <summary>
		/// Build the intermediate graph.
		/// </summary>
		/// <returns></returns>
		private VtxData[] BuildVtxDataGraph()
		{
			// a vertex is the source of a directed edge
			var n = VisitedGraph.VertexCount;
			// graph[0] stays null, and graph[k] describes the vertex with index k - 1.
			var graph = new VtxData[n + 1];
			// rv maps a vertex number to its slot in ra for the vertex currently being built, so
			// parallel edges merge into a single entry.
			var rv = new int[n + 1];
			for (var i = 0; i <= n; i++) rv[i] = -1; // -1 for not in the ra list

			var ra = new List<int>();
			var weights = new List<double>();

			// Construct the graph
			foreach (var v in VisitedGraph.Vertices)
			{
				var sv = GetVertexIndex1(v);
				// Slot 0 holds the vertex itself. Its weight is filled in after the edge loop.
				ra.Add(sv); weights.Add(0.0);

				// no loops in this structure.
				var totalW = 0.0;
				foreach (var edge in VisitedGraph.UEdges(v))
				{
					var target = VisitedGraph.Opposite(edge, v);
					var vi = GetVertexIndex1(target);
					// Self loops are dropped, so they add neither a neighbour entry nor any
					// degree.
					if (vi == sv) continue;
					var w = GetEdgeWeight(edge);
					totalW += w;
					var rvi = rv[vi];
					// Example: edges of weight 1 and 2 to the same neighbour give one entry of
					// weight 3. With one more edge of weight 0.5 to another neighbour, slot 0 ends
					// at -3.5.
					if (rvi < 0)
					{
						rv[vi] = ra.Count;
						ra.Add(vi); weights.Add(w);
					}
					else
					{
						weights[rvi] += w;
					}
				}
				// Storing minus the weighted degree on the self slot makes each row match a
				// Laplacian row. ComputeAbsEnergy skips this slot because its neighbour is the
				// vertex itself.
				weights[0] = -totalW;
				graph[sv] = new VtxData(1, ra.ToArray(), weights.ToArray());
				// Resetting only the rv entries that were touched leaves rv all -1 for the next
				// vertex without clearing the whole array.
				foreach (var i in ra)
				{
					rv[i] = -1;
				}
				ra.Clear();
				weights.Clear();
			}
			return graph;
		}

		#endregion


		#region Initial Fiedler Ordering

		/// <summary>
		/// Copies the eigenvector at index 1 from LaplacianEigenvectorAlgorithm into place and
		/// ranks the vertices by it, filling ordering and invOrdering. It returns the stretch cost
		/// of that ranking, and place then serves as the starting positions for the median passes.
		/// </summary>
		private double DoFiedlerOrdering(double[] place, VtxData[] graph, int n, int[] ordering, int[] invOrdering)
		{
			// The eigen solver is capped at six iterations, or fewer when there are under seven
			// vertices.
			var maxIterations = Math.Min(6, VisitedGraph.VertexCount - 1);
			var eAlgorithm =
				new LaplacianEigenvectorAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph,
					EdgeWeight, mVertexIndex, false, maxIterations);
			eAlgorithm.Compute();
			var nuOp = eAlgorithm.NUMOP;

			place[0] = 0.0;

			var fiedVect = eAlgorithm.GetEigenVector(1);
			var idx = 0;
			while (idx < VisitedGraph.VertexCount)
			{
				// Entry idx of the vector moves to slot idx + 1 to match the one-based numbering.
				place[idx + 1] = fiedVect[idx];
				idx++;
			}

			// Now place is the 2nd eigenvector.  Sort it, and then use the resulting
			// ordering as our starting point.
			MedianIteration.PlaceToOrdering(place, ordering, invOrdering, n);

			// Compute the cost of the initial placement.
			var cost = MedianIteration.ComputeAbsEnergy(invOrdering, graph, n);
			return cost;
		}

		#endregion


		#region Median Refinement


		private double DoMedianRefinement(double[] place, VtxData[] graph, int n, double initialCost, int[] ordering, int[] invOrdering)
		{
			// Returns the lowest cost found. ordering and invOrdering are overwritten only by
			// passes that did not raise the cost.
			var finalCost = MedianIteration.DoMedianRefinement(place, graph, n, 
				mMedianIterations, initialCost, ordering, invOrdering);
			return finalCost;
		}
		#endregion
		#endregion
		#endregion


		#region Supporting Code

		/// <summary>
		/// Wrapper class to isolate Merican Iterations from MinimumLinearOrderingAlgorithm.
		/// </summary>
		static class MedianIteration
		{
			/// <summary>
			/// Draws the pivots of SplitByPlace and SplitByPlaceWeighted; when null (seed 0) the
			/// first entry of the range is the pivot.
			/// </summary>
			public static Random RandomGenerator;

			/// <summary>
			/// Sums, over every edge, its weight times the gap between the two ranks minus one, so
			/// neighbours at adjacent ranks cost nothing. Example: an edge of weight 2 between
			/// ranks 1 and 4 adds 2 × (3 - 1) = 4 from each end, 8 in all, which is halved to 4.
			/// </summary>
			internal static double ComputeAbsEnergy(int[] int_place, VtxData[] graph, int n)
			{
				var curCost = 0.0;
				// Only graph[1] is checked. Tables built by BuildVtxDataGraph always carry
				// weights.
				var weighted = graph[1].ewgts != null;
				for (var i = 1; i <= n; i++)
				{
					var p = int_place[i];
					for (var j = 0; j < graph[i].nedges; j++)
					{
						var neighbour = graph[i].edges[j];
						// This test also skips slot 0, the vertex's own entry.
						if (i == neighbour) continue; // should have been eliminated already.
						var qp = int_place[neighbour];
						var w = weighted ? graph[i].ewgts[j] : 1.0;
						curCost += (w * (Math.Abs(p - qp) - 1.0));
					}
				}
				curCost /= 2.0;	/* Every edge gets counted twice. */
				return curCost;
			}

			#region Median Refinement

			internal static double DoMedianRefinement(double[] place, VtxData[] graph, int n, 
				int iterations, double initialCost, int[] ordering, int[] invOrdering)
			{
				// Works on copies so that a pass which raises the cost never reaches the caller's
				// arrays. The copies keep evolving from pass to pass even when a pass is rejected.
				var n1 = n + 1;
				var logPlace = new double[n1];
				var logOrdering = new int[n1];
				var logInvOrdering = new int[n1];
				for (var i = 0; i < n1; i++)
				{
					logPlace[i] = place[i];
					logOrdering[i] = ordering[i];
					logInvOrdering[i] = invOrdering[i];
				}
				// Record the current global cost.
				var finalCost = initialCost;

				for (var i = 1; i <= iterations; i++)
				{
					// Do one median refinement step.
					for (var j = 1; j <= n; j++)
					{
						// Positions are updated in place, so later vertices in the same pass
						// already see the new positions of earlier ones. The range 1 to nedges - 1
						// skips the self entry, and the call reorders that vertex's edges and
						// ewgts together.
						var newPlace = ComputeMedianWeighted(graph[j].edges, graph[j].ewgts, 1, graph[j].nedges - 1, logPlace);
						logPlace[j] = newPlace;
					}


					// Compute cost for this ordering.
					PlaceToOrdering(logPlace, logOrdering, logInvOrdering, n);

					var newCost = ComputeAbsEnergy(logInvOrdering, graph, n);
					
					// Copy place vector if new one was better than the old one.
					if (newCost <= finalCost)
					{
						// Ties are accepted, so a pass with equal cost still replaces the saved
						// arrays.
						finalCost = newCost;
						for (var j = 0; j < n1; j++)
						{
							place[j] = logPlace[j];
							ordering[j] = logOrdering[j];
							invOrdering[j] = logInvOrdering[j];
						}
					}
				}

				// Done

				return finalCost;
			}

			/// <summary>
			/// Runs a fixed number of median passes directly on place, with no cost check, and then
			/// ranks the result. It uses the plain median when graph[1] carries no weights.
			/// </summary>
			internal static void MedianRefinement(double[] place, VtxData[] graph, int n, int iterations,
													  int[] ordering, int[] invOrdering)
			{
				var weighted = graph[1].ewgts != null;
				if (!weighted)
				{ // unweighted version
					for (var i = 1; i <= iterations; i++)
					{
						// Do one median refinement step.
						for (var j = 1; j <= n; j++)
						{
							var median = ComputeMedian(graph[j].edges, 1, graph[j].nedges - 1, place);
							place[j] = median;
						}
					}
				}
				else
				{ // weighted version
					for (int i = 1; i <= iterations; i++)
					{
						// Do one median refinement step.
						for (var j = 1; j <= n; j++)
						{
							var med = ComputeMedianWeighted(graph[j].edges, graph[j].ewgts, 1, graph[j].nedges - 1, place);
							place[j] = med;
						}
					}
				}

				// The three-argument overload fills only ordering, so the inverse is rebuilt here.
				PlaceToOrdering(place, ordering, n);
				for (int i = 1; i <= n; i++)
				{
					invOrdering[ordering[i]] = i;
				}
			}
			/// <summary>
			/// Partitions nodes[first..last] around a random pivot by place value and returns the
			/// pivot's final slot in middle. nodes holds vertex numbers that index place, and
			/// callers pass first &lt; last.
			/// </summary>
			internal static void SplitByPlace(double[] place, int[] nodes, int first, int last, out int middle)
			{
				/* This is a similar algorithm to QuickSort. Pick a random value in between on the span of our Quick Sort
				 * and move it to first.  Proceed sorting array around this node, until the index falls in the middle. */

				var randInd = (RandomGenerator == null) ? first : RandomGenerator.Next(first, last + 1);


				int i = first + 1, j = last;
				/* Move the random index pos to be the first value in the list. */

				var tmp = nodes[randInd];
				nodes[randInd] = nodes[first];
				nodes[first] = tmp;

				/* We can't check node[first] to retrieve the random value placed first since we compare based on other nodes and
				   node[first] is now where the old random value was (does not meet the criteria asked).
				 * Instead we just store it off in a temp variable as its node number (nodes[] contains node numbers and temp is node number). */

				var randNodeNumber = tmp;

				var splitPlaceValue = place[randNodeNumber];

				while (true)
				{
					while (i < j && place[nodes[i]] < splitPlaceValue) i++;
					while (j > i && place[nodes[j]] > splitPlaceValue) j--;
					if (i < j)
					{
						var tmp1 = nodes[i];
						nodes[i] = nodes[j];
						nodes[j] = tmp1;
						i++;
						j--;
					}
					else break;
				}

				// When the scan stops on a larger value, it steps back so that middle lands on the
				// last value no larger than the pivot, where the pivot is swapped in.
				if (place[nodes[i]] > splitPlaceValue) i--;

				// We set middle accordingly and store off the node our random index was at before.

				middle = i;
				// The value parked at first moves into middle's old slot, and the pivot takes
				// middle.
				nodes[first] = nodes[middle];
				nodes[middle] = randNodeNumber;
			}
			/// <summary>
			/// Same partition as SplitByPlace, but every swap of nodes is mirrored in weights so
			/// each weight stays with its vertex.
			/// </summary>
			internal static void SplitByPlaceWeighted(double[] place, int[] nodes, double[] weights, 
				int first, int last, out int middle)
			{
				/* This is a similar algorithm to QuickSort. Pick a random value in between on the span of our Quick Sort
				 * and move it to first.  Proceed sorting array around this node, until the index falls in the middle.
				 * 
				 * This variant also takes weights into account. */

				var randInd = (RandomGenerator == null) ? first : RandomGenerator.Next(first, last + 1);

				int i = first + 1, j = last;

				/* Move the random index pos to be the first value in the list. */

				var tmp = nodes[randInd];
				var w = weights[randInd];

				nodes[randInd] = nodes[first];
				weights[randInd] = weights[first];

				nodes[first] = tmp;
				weights[first] = w;

				/* We can't check node[first] to retrieve the random value placed first since we compare based on other nodes and
				   node[first] is now where the old random value was (does not meet the criteria asked).
				 * Instead we just store it off in a temp variable as its node number (nodes[] contains node numbers and temp is node number). */

				var randNodeNumber = tmp;
				var splitPlaceValue = place[randNodeNumber];

				while (true)
				{
					while (i < j && place[nodes[i]] < splitPlaceValue) i++;
					while (j > i && place[nodes[j]] > splitPlaceValue) j--;
					if (i < j)
					{
						var tmp1 = nodes[i];
						nodes[i] = nodes[j];
						nodes[j] = tmp1;
						w = weights[i];
						weights[i] = weights[j];
						weights[j] = w;
						i++;
						j--;
					}
					else break;
				}

				if (place[nodes[i]] > splitPlaceValue) 
					i--;

				middle = i;

				// Sets the values at first pos to middle pos and the values at middle pos to the value at first
				w = weights[first];
				nodes[first] = nodes[middle];
				weights[first] = weights[middle];

				nodes[middle] = randNodeNumber;
				weights[middle] = w;
			}

			/// <summary>
			/// Quickselect over nodes[left..right] for slot medPos, the lower middle, reordering
			/// nodes on the way. When left and right differ by an even amount, the result is the
			/// mean of the value at medPos and the smallest place after it; otherwise it is the
			/// value at medPos.
			/// </summary>
			internal static double ComputeMedian(int[] nodes, int left, int right, double[] place)
			{
				// A vertex with no neighbours (an empty range) keeps its place; slot 0 holds the
				// vertex itself.
				if (left > right)
					return place[nodes[0]];
				int work;
				var medPos = left + (right - left) / 2;
				var even = 0;
				if (((left - right) % 2) == 0) 
					even = 1;

				var savedRight = right;

				/* Basic QuickSelect to an approximate period. */
				while (left < right)
				{
					// Will internally call the version of SplitByPlace with no support for weights.
					SplitByPlace(place, nodes, left, right, out work);

					// We're good, return out with the approximated value.
					if (work == medPos) 
						break;

					// If work is greater than our desired area, focus on first <=> one less then won'ts index.
					if (work > medPos)
						right = work - 1;
					// Else if work is less than our desired position, focus on the area between one more then work
					// and right index.
					else if (work < medPos)
						left = work + 1;
				}

				/* Hmm. Because it's approximated, it might not be median if there's an even number of items
				 * in the range we were quqrying.  Check to see if we need a secondary pass. */
				var m1 = medPos;
				double m2;
				if (even != 0)
				{
					m2 = place[nodes[m1 + 1]];
					/* If the approximated value returned is what we determined by (math % 2 == 0),
					   increase right for the iterative loop that follows.*/ 
					if (m1 > right) right = savedRight;
					/* Iterate over all the values in the array to find the smallest next value.  Our approximation
					 * clipped out one value in the array that belongs in this equation so we must complete our search. */
					for (var i = m1 + 2; i <= right; i++)
						if (place[nodes[i]] < m2) m2 = place[nodes[i]];
					return (place[nodes[m1]] + m2) / 2.0;
				}
				return place[nodes[m1]];

			}

			/// <summary>
			/// Finds the slot that splits the total weight of nodes[left..right] in half, using a
			/// weighted quickselect that also reorders nodes and weights. work is the weight from
			/// the start of the range through the current pivot, and startingW carries the weight
			/// of parts already passed on the left.
			/// </summary>
			internal static double ComputeMedianWeighted(int[] nodes, double[] weights, int left, int right, double[] place)
			{
				// A vertex with no neighbours (an empty range) keeps its place; slot 0 holds the
				// vertex itself.
				if (left > right)
					return place[nodes[0]];

				double desiredW = 0;
				int workWeighted;
				double work;

				for (var i = left; i <= right; i++) desiredW += weights[i];
				// Example: weights 1, 1, 2 at places 0.1, 0.5, 0.9 give desiredW 2. If the pivot
				// drawn is the 0.5 entry, it ends in the second slot with work 1 + 1 = 2, the loop
				// stops, and the result is (0.5 + 0.9) / 2 = 0.7.
				desiredW /= 2.0;

				double startingW = 0;

				var savedRight = right;
				var savedLeft = left;
				workWeighted = left;
				work = weights[workWeighted];

				while (left < right)
				{
					SplitByPlaceWeighted(place, nodes, weights, left, right, out workWeighted);
					// Restarting from startingW and re-adding from left avoids counting any weight
					// twice after the range narrows.
					work = startingW; // loose accumulation of weights as we go.
					for (var i = left; i <= workWeighted; i++) work += weights[i];

					if (work == desiredW) break; // early out.

					if (work > desiredW) /* Median is before WorkWeighted. */
						right = workWeighted - 1;
					else if (work < desiredW) /* Median is after WorkWeight */
					{
						left = workWeighted + 1;
						// Everything up to the pivot lies below the half weight, so that total
						// becomes the new base.
						startingW = work;
					}
				}

				// The loop can end with the last pivot just outside the narrowed range. These two
				// branches move to the nearest slot inside it and adjust work to match.
				if (workWeighted == right + 1)
				{
					work -= weights[workWeighted];
					// We found only the middle and we can't back up.
					// Choose the node before here.
					workWeighted = right;
				}
				else if (workWeighted == left - 1)
				{
					// This is an interesting and impossible corner.  It means that
					// only the final value is larger than the desired weight, so the median is
					// that last value.
					workWeighted = left;
					work += weights[workWeighted];
				}

				/* Hmm. Because it's approximated, it might not be median if there's an even number of items
				 * in the range we were queuing.  Check to see if we need a secondary pass. */
				if (work == desiredW)
				{
					// we're on an even weighted number.  We'll average between this,
					//  and the next entry.
					var minConsider = place[nodes[workWeighted + 1]];

					if (workWeighted >= right) right = savedRight;

					/* Iterate over all the values in the array to find the smallest next value.  Our approximation
					 * clipped out one value in the array that belongs in this equation so we must complete our search. */
					for (var i = workWeighted + 2; i <= right; i++)
						if (place[nodes[i]] < minConsider) minConsider = place[nodes[i]];
					// An exact half split averages this place with the smallest place after it,
					// which is the next one up in order.
					return (place[nodes[workWeighted]] + minConsider) / 2.0;
				}


				// The weight so far falls short of half, so the median is the next place up, found
				// as the smallest place after this slot.
				if (work < desiredW)
				{
					var minConsider = place[nodes[workWeighted + 1]];
					if (workWeighted >= right) right = savedRight;
					/* Iterate over all of the values in the array to find the smallest next value.
					 * Our approximation clipped out one value in the array that belongs in the equation
					 * so we must complete our search. */
					for (var i = workWeighted + 2; i <= right; i++)
						if (place[nodes[i]] < minConsider) minConsider = place[nodes[i]];

					return minConsider;
				}

				// work >= desiredW
				if (work - weights[workWeighted] == desiredW)
				{
					// Half the weight is reached just before this slot, so this place is averaged
					// with the largest place before it.
					var minConsider = place[nodes[workWeighted - 1]];
					if (workWeighted <= left) left = savedLeft;

					for (var i = workWeighted - 2; i >= left; i--)
						if (place[nodes[i]] > minConsider) minConsider = place[nodes[i]];

					return (place[nodes[workWeighted]] + minConsider) / 2;
				}
				// Otherwise this slot alone crosses the half-weight mark, and its place is the
				// median.
				return place[nodes[workWeighted]];
			}

			/// <summary>
			/// Sorts vertex numbers 1 to n by ascending place into ordering and writes each
			/// vertex's rank into int_place. Example: places 0.4, -0.2, 0.1 for vertices 1 to 3
			/// give ordering 2, 3, 1 and ranks 3, 1, 2.
			/// </summary>
			internal static void PlaceToOrdering(double[] place, int[] ordering, int[] int_place, int n)
			{
				for (var i = 1; i <= n; i++)
				{
					ordering[i] = i;
				}

				// The final order of equal places depends on the random pivots, so ties can break
				// differently for different seeds.
				QuicksortPlace(place, ordering, 1, n);

				for (var i = 1; i <= n; i++)
				{
					int_place[ordering[i]] = i;
				}
			}

			internal static void PlaceToOrdering(double[] place, int[] ordering, int n)
			{
				for (var i = 1; i <= n; i++)
				{
					ordering[i] = i;
				}

				QuicksortPlace(place, ordering, 1, n);
			}

			/// <summary>
			/// Randomized quicksort of ordering[first..last] by place. Its recursion depth depends
			/// on the pivots drawn and can approach the length of the range.
			/// </summary>
			internal static void QuicksortPlace(double[] place, int[] ordering, int first, int last)
			{
				if (first >= last) return;

				SplitByPlace(place, ordering, first, last, out var i);

				QuicksortPlace(place, ordering, first, i - 1);
				QuicksortPlace(place, ordering, i + 1, last);
			}
			#endregion
		}
		#endregion

	}
}
