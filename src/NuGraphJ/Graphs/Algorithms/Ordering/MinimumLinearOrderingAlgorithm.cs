/*
 * Produces a linear order of the graph's vertices, writing the result into the inherited
 * OrderedVertices list. InternalCompute builds an internal 1-based adjacency table (VtxData),
 * seeds positions from a Laplacian eigenvector, and then hands them to MedianIteration for
 * weighted-median sweeps. Three parallel arrays carry the state between steps: place holds a real
 * coordinate per vertex, ordering lists vertices by position, and inv_ordering gives each vertex's
 * position. Slot 0 of every array is unused, so vertex indices run 1..n. The static random
 * generator in MedianIteration must be assigned before any sorting or median call, because every
 * partition picks its pivot from it.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Ordering
{
    /// <summary>
    /// Does an ordering via the ML algorithm
    /// (MinLA)
    /// </summary>
    public sealed class MinimumLinearOrderingAlgorithm<TGraph, TVertex, TEdge>
        : OrderingAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IUndirectedAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Maps a vertex to a 0-based index; GetVertexIndex1 adds one to it before any array
        /// access.
        /// </summary>
        private readonly System.Func<TVertex, int> mVertexIndex;
        private int mMedianIterations;
        private int mRandomSeed;
        /// <summary>
        /// Stays null when RandomSeed is 0; it is rebuilt from RandomSeed at the start of every
        /// compute.
        /// </summary>
        private System.Random mRandomGenerator;
        /// <summary>
        /// Gets the vertex index 
        /// </summary>
        public System.Func<TVertex, int> VertexIndex
        {
            get { return mVertexIndex; }
        }


        /// <summary>
        /// Gets or sets the median iterations. 
        /// </summary>
        /// <value>The median iterations.</value>
        public int MedianIterations
        {
            get { return mMedianIterations; }
            set { mMedianIterations = value; }
        }
        /// <summary>
        /// Gets or sets the random seed.
        /// </summary>
        /// <value>The random seed.</value>
        public int RandomSeed
        {
            get { return mRandomSeed; }
            set { mRandomSeed = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="MinimumLinearOrderingAlgorithm"/> class.
        /// </summary>
        /// <param name="visitedGraph">The graph to act on.</param>
        /// <param name="vertexIndex">The vertex index. Vertex indices must be unique 0 to N-1 so that they can be used as array indices</param>
        /// <param name="edgeWeight">The edge weight.</param>
        public MinimumLinearOrderingAlgorithm(TGraph visitedGraph,
            System.Func<TVertex, int> vertexIndex,
            System.Func<TEdge, double> edgeWeight)
            : this(visitedGraph, vertexIndex, edgeWeight, NgCancellationToken.None)
        {
        }
        public MinimumLinearOrderingAlgorithm(TGraph visitedGraph,
            System.Func<TVertex, int> vertexIndex,
            System.Func<TEdge, double> edgeWeight,
            NgCancellationToken cancelToken)
            : base(visitedGraph, edgeWeight, cancelToken)
        {
            // When no indexer is given, indices come from the graph's enumeration order at
            // construction time; the base constructor has already run, so VisitedGraph is
            // available here.
            mVertexIndex = vertexIndex == null ? DefaultVertexIndexer() : vertexIndex;
            mMedianIterations = 50;
            mRandomSeed = 42;
            mRandomGenerator = null;
        }


        /// <summary>
        /// The main body of the ordering algorithm
        /// </summary>
        protected override void InternalCompute()
        {
            // The generator is created before the first sort so that the pivot choices follow
            // RandomSeed; a positive seed repeats the same pivots on every run.
            InitialiseRandomGenerator();
            // MedianIteration is static, so this field is shared by every instance with the same
            // type arguments and must be reassigned on each compute.
            MedianIteration.RandomGenerator = mRandomGenerator;
            TGraph visitedGraph = VisitedGraph;
            int n = visitedGraph.VertexCount;

            // Arrays get n + 1 slots so that 1-based vertex indices can be used directly, leaving
            // index 0 untouched.
            int n1 = n + 1;
            // allocate and init temp storage
            int[] ordering = new int[n1];
            int[] inv_ordering = new int[n1];
            double[] place = new double[n1];

            // Starts from the identity, so vertex i sits at position i; with two or fewer vertices
            // this is also the final order.
            for (int i1 = 0; i1 < n1; i1++)
            {
                ordering[i1] = i1;
                inv_ordering[i1] = i1;
                place[i1] = 0.0;
            }
            if (n > 2)
            {
                // The spectral and median steps run only when n > 2; smaller graphs keep the
                // identity order.
                VtxData[] graph = BuildVtxDataGraph();
                MedianIteration.ComputeAbsEnergy(inv_ordering, graph, n);
                // Fiedler ordering
                double fiedlerOrderingCost = DoFiedlerOrdering(place, graph, n, ordering, inv_ordering);

                // Median refinement
                DoMedianRefinement(place, graph, n, fiedlerOrderingCost, ordering, inv_ordering);
            }

            List<TVertex> orderedVertices = this.OrderedVertices;
            // Converts the 1-based positions back into the 0-based list: a vertex with index 2
            // (vsym 3) and inv_ordering[3] = 1 is stored at orderedVertices[0].
            foreach (TVertex v in visitedGraph.Vertices)
            {
                int vsym = GetVertexIndex1(v);
                int k = inv_ordering[vsym];
                orderedVertices[k - 1] = v;
            }
        }

        /// <summary>
        /// Every internal table is indexed from 1, so this shift must be applied wherever a vertex
        /// is turned into an array index.
        /// </summary>
        private int GetVertexIndex1(TVertex v)
        {
            return mVertexIndex(v) + 1;
        }
        #region Helpers
        /// <summary>
        /// Builds a dictionary snapshot of the vertex set, assigning 0..N-1 in enumeration order;
        /// the lambda throws KeyNotFoundException for any vertex added after construction.
        /// </summary>
        private System.Func<TVertex, int> DefaultVertexIndexer()
        {
            Dictionary<TVertex, int> vertexIndex = new Dictionary<TVertex, int>(VisitedGraph.VertexCount);
            int i = 0;
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                vertexIndex[v] = i++;
            }
            return (v) => vertexIndex[v];
        }



        /// <summary>
        /// Seed 0 leaves the generator null (the first entry is then the pivot), a negative seed gives a time-seeded generator, and a
        /// positive seed gives a reproducible one.
        /// </summary>
        private void InitialiseRandomGenerator()
        {
            if (mRandomSeed == 0)
            {
                mRandomGenerator = null;
            }
            else if (mRandomSeed < 0)
            {
                mRandomGenerator = new System.Random();
            }
            else
            {
                mRandomGenerator = new System.Random(mRandomSeed);
            }
        }
        /// <summary>
        /// Builds one VtxData per vertex, where slot 0 holds the vertex itself with weight minus
        /// the sum of its incident edge weights, and the remaining slots hold distinct neighbours
        /// with merged weights. For example, edges to vertex 2 of weight 1.5 twice and to vertex 3
        /// of weight 2 give edges [v,2,3] and ewgts [-5,3,2].
        /// </summary>
        private VtxData[] BuildVtxDataGraph()
        {
            int n = VisitedGraph.VertexCount;
            VtxData[] graph = new VtxData[n + 1];
            // Maps a neighbour index to its slot in tempEdges, or -1 if it has not been seen yet
            // for the current vertex; this is how parallel edges are merged.
            int[] tempadjTab = new int[n + 1];
            for (int i2 = 0; i2 <= n; i2++)
            {
                tempadjTab[i2] = -1;
            }
            List<int> tempEdges = new List<int>();
            List<double> tempWeights = new List<double>();
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                int vsym = GetVertexIndex1(v);
                tempEdges.Add(vsym);
                tempWeights.Add(0);
                double sum = 0;
                foreach (TEdge e in VisitedGraph.UEdges(v))
                {
                    TVertex adj = VisitedGraph.Opposite(e, v);
                    int adjsym = GetVertexIndex1(adj);
                    // Self-loops are skipped entirely: they add nothing to the diagonal sum and
                    // get no slot.
                    if (adjsym != vsym)
                    {
                        var ewgt = GetEdgeWeight(e);
                        sum += ewgt;
                        int adji = tempadjTab[adjsym];
                        if (adji < 0)
                        {
                            tempadjTab[adjsym] = tempEdges.Count;
                            tempEdges.Add(adjsym);
                            tempWeights.Add(ewgt);
                        }
                        else
                        {
                            tempWeights[adji] += ewgt;
                        }
                    }
                }
                // Slot 0 was added with a zero weight as a placeholder; it is overwritten only
                // once the sum of the neighbour weights is known.
                tempWeights[0] = -sum;
                graph[vsym] = new VtxData(1, tempEdges.ToArray(), tempWeights.ToArray());
                // Only the entries touched for this vertex are reset, so the table is back to all
                // -1 for the next vertex without an O(n) clear.
                foreach (int j in tempEdges)
                {
                    tempadjTab[j] = -1;
                }
                tempEdges.Clear();
                tempWeights.Clear();
            }
            return graph;
        }

        private double DoFiedlerOrdering(double[] place, VtxData[] graph, int n, int[] ordering, int[] inv_ordering)
        {
            // Requests at most six eigenvectors, and never more than VertexCount - 1.
            int neigvecs = System.Math.Min(6, VisitedGraph.VertexCount - 1);
            LaplacianEigenvectorAlgorithm<TGraph, TVertex, TEdge> computeLaplacian
                     = new LaplacianEigenvectorAlgorithm<TGraph, TVertex, TEdge>(VisitedGraph, EdgeWeight, mVertexIndex, false, neigvecs);
            computeLaplacian.Compute();
            int dim = computeLaplacian.NUMOP;
            place[0] = 0.0;
            // The eigenvector is indexed by the 0-based vertex index, so its entry i becomes the
            // place of vertex i + 1.
            double[] vec = computeLaplacian.GetEigenVector(1);
            // assign order values
            for (int i = 0; i < VisitedGraph.VertexCount; i++)
            {
                place[i + 1] = vec[i];
            }
            // simply use the two vectors for direct placement
            MedianIteration.PlaceToOrdering(place, ordering, inv_ordering, n);

            // compute the initial solution's linear arrangement cost
            double cost = MedianIteration.ComputeAbsEnergy(inv_ordering, graph, n);
            // The returned cost becomes the baseline; median refinement keeps only results whose
            // cost does not exceed it.
            return cost;
        }

        private double DoMedianRefinement(double[] place, VtxData[] graph, int n, double initialCost, int[] ordering, int[] inv_ordering)
        {
            // Updates place, ordering and inv_ordering in place and returns the final cost.
            double retval = MedianIteration.DoMedianRefinement(place, graph, n, this.mMedianIterations, initialCost, ordering, inv_ordering);
            return retval;
        }
        #endregion Helpers

        /// <summary>
        /// A per-vertex adjacency record in which edges and ewgts stay index-aligned; median
        /// selection permutes both arrays together from slot 1 up, and slot 0 (the vertex itself)
        /// is never moved.
        /// </summary>
        class VtxData
        {
            public int vwgt;      // vertex weight
            public int nedges;      // number of neigbors
            public int[] edges;    // NUMBER OF THE NEIGBORING NODES
            public double[] ewgts;    // WEIGHTS OF THE EDGES

            public VtxData(int vertexWeight, int[] adjVertexArray, double[] adjWeightArray)
            {
                vwgt = vertexWeight;
                nedges = adjVertexArray.GetLength(0);
                edges = adjVertexArray;
                ewgts = adjWeightArray;
            }

        }
        /// <summary>
        /// Holds the arrangement arithmetic: cost evaluation, quickselect-based medians, and a
        /// randomized quicksort that turns places into orderings. All of them work on 1-based
        /// arrays.
        /// </summary>
        static class MedianIteration
        {
            /// <summary>
            /// Draws the pivots of SplitByPlace and SplitByPlaceWeighted; when null (seed 0) the
            /// first entry of the range is the pivot.
            /// </summary>
            public static System.Random RandomGenerator;
            // computes the cost of the arrangement
            public static double ComputeAbsEnergy(int[] int_place, VtxData[] graph, int n)
            {
                double energy = 0.0;
                // The weighted test looks only at vertex 1; BuildVtxDataGraph always supplies
                // ewgts.
                bool weighted = graph[1].ewgts != null;
                for (int i = 1; i <= n; i++)
                {
                    double my_place = int_place[i];
                    VtxData edges = graph[i];

                    for (int k = 0; k < edges.nedges; k++)
                    {
                        int neigh = edges.edges[k];
                        // Skipping neigh == i excludes slot 0, which holds the vertex itself and
                        // its negative diagonal weight.
                        if (i != neigh)
                        {
                            double neigh_place = int_place[neigh];
                            double weight = weighted ? edges.ewgts[k] : 1;
                            // Subtracting 1 makes edges between adjacent positions cost nothing.
                            // For example, a weight-2 edge between positions 3 and 5 adds 2·(2−1)
                            // = 2 from each endpoint.
                            energy += weight * (System.Math.Abs(my_place - neigh_place) - 1);
                        }
                    }
                }
                // Each undirected edge is met once from each endpoint's list, so halving counts it
                // once; the example above totals 4, which becomes 2.
                energy /= 2.0;
                return energy;
            }
            /// <summary>
            /// Runs a fixed number of sweeps on copies of the three arrays, and copies a sweep's
            /// result back only if its cost is not higher.
            /// </summary>
            public static double DoMedianRefinement(double[] place, VtxData[] graph, int n, int iterations,
                double initialCost, int[] ordering, int[] inv_ordering)
            {
                int n1 = n + 1;
                double[] tmppl = new double[n1];
                int[] tmpord = new int[n1];
                int[] tmpinvord = new int[n1];
                for (int i = 0; i < n1; i++)
                {
                    tmppl[i] = place[i];
                    tmpord[i] = ordering[i];
                    tmpinvord[i] = inv_ordering[i];
                }
                double cost = initialCost;

                // Rejected sweeps do not reset tmppl, so the next sweep continues from the
                // rejected places rather than from the last accepted ones.
                for (int i = 1; i <= iterations; i++)
                {
                    // compute median for every vertex
                    for (int v = 1; v <= n; v++)
                    {
                        // Slots 1..nedges−1 are the real neighbours; tmppl is updated immediately,
                        // so vertices later in the same sweep see the new values.
                        double new_pl = ComputeMedianWeighted(graph[v].edges, graph[v].ewgts, 1, graph[v].nedges - 1, tmppl);
                        tmppl[v] = new_pl;
                    }

                    // convert medians to ordering and inverse ordering (quicksort)
                    PlaceToOrdering(tmppl, tmpord, tmpinvord, n);

                    // The cost is measured on the integer positions from the sort, not on the
                    // real-valued places.
                    double nxtCost = ComputeAbsEnergy(tmpinvord, graph, n);

                    // only take the result if its better
                    if (nxtCost <= cost)
                    {
                        // Using <= also accepts equal-cost orders, which lets the arrangement keep
                        // moving across plateaus.
                        cost = nxtCost;
                        for (int k = 0; k < n1; k++)
                        {
                            place[k] = tmppl[k];
                            ordering[k] = tmpord[k];
                            inv_ordering[k] = tmpinvord[k];
                        }
                    }
                }
                return cost;
            }
            /// <summary>
            /// Runs median sweeps on place directly, without any cost check, then sorts to obtain
            /// ordering and rebuilds inv_ordering from it.
            /// </summary>
            public static void MedianRefinement(double[] place, VtxData[] graph, int n, int iterations,
                int[] ordering, int[] inv_ordering)
            {
                // Chooses between the plain median and the weighted median for the whole run,
                // based on vertex 1 only.
                bool weighted = graph[1].ewgts != null;

                // spread the nodes according to the median of their neigbors
                if (!weighted)
                {
                    for (int i = 1; i <= iterations; i++)
                    {
                        for (int j = 1; j <= n; j++)
                        {
                            double median = ComputeMedian(graph[j].edges, 1,
                                graph[j].nedges - 1, place);
                            place[j] = median;
                        }
                    }
                }
                else
                {
                    for (int i = 1; i <= iterations; i++)
                    {
                        for (int j = 1; j <= n; j++)
                        {
                            double median = ComputeMedianWeighted(graph[j].edges, graph[j].ewgts, 1,
                                graph[j].nedges - 1, place);
                            place[j] = median;
                        }
                    }
                }

                // convert the func sequence to an ordering sequence
                PlaceToOrdering(place, ordering, n);

                // compute the reverse ordering
                for (int i = 1; i <= n; i++)
                {
                    // Inverts the permutation: the vertex at position i is given position i.
                    inv_ordering[ordering[i]] = i;
                }

            }

            /// <summary>
            /// Partitions nodes[first..last] by place around a random pivot. Afterwards the pivot
            /// sits at middle, elements to its left have place &lt;= pivot, and elements to its
            /// right have place &gt;= pivot.
            /// </summary>
            public static void SplitByPlace(double[] place, int[] nodes, int first, int last, out int middle)
            {
                // Random.Next excludes its upper bound, so last + 1 makes last eligible as the
                // pivot.
                int rand_index = (RandomGenerator == null) ? first : RandomGenerator.Next(first, last + 1);

                int tmp = nodes[rand_index];
                nodes[rand_index] = nodes[first];
                nodes[first] = tmp;
                // The pivot is parked at first while the scan runs over first + 1..last.
                double pivot = place[tmp];

                int left = first + 1;
                int right = last;
                while (true)
                {   // we know that basically pivot is already at position first
                    // now we want to find pivot's final middle pos
                    // left=first+1, right=last
                    // now we move from left + and right - to sort out smaller and larger fs
                    // we stop at the places where nodes[left]>=pivot and nodes[right]<=pivot
                    while (left < right && place[nodes[left]] < pivot)
                    {
                        left++;
                    }
                    while (left < right && place[nodes[right]] > pivot)
                    {
                        right--;
                    }
                    if (left < right)
                    {   // swap the two nodes
                        int swaptmp = nodes[left];
                        nodes[left] = nodes[right];
                        nodes[right] = swaptmp;
                        left++;
                        right--;
                    }
                    // if we have gone to far right=left-1 and we can stop
                    if (left >= right)
                    {
                        break;
                    }
                }
                // fix the end
                if (place[nodes[left]] > pivot)
                {
                    // Steps back so that the element swapped into first is not larger than the
                    // pivot. For example, with places [5,3,8,1] and pivot 5, the swap gives
                    // [5,3,1,8], left stops on 8, and stepping back gives middle = 2 and the
                    // result [1,3,5,8].
                    --left;
                }
                // now we have left==right or right+1==left
                // we choose the lower value to be the middle
                middle = left;
                // Swaps the pivot into its final slot; the element previously at middle moves to
                // first.
                nodes[first] = nodes[middle];
                nodes[middle] = tmp;
            }
            /// <summary>
            /// Same partition as SplitByPlace, but every move of nodes is mirrored in weights so
            /// that each neighbour keeps its own edge weight.
            /// </summary>
            public static void SplitByPlaceWeighted(double[] place, int[] nodes, double[] weights, int first, int last, out int middle)
            {
                int rand_index = (RandomGenerator == null) ? first : RandomGenerator.Next(first, last + 1);

                int nstmp = nodes[rand_index];
                double wtmp = weights[rand_index];
                nodes[rand_index] = nodes[first];
                weights[rand_index] = weights[first];
                nodes[first] = nstmp;
                weights[first] = wtmp;
                double pivot = place[nstmp];

                int left = first + 1;
                int right = last;
                while (true)
                {   // we know that basically pivot is already at position first
                    // now we want to find pivot's final middle pos
                    // left=first+1, right=last
                    // now we move from left + and right - to sort out smaller and larger fs
                    // we stop at the places where nodes[left]>=pivot and nodes[right]<=pivot
                    while (left < right && place[nodes[left]] < pivot)
                    {
                        left++;
                    }
                    while (left < right && place[nodes[right]] > pivot)
                    {
                        right--;
                    }
                    if (left < right)
                    {   // swap the two nodes
                        int swapNstmp = nodes[left];
                        double swapWeitmp = weights[left];

                        nodes[left] = nodes[right];
                        weights[left] = weights[right];

                        nodes[right] = swapNstmp;
                        weights[right] = swapWeitmp;

                        left++;
                        right--;
                    }
                    // if we have gone to far right=left-1 and we can stop
                    if (left >= right)
                    {
                        break;
                    }
                }
                // fix the end
                if (place[nodes[left]] > pivot)
                {
                    --left;
                }
                // now we have left==right or right+1==left
                // we choose the lower value to be the middle
                middle = left;

                // weights[first] still holds the pivot's weight, so it is read again here before
                // the final swap.
                wtmp = weights[first];
                nodes[first] = nodes[middle];
                weights[first] = weights[middle];
                nodes[middle] = nstmp;
                weights[middle] = wtmp;
            }
            /// <summary>
            /// Runs quickselect for the element whose sorted slot is pos, narrowing [left, right]
            /// after each partition, then returns that element's place or an average with the
            /// next-larger place. For example, left=1 and right=4 give pos=2, and (1−4)%2 is −1 in
            /// C#, so isOdd is false and place[nodes[2]] is returned.
            /// </summary>
            public static double ComputeMedian(int[] nodes, int left, int right, double[] place)
            {
                // A vertex with no neighbours (an empty range) keeps its place; slot 0 holds the
                // vertex itself.
                if (left > right)
                    return place[nodes[0]];
                int middle, v;
                int pos = left + (right - left) / 2;
                // C# % keeps the sign of the dividend, so the test compares against zero rather
                // than against 1.
                bool isOdd = ((left - right) % 2 == 0);
                int startright = right;

                while (left < right)
                {

                    SplitByPlace(place, nodes, left, right, out middle);

                    if (middle == pos)
                    {
                        break;
                    }
                    else if (middle > pos)
                    {
                        right = middle - 1;
                    }
                    else if (middle < pos)
                    {
                        left = middle + 1;
                    }
                }
                v = pos;
                if (!isOdd)
                {
                    return place[nodes[v]];
                }
                // The partitions guarantee that nothing left of pos is larger, so the smallest
                // place among pos + 1..right is the next value in sorted order.
                double min = place[nodes[v + 1]];

                // If the search range closed below pos, the scan is widened back to the original
                // right end.
                if (v > right)
                {
                    right = startright;
                }
                for (int i = pos + 2; i <= right; i++)
                {
                    if (place[nodes[i]] < min)
                    {
                        min = place[nodes[i]];
                    }
                }

                return (place[nodes[v]] + min) / 2;
            }

            /// <summary>
            /// Weighted quickselect: it finds the neighbour where the running sum of weights, taken
            /// in place order, crosses half of the total weight, and returns that neighbour's place
            /// or a midpoint with an adjacent value.
            /// </summary>
            public static double ComputeMedianWeighted(int[] nodes, double[] weights, int left, int right, double[] place)
            {
                // A vertex with no neighbours (an empty range) keeps its place; slot 0 holds the
                // vertex itself.
                if (left > right)
                    return place[nodes[0]];
                double lineWeight = 0;
                for (int i = left; i <= right; i++)
                {
                    lineWeight += weights[i];
                }
                // Half of the total neighbour weight is the target for the cumulative sum.
                double meanHeight = lineWeight / 2;
                double cumul;
                int middle;
                double partSum = 0;

                int startright = right;
                int startleft = left;

                // first find the node, where the median is located
                middle = left;
                cumul = weights[middle];
                while (left < right)
                {
                    SplitByPlaceWeighted(place, nodes, weights, left, right, out middle);
                    // partSum carries the weight of everything already discarded to the left, so
                    // cumul is the total weight of all elements up to and including middle in
                    // place order.
                    cumul = partSum;
                    for (int i = left; i <= middle; i++)
                    {
                        cumul += weights[i];
                    }
                    // An exact hit means the weight splits evenly at middle.
                    if (cumul == meanHeight)
                    {
                        break;
                    }
                    else if (cumul > meanHeight)
                    {
                        right = middle - 1;
                    }
                    else if (cumul < meanHeight)
                    {
                        // Everything up to middle now lies below the target, so its weight becomes
                        // the new prefix.
                        left = middle + 1;
                        partSum = cumul;
                    }
                }
                // valid? blatant hack to avoid indexOutOfBounds
                if (middle == right + 1)
                {
                    // Moves the candidate back onto right and takes its weight off the prefix, so
                    // that cumul still ends at the candidate.
                    cumul -= weights[middle];
                    middle = right;
                }
                else if (middle == left - 1)
                {
                    middle = left;
                    cumul += weights[middle];
                }
                // WE HAVE FOUND THE ELEMENT WHERE W/2 ROUGHLY LIES            	                        
                if (cumul == meanHeight)
                {
                    //bring node v in the right order according to f(v), move down neighbour nodes
                    double min = place[nodes[middle + 1]];

                    // As in ComputeMedian, the search for the smallest larger place spans the
                    // original right end when the narrowed range ended at middle.
                    if (middle >= right)
                    {
                        right = startright;
                    }
                    for (int i = middle + 2; i <= right; i++)
                    {
                        if (place[nodes[i]] < min)
                        {
                            min = place[nodes[i]];
                        }
                    }
                    // An even weight split returns the midpoint between middle and the next-larger
                    // place. For example, places 1 and 3 give 2.
                    return (place[nodes[middle]] + min) / 2;
                }
                else if (cumul < meanHeight)
                {
                    //bring node v in the right order according to f(v), move down neighbour nodes

                    double min = place[nodes[middle + 1]];

                    if (middle >= right)
                    {
                        right = startright;
                    }
                    for (int i = middle + 2; i <= right; i++)
                    {
                        if (place[nodes[i]] < min)
                        {
                            min = place[nodes[i]];
                        }
                    }
                    // The half-weight point lies beyond middle, so the next-larger place is
                    // returned.
                    return min;
                }
                else if ((cumul - weights[middle]) == meanHeight)
                {
                    //bring node v in the right order according to f(v), move up neighbour nodes
                    double max = place[nodes[middle - 1]];

                    // For the search over smaller places, the left bound falls back to the
                    // original left when middle is at or before it.
                    if (middle <= left)
                    {
                        left = startleft;
                    }
                    for (int i = middle - 2; i >= left; i--)
                    {
                        if (place[nodes[i]] > max)
                        {
                            max = place[nodes[i]];
                        }
                    }
                    // Half the weight lies strictly before middle, so the result is the midpoint
                    // between the largest smaller place and middle's own place.
                    return (place[nodes[middle]] + max) / 2;
                }
                // Otherwise the half-weight point falls inside middle's own weight, and its place
                // is returned unchanged.
                return place[nodes[middle]];
            }

            // computes the ordering and the inverse ordering from the places
            public static void PlaceToOrdering(double[] place, int[] ordering, int[] int_place, int n)
            {
                // Resetting ordering to the identity makes the result depend only on place, not on
                // any previous ordering.
                for (int i = 1; i <= n; i++)
                {
                    ordering[i] = i;
                }
                QuicksortPlace(place, ordering, 1, n);
                for (int i = 1; i <= n; i++)
                {
                    // Builds the inverse permutation, so that int_place[v] is the 1-based position
                    // of vertex v.
                    int_place[ordering[i]] = i;
                }
            }

            /// <summary>
            /// Produces only the ordering; callers that need positions must invert it themselves,
            /// as MedianRefinement does.
            /// </summary>
            public static void PlaceToOrdering(double[] place, int[] ordering, int n)
            {
                for (int i = 1; i <= n; i++)
                {
                    ordering[i] = i;
                }
                QuicksortPlace(place, ordering, 1, n);
            }

            public static void QuicksortPlace(double[] place, int[] ordering, int first, int last)
            {
                if (first < last)
                {
                    int middle;
                    // Recursion excludes middle, because the partition has already placed it in
                    // its final slot.
                    SplitByPlace(place, ordering, first, last, out middle);
                    QuicksortPlace(place, ordering, first, middle - 1);
                    QuicksortPlace(place, ordering, middle + 1, last);

                }
            }
        }
    }
}
