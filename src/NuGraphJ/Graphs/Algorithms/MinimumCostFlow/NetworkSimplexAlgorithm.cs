/*
 * Solves a minimum-cost flow problem on a bidirectional graph with the primal network simplex
 * method, reading vertex supplies and edge costs and bounds through delegates. The constructor
 * turns vertices into Nodes and out-edges into Arcs. InternalCompute then runs DoAugmentNetwork,
 * which checks supplies against the supply type, folds lower bounds into supplies and builds a
 * starting spanning tree on an artificial root. Optional heuristic pivots follow, then the main
 * loop. Each pivot asks a PivotFinder for an entering arc and runs FindJoinNode, FindLeavingArc,
 * UpdateFlow, UpdateBasisTree and UpdatePotential in that order, all editing the shared tree
 * links, flows and potentials.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.MinimumCostFlow
{
    /// <summary>
    /// Results are read after computing through ProblemType, TotalCost, ArcFlow and NodePotential;
    /// ProblemType reads Infeasible until InternalCompute sets the outcome.
    /// </summary>
    public sealed class NetworkSimplexAlgorithm<TGraph, TVertex, TEdge> :
        GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Int32.MaxValue is read as unlimited capacity throughout, and a pivot amount that reaches
        /// it is reported as unbounded.
        /// </summary>
        private const Int32 MAX = Int32.MaxValue;
        private const Int32 INF = Int32.MaxValue;

        #region Type declarations...

        /// <summary>
        /// The numeric value is the sign StateValue feeds into ReducedCost. For an arc at its lower
        /// bound, a negative reduced cost means raising flow pays. At the upper bound the sign is
        /// flipped, so lowering flow pays. Tree arcs get 0 and are never eligible.
        /// </summary>
        private enum ArcState
        {
            Upper = -1,
            Tree = 0,
            Lower = 1
        }

        /// <summary>
        /// A vertex of the basis spanning tree. Parent and Predecessor give its tree link, and
        /// Orientation is true when the node is the Source of its Predecessor arc, so the arc
        /// points to the parent. SuccessorCount is the subtree size including the node. Thread and
        /// ReverseThread form a circular preorder list in which LastSuccessor is the subtree's
        /// final node.
        /// </summary>
        private class Node
        {
            public Node(Int32 index, Int32 supply)
            {
                Index = index;
                Supply = supply;
                Potential = 0;
                Parent = null;
                Predecessor = null;
                Orientation = false;
                SuccessorCount = 0;
                Thread = null;
                ReverseThread = null;
                LastSuccessor = null;
                NextDirty = null;
            }
            public Int32 Index;
            public Int32 Supply;
            public Int32 Potential;
            public Node Parent;
            public Arc Predecessor;
            public Boolean Orientation;
            public Int32 SuccessorCount;
            public Node Thread;
            public Node ReverseThread;
            public Node LastSuccessor;
            /// <summary>
            /// Link of the temporary stack built by StartDirtyList and PushDirtyList inside
            /// UpdateBasisTree.
            /// </summary>
            public Node NextDirty;
        }

        /// <summary>
        /// One arc of the working network, either a graph edge or an artificial arc to or from the
        /// root; Index is its position in mArcArray.
        /// </summary>
        private class Arc
        {
            #region Constructors

            public Arc(Int32 index, Node source, Node target)
                : this(index, source, target, 0, 0, 0)
            {
            }

            /// <summary>
            /// Capacity starts as upper minus lower; DoAugmentNetwork recomputes it for graph arcs,
            /// and artificial arcs overwrite it with Int32.MaxValue.
            /// </summary>
            public Arc(Int32 index, Node source, Node target, Int32 lower, Int32 upper, Int32 cost)
            {
                Index = index;
                Source = source;
                Target = target;
                Cost = cost;
                Lower = lower;
                Upper = upper;
                Capacity = upper - lower;
                Flow = 0;
                State = ArcState.Lower;
            }
            #endregion

            #region Properties etc?

            public Int32 ReducedCost
            {
                get
                {
                    // Example: Cost 5, source potential 2 and target potential 10 give 5 + 2 - 10
                    // = -3. At Lower this reports -3 and the arc is eligible; at Upper it reports
                    // 3 and is not; in the tree it is 0.
                    return StateValue * (Cost + Source.Potential - Target.Potential);
                }
            }

            /// <summary>
            /// Used when an entering arc is itself the bottleneck and only moves to its other
            /// bound; a Tree arc is left as it is.
            /// </summary>
            public void FlipState()
            {
                if (State == ArcState.Upper)
                    State = ArcState.Lower;
                else if (State == ArcState.Lower)
                    State = ArcState.Upper;
            }

            /// <summary>
            /// UpdateFlow multiplies the pivot amount by this value, so an arc entering from its
            /// upper bound has its flow lowered.
            /// </summary>
            public int StateValue
            {
                get
                {
                    ArcState st = State;
                    int rc = 0;
                    if (st == ArcState.Upper)
                    {
                        rc = -1;
                    }
                    else if (st == ArcState.Tree)
                    {
                        rc = 0;
                    }
                    else if (st == ArcState.Lower)
                    {
                        rc = 1;
                    }
                    return rc;
                }
            }
            #endregion

            public Int32 Index;
            public Node Source;
            public Node Target;
            public Int32 Cost;
            public Int32 Lower;
            public Int32 Upper;
            /// <summary>
            /// Room above the lower bound; Int32.MaxValue here counts as unlimited.
            /// </summary>
            public Int32 Capacity;
            /// <summary>
            /// Measured above the lower bound while solving; DoNetworkSimplex adds the lower bound
            /// back at the end.
            /// </summary>
            public Int32 Flow;
            public ArcState State;
        }

        /// <summary>
        /// Chooses the entering arc for each pivot. It copies mSearchArcCount when built, so it
        /// must be created after DoAugmentNetwork has set that count, and it scans only arcs at
        /// positions below it.
        /// </summary>
        private abstract class PivotFinder
        {
            #region Constructors

            public PivotFinder(NetworkSimplexAlgorithm<TGraph, TVertex, TEdge> nsa)
            {
                // Holds the same list object as the algorithm, so reduced costs are read live as
                // potentials and states change.
                mArcArray = nsa.mArcArray;
                mSearchArcCount = nsa.mSearchArcCount;
            }
            #endregion

            #region Methods

            /// <summary>
            /// Each finder here returns false with inArc null when no scanned arc has a negative
            /// reduced cost, which ends the simplex loop.
            /// </summary>
            public abstract Boolean FindEnteringArc(out Arc inArc);
            #endregion

            #region Member variables

            protected List<Arc> mArcArray;
            protected readonly Int32 mSearchArcCount;
            #endregion
        }

        /// <summary>
        /// Takes the first arc with a negative reduced cost, scanning round-robin from just after
        /// the previous choice.
        /// </summary>
        private class FirstEligiblePivotFinder : PivotFinder
        {
            #region Constructors

            public FirstEligiblePivotFinder(NetworkSimplexAlgorithm<TGraph, TVertex, TEdge> nsa)
                : base(nsa)
            {
                mNextIndex = 0;
            }
            #endregion

            #region public Boolean FindEnteringArc(out Arc inArc)

            public override Boolean FindEnteringArc(out Arc inArc)
            {
                inArc = null;
                // The two loops cover the stored position to the end, then the start back to it,
                // so each searchable arc is visited once.
                for (Int32 i = mNextIndex; i < mSearchArcCount; i += 1)
                {
                    Arc arc = mArcArray[i];
                    if (arc.ReducedCost < 0)
                    {
                        inArc = arc;
                        // The next call starts after this arc; when it was the last arc, the first
                        // loop is empty and the search effectively restarts at 0.
                        mNextIndex = i + 1;
                        return true;
                    }
                }
                for (Int32 i = 0; i < mNextIndex; i += 1)
                {
                    Arc arc = mArcArray[i];
                    if (arc.ReducedCost < 0)
                    {
                        inArc = arc;
                        mNextIndex = i + 1;
                        return true;
                    }
                }
                return false;
            }
            #endregion

            #region Member variables

            private Int32 mNextIndex;
            #endregion
        }

        /// <summary>
        /// Scans every searchable arc on each call; ties keep the earliest arc because only a
        /// strictly smaller value replaces the choice.
        /// </summary>
        private class BestEligiblePivotFinder : PivotFinder
        {
            #region Constructors

            public BestEligiblePivotFinder(NetworkSimplexAlgorithm<TGraph, TVertex, TEdge> nsa)
                : base(nsa)
            {
            }
            #endregion

            #region public Boolean FindEnteringArc(out Arc inArc)

            public override Boolean FindEnteringArc(out Arc inArc)
            {
                inArc = null;
                Int32 minRC = 0;
                for (Int32 i = 0; i < mSearchArcCount; i += 1)
                {
                    Arc arc = mArcArray[i];
                    Int32 rc = arc.ReducedCost;
                    if (rc < minRC)
                    {
                        minRC = rc;
                        inArc = arc;
                    }
                }
                return minRC < 0;
            }
            #endregion
        }

        /// <summary>
        /// Scans arcs in blocks and stops after the first block that ends with a negative best,
        /// returning the most negative arc seen in this call so far.
        /// </summary>
        private class BlockSearchPivotFinder : PivotFinder
        {
            #region Constructors

            public BlockSearchPivotFinder(NetworkSimplexAlgorithm<TGraph, TVertex, TEdge> nsa)
                : base(nsa)
            {
                mNextIndex = 0;
                // Example: 400 searchable arcs give blocks of 20; 50 arcs give floor(7.07) = 7,
                // raised to the minimum of 10.
                mBlockSize = Math.Max((Int32)(mBlockSizeFactor * Math.Sqrt(mSearchArcCount)), mMinimumBlockSize);
            }
            #endregion

            #region public Boolean FindEnteringArc(out Arc inArc)

            public override Boolean FindEnteringArc(out Arc inArc)
            {
                inArc = null;
                Int32 iniIndex = 0;
                Int32 minRC = 0;
                // The block counter carries over from the first loop into the wrapped second loop,
                // so a block can straddle the end of the list.
                Int32 cnt = mBlockSize;
                for (Int32 i = mNextIndex; i < mSearchArcCount; i += 1)
                {
                    iniIndex = i;
                    Arc arc = mArcArray[i];
                    Int32 rc = arc.ReducedCost;
                    if (rc < minRC)
                    {
                        minRC = rc;
                        inArc = arc;
                    }
                    if (--cnt == 0)
                    {
                        if (minRC < 0)
                        {
                            // The next call starts at the last arc scanned here, so that arc is
                            // read again.
                            mNextIndex = iniIndex;
                            return true;
                        }
                        cnt = mBlockSize;
                    }
                }
                for (Int32 i = 0; i < mNextIndex; i += 1)
                {
                    iniIndex = i;
                    Arc arc = mArcArray[i];
                    Int32 rc = arc.ReducedCost;
                    if (rc < minRC)
                    {
                        minRC = rc;
                        inArc = arc;
                    }
                    if (--cnt == 0)
                    {
                        if (minRC < 0)
                        {
                            mNextIndex = iniIndex;
                            return true;
                        }
                        cnt = mBlockSize;
                    }
                }
                // Reached after a full cycle; a final partial block is still accepted if any arc
                // in the scan was eligible.
                if (minRC >= 0)
                    return false;
                mNextIndex = iniIndex;
                return true;
            }
            #endregion

            #region Member variables

            private readonly Double mBlockSizeFactor = 1.0;
            private readonly Int32 mMinimumBlockSize = 10;
            private Int32 mBlockSize;
            private Int32 mNextIndex;
            #endregion
        }

        /// <summary>
        /// Keeps the eligible arcs found by a major scan. For a few following calls, the minor
        /// iterations, it picks the best arc from that list alone before rescanning everything.
        /// </summary>
        private class CandidateListPivotFinder : PivotFinder
        {
            #region Constructors

            public CandidateListPivotFinder(NetworkSimplexAlgorithm<TGraph, TVertex, TEdge> nsa)
                : base(nsa)
            {
                mNextIndex = 0;
                // Example: 10000 searchable arcs give a square root of 100, a list of max(25, 10)
                // = 25 and a minor limit of max(2, 3) = 3.
                mListLength = Math.Max((Int32)(mListLengthFactor * Math.Sqrt(mSearchArcCount)), mMinimumListLength);
                mMinorLimit = Math.Max((Int32)(mMinorLimitFactor * mListLength), mMinimumMinorLimit);
                mCurrLength = mMinorCount = 0;
                mCandidates = new Arc[mListLength];
            }
            #endregion

            #region public Boolean FindEnteringArc(out Arc inArc)

            public override Boolean FindEnteringArc(out Arc inArc)
            {
                inArc = null;
                Int32 minRC = 0;
                Int32 c = 0;
                // A minor iteration runs only while the list is non-empty and fewer than
                // mMinorLimit rounds have run since the last major scan.
                if (mCurrLength > 0 && mMinorCount < mMinorLimit)
                {
                    mMinorCount += 1;
                    minRC = 0;
                    for (c = 0; c < mCurrLength; ++c)
                    {
                        Arc arc = mCandidates[c];
                        Int32 rc = arc.ReducedCost;
                        if (rc < minRC)
                        {
                            minRC = rc;
                            inArc = arc;
                        }
                        else if (rc >= 0)
                        {
                            // Swap-remove: the last candidate moves into slot c and c is
                            // decremented so that slot is checked again; arcs still negative but
                            // not the best stay listed.
                            mCandidates[c--] = mCandidates[--mCurrLength];
                        }
                    }
                    if (minRC < 0)
                    {
                        return true;
                    }
                }

                minRC = 0;
                // Major scan: the list is rebuilt, collecting eligible arcs round-robin from
                // mNextIndex until it is full or every searchable arc has been seen.
                mCurrLength = 0;
                Int32 upper = mSearchArcCount;
                for (Int32 e = mNextIndex; e != upper; ++e)
                {
                    c = e;
                    Arc arc = mArcArray[e];
                    Int32 rc = arc.ReducedCost;
                    if (rc < 0)
                    {
                        mCandidates[mCurrLength++] = arc;
                        if (rc < minRC)
                        {
                            minRC = rc;
                            inArc = arc;
                        }
                        if (mCurrLength == mListLength)
                        {
                            // The major scan counts as the first round, and the next major scan
                            // resumes at the arc that filled the list.
                            mMinorCount = 1;
                            mNextIndex = c;
                            return true;
                        }
                    }
                }
                for (Int32 e = 0; e != mNextIndex; ++e)
                {
                    c = e;
                    Arc arc = mArcArray[e];
                    Int32 rc = arc.ReducedCost;
                    if (rc < 0)
                    {
                        mCandidates[mCurrLength++] = arc;
                        if (rc < minRC)
                        {
                            minRC = rc;
                            inArc = arc;
                        }
                        if (mCurrLength == mListLength)
                        {
                            mMinorCount = 1;
                            mNextIndex = c;
                            return true;
                        }
                    }
                }
                // No eligible arc among all searchable arcs means the current tree is optimal.
                if (mCurrLength == 0)
                    return false;
                mMinorCount = 1;
                mNextIndex = c;
                return true;
            }
            #endregion

            #region Member variables

            private readonly Double mListLengthFactor = 0.25;
            private readonly Int32 mMinimumListLength = 10;
            private readonly Double mMinorLimitFactor = 0.1;
            private readonly Int32 mMinimumMinorLimit = 3;
            private Int32 mListLength;
            private Int32 mMinorLimit;
            private Int32 mCurrLength;
            private Int32 mMinorCount;
            private Int32 mNextIndex;
            private Arc[] mCandidates;
            #endregion
        }

        /// <summary>
        /// Like CandidateListPivotFinder it keeps candidates between calls, but it tops the list up
        /// from a new block on every call instead of working in rounds.
        /// </summary>
        private class AlteringListPivotFinder : PivotFinder
        {
            #region Constructors

            public AlteringListPivotFinder(NetworkSimplexAlgorithm<TGraph, TVertex, TEdge> nsa)
                : base(nsa)
            {
                mNextIndex = 0;
                // The block is √(arc count), at least 10; a tenth of it, at least 3, of the best
                // candidates is kept from one pivot to the next.
                mBlockSize = Math.Max((Int32)(mBlockSizeFactor * Math.Sqrt(mSearchArcCount)), mMinimumBlockSize);
                mHeadLength = Math.Max((Int32)(mHeadLengthFactor * mBlockSize), mMinimumHeadLength);
                mCandidates = new List<Arc>(mHeadLength + mBlockSize);
            }
            #endregion

            #region public Boolean FindEnteringArc(out Arc inArc)

            /// <summary>
            /// The kept candidates that are still eligible are joined by the eligible arcs of the
            /// next block, scanning on from where the last search stopped and wrapping around;
            /// further blocks are scanned while the list is empty. The best candidate enters, and
            /// only the few best of the rest are kept for the next call.
            /// </summary>
            public override Boolean FindEnteringArc(out Arc inArc)
            {
                inArc = null;
                // Kept candidates are re-tested against the current potentials and states, and the
                // ineligible ones are dropped before new arcs are added.
                mCandidates.RemoveAll(arc => arc.ReducedCost >= 0);

                Int32 cnt = mBlockSize;
                Int32 limit = mHeadLength + mBlockSize;
                // The scanned counter limits the loop to one pass over all searchable arcs, so it
                // ends even when nothing is eligible; mNextIndex keeps its place across calls.
                for (Int32 scanned = 0; scanned < mSearchArcCount; ++scanned)
                {
                    Arc arc = mArcArray[mNextIndex];
                    // A kept candidate can be met again in the scan, so Contains keeps it from
                    // being listed twice; this is a linear search of the list.
                    if (arc.ReducedCost < 0 && !mCandidates.Contains(arc))
                        mCandidates.Add(arc);
                    if (++mNextIndex == mSearchArcCount)
                        mNextIndex = 0;
                    if (--cnt == 0)
                    {
                        if (mCandidates.Count > 0)
                            break;
                        cnt = mBlockSize;
                    }
                    // The list never grows past head plus one block, the capacity reserved in the
                    // constructor.
                    if (mCandidates.Count == limit)
                        break;
                }
                if (mCandidates.Count == 0)
                    return false;

                // Most negative reduced cost first; the head of the list is kept.
                mCandidates.Sort((a1, a2) => a1.ReducedCost.CompareTo(a2.ReducedCost));
                inArc = mCandidates[0];
                // The entering arc is not kept, since the pivot makes it a tree arc or moves it to
                // its other bound.
                mCandidates.RemoveAt(0);
                if (mCandidates.Count > mHeadLength)
                    mCandidates.RemoveRange(mHeadLength, mCandidates.Count - mHeadLength);
                return true;
            }
            #endregion

            #region Member variables

            private readonly Double mBlockSizeFactor = 1.0;
            private readonly Int32 mMinimumBlockSize = 10;
            private readonly Double mHeadLengthFactor = 0.1;
            private readonly Int32 mMinimumHeadLength = 3;
            private Int32 mBlockSize;
            private Int32 mHeadLength;
            private Int32 mNextIndex;
            private List<Arc> mCandidates;
            #endregion
        }
        #endregion
        #region Utility methods

        /// <summary>
        /// Starts the stack of nodes whose Thread link was changed; the given node is its only
        /// entry.
        /// </summary>
        private Node StartDirtyList(Node node)
        {
            node.NextDirty = null;
            return node;
        }

        /// <summary>
        /// Pushes node on top of the stack; the returned node is the new head, so callers must keep
        /// the result.
        /// </summary>
        private Node PushDirtyList(Node dirtyList, Node node)
        {
            node.NextDirty = dirtyList;
            return node;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Defaults to block search, no heuristic pivots, no arc shuffling and no cancellation.
        /// </summary>
        public NetworkSimplexAlgorithm(TGraph visitedGraph,
                                       SupplyTypeEnum supplyType,
                                       Func<TVertex, Int32> supplyFunc,
                                       Func<TEdge, Int32> costFunc,
                                       Func<TEdge, Int32> lowerFunc,
                                       Func<TEdge, Int32> upperFunc)
            : this(visitedGraph, supplyType, supplyFunc, costFunc, lowerFunc, upperFunc,
                   PivotTypeEnum.BlockSearch, false, false, NgCancellationToken.None)
        {
        }

        /// <summary>
        /// Only builds nodes and arcs from the graph; supplies, bounds and the starting tree are
        /// handled when computing. Null delegates fall back to supply 0, no lower bound, upper
        /// bound Int32.MaxValue and cost 1.
        /// </summary>
        public NetworkSimplexAlgorithm(TGraph visitedGraph,
                                       SupplyTypeEnum supplyType,
                                       Func<TVertex, Int32> supplyFunc,
                                       Func<TEdge, Int32> costFunc,
                                       Func<TEdge, Int32> lowerFunc,
                                       Func<TEdge, Int32> upperFunc,
                                       PivotTypeEnum pivotRule,
                                       Boolean pivotHeuristics,
                                       Boolean shuffleArcs,
                                       NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mProblemType = ProblemTypeEnum.Infeasible;

            mSupplyType = supplyType;
            mSumSupply = 0;
            mPivotRule = pivotRule;
            mPivotHeuristics = pivotHeuristics;
            mShuffleArcs = shuffleArcs;

            // the number of nodes in the problem is the number of vertices in the visited graph
            mNodeCount = VisitedGraph.VertexCount;
            // the total number of nodes is one more because of the artificial root node
            mTotalNodeCount = mNodeCount + 1;

            // Build vertex list to node array...
            mNodeArray = NgArray.CreateArrayList<Node>(mTotalNodeCount, null);
            mVertexNodeMap = new Dictionary<TVertex, Node>(mNodeCount);

            // mArcCount sums out-degrees, which equals the number of edges the next block
            // enumerates through OutEdges.
            mArcCount = 0;
            {
                Node node;
                Int32 supply;
                Int32 i = 0;
                Boolean haveSupplyFunction = (supplyFunc != null);
                foreach (TVertex u in VisitedGraph.Vertices)
                {
                    supply = haveSupplyFunction ? supplyFunc(u) : 0;
                    // Nodes are numbered in the order Vertices yields them, and the number is also
                    // the node's slot in mNodeArray; the slot after the last vertex is left for
                    // the root.
                    node = new Node(i++, supply);
                    mVertexNodeMap[u] = node;
                    mNodeArray[node.Index] = node;
                    mArcCount += VisitedGraph.OutDegree(u);
                }
            }

            // Build edge list to arc array...
            {
                // by default the part of arrayfor the artificial vertices is nil
                Int32 totalCount = mArcCount + 2 * mNodeCount;
                // Sized for every edge plus two artificial arcs per node, the most
                // DoAugmentNetwork creates when supplies do not sum to zero.
                mArcArray = NgArray.CreateArrayList<Arc>(totalCount, null);
                mEdgeArcMap = new Dictionary<TEdge, Arc>(mArcCount);

                mHaveLowerBound = (lowerFunc != null);
                Boolean haveUpperFunction = (upperFunc != null);
                Boolean haveCostFunction = (costFunc != null);

                // k is the stride used to spread arcs over the list when shuffling is on; without
                // it k equals the arc count and arcs keep enumeration order.
                Int32 k = (mShuffleArcs ? Math.Max((Int32)Math.Sqrt(mArcCount), 10) : mArcCount);
                Int32 Hope_ELEM_Num = 0;
                Int32 Hope_MIN_LF = 0;

                TVertex s;
                TVertex t;
                Int32 lower;
                Int32 upper;
                Int32 cost;
                Arc arc;
                foreach (TVertex u in VisitedGraph.Vertices)
                {
                    foreach (TEdge e in VisitedGraph.OutEdges(u))
                    {
                        s = VisitedGraph.Source(e);
                        t = VisitedGraph.Target(e);
                        lower = mHaveLowerBound ? lowerFunc(e) : 0;
                        // Without an upper delegate an edge is uncapacitated, since Int32.MaxValue
                        // is read as unlimited later on.
                        upper = haveUpperFunction ? upperFunc(e) : Int32.MaxValue;
                        cost = haveCostFunction ? costFunc(e) : 1;
                        arc = new Arc(Hope_ELEM_Num, mVertexNodeMap[s], mVertexNodeMap[t], lower, upper, cost);
                        mEdgeArcMap[e] = arc;
                        mArcArray[Hope_ELEM_Num] = arc;
                        // Positions advance by k and, past the end, restart at the next offset, so
                        // each index is filled once. Example: 25 arcs and k = 10 give positions 0,
                        // 10, 20, 1, 11, 21, ..., 9, 19.
                        if ((Hope_ELEM_Num += k) >= mArcCount)
                            Hope_ELEM_Num = ++Hope_MIN_LF;
                    }
                }
            }


        }
        #endregion

        #region Properties

        public ProblemTypeEnum ProblemType
        {
            get { return mProblemType; }
        }

        /// <summary>
        /// Sums flow times cost over graph edges only, so artificial arcs add nothing. Each product
        /// is formed in 64 bits, and after a solve the flows include lower bounds.
        /// </summary>
        public long TotalCost
        {
            get
            {
                long cost = 0;
                foreach (Arc arc in mEdgeArcMap.Values)
                {
                    cost += (long)arc.Flow * (long)arc.Cost;
                }
                return cost;
            }
        }

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for an edge that was not in the graph
        /// when the algorithm was built.
        /// </summary>
        public Int32 ArcFlow(TEdge edge)
        {
            Arc arc = mEdgeArcMap[edge];
            return arc.Flow;
        }

        public Int32 NodePotential(TVertex vertex)
        {
            Node node = mVertexNodeMap[vertex];
            return node.Potential;
        }
        #endregion

        #region Compute

        /// <summary>
        /// DoAugmentNetwork must come first: the pivots depend on the tree, shifted supplies and
        /// search count it sets up. An unlimited pivot during heuristic pivoting is reported as
        /// Unbounded.
        /// </summary>
        protected override void InternalCompute()
        {
            if (!DoAugmentNetwork())
            {
                mProblemType = ProblemTypeEnum.Infeasible;
                return;
            }

            if (mPivotHeuristics && !DoHeuristicPivoting())
            {
                mProblemType = ProblemTypeEnum.Unbounded;
                return;
            }

            mProblemType = DoNetworkSimplex();
        }

        /// <summary>
        /// Returns false, reported as infeasible, for an empty graph or for supplies that do not
        /// fit the supply type. Otherwise it shifts lower bounds into supplies, resets graph arcs
        /// and builds the starting basis.
        /// </summary>
        private Boolean DoAugmentNetwork()
        {
            if (mNodeCount == 0)
                return false;

            // check the consistency of the supply vertices
            mSumSupply = 0;
            Int32 k;
            for (k = 0; k < mNodeCount; ++k)
            {
                mSumSupply += mNodeArray[k].Supply;
            }
            // Supplies are accepted only when the type is GEQ and their sum is at most zero, or
            // the type is LEQ and their sum is at least zero. Any other combination, including any
            // other supply type, is reported as infeasible before any arcs are touched.
            if ((mSupplyType != SupplyTypeEnum.GEQ || mSumSupply > 0) &&
                (mSupplyType != SupplyTypeEnum.LEQ || mSumSupply < 0))
            {
                return false;
            }

            // Remove lower bound from the network
            // and reduce edgecapacities.
            if (mHaveLowerBound)
            {
                // The lower amount is treated as already sent from source to target, so capacity
                // shrinks by it and both supplies change. Example: lower 2 on u→v takes supply 5
                // at u to 3 and -5 at v to -3.
                for (k = 0; k < mArcCount; ++k)
                {
                    Arc arc = mArcArray[k];
                    Int32 lower = arc.Lower;

                    if (lower >= 0)
                    {
                        // An unlimited upper bound stays unlimited instead of dropping below
                        // Int32.MaxValue.
                        arc.Capacity = (arc.Upper < Int32.MaxValue) ? (arc.Upper - lower) : Int32.MaxValue;
                    }
                    else
                    {
                        // With a negative lower bound, upper - lower grows, and the test caps it
                        // at unlimited before it can pass Int32.MaxValue. Example: lower -5 with
                        // upper Int32.MaxValue - 3 fails the test and gets Int32.MaxValue.
                        arc.Capacity = (arc.Upper < (Int32.MaxValue + lower)) ? (arc.Upper - lower) : Int32.MaxValue;
                    }

                    arc.Source.Supply -= lower;
                    arc.Target.Supply += lower;
                }
            }
            else
            {
                for (k = 0; k < mArcCount; ++k)
                {
                    Arc arc = mArcArray[k];
                    arc.Capacity = arc.Upper;
                }
            }

            // find the maximum edge cost
            Int32 cMax = 0;
            for (Int32 j = 0; j < mArcCount; j++)
            {
                Arc arc = mArcArray[j];
                cMax = Math.Max(cMax, arc.Cost);
            }

            // cMax becomes the cost of the artificial arcs. Costs count as at least 0, so any path
            // of at most mNodeCount - 1 graph arcs costs less than one artificial arc. Example:
            // largest cost 4 and 3 nodes give 15.
            cMax = (cMax + 1) * mNodeCount;

            // Every graph arc starts outside the tree at its lower bound, with no flow above it.
            for (Int32 j = 0; j < mArcCount; j++)
            {
                Arc arc = mArcArray[j];
                arc.Flow = 0;
                arc.State = ArcState.Lower;
            }

            // initialize the vertex sequence
            mRootNode = new Node(mNodeCount, -mSumSupply);
            mNodeArray[mRootNode.Index] = mRootNode;
            mRootNode.Parent = null;
            mRootNode.Predecessor = null;
            mRootNode.Orientation = false;
            // The thread starts as root, node 0, ..., node n-1 and back to root, a preorder of the
            // star where every node hangs from the root; the loops below link the rest.
            mRootNode.Thread = mNodeArray[0];
            mNodeArray[0].ReverseThread = mRootNode;
            mRootNode.SuccessorCount = mNodeCount + 1;
            mRootNode.LastSuccessor = mNodeArray[mNodeCount - 1];
            mRootNode.Supply = -mSumSupply;
            mRootNode.Potential = 0;

            // initialize the structure of basic parts
            if (mSumSupply == 0)
            {
                // Balanced supplies: each node gets one tree arc to or from the root carrying its
                // whole supply. None of these arcs is searchable, so all must end with zero flow
                // for a feasible answer.
                mSearchArcCount = mArcCount; // search on true arcs
                mTotalArcCount = mArcCount + mNodeCount; // total of true arcs and artificial arcs

                Int32 ai = mArcCount; // start of artifical arcs
                for (Int32 i = 0; i < mNodeCount; ++i)
                {
                    Node node = mNodeArray[i];
                    node.Parent = mRootNode;
                    node.Thread = mNodeArray[i + 1];
                    mNodeArray[i + 1].ReverseThread = node;
                    node.SuccessorCount = 1;
                    node.LastSuccessor = node;

                    // A node with surplus, or none, sends it to the root over a cost 0 arc;
                    // potential 0 makes that arc's reduced cost 0 + 0 - 0 = 0.
                    if (node.Supply >= 0)
                    {
                        Arc arc = new Arc(ai++, node, mRootNode);
                        mArcArray[arc.Index] = arc;
                        arc.Capacity = Int32.MaxValue;
                        arc.Flow = node.Supply;
                        arc.Cost = 0;
                        arc.State = ArcState.Tree;
                        node.Orientation = true;
                        node.Potential = 0;
                        node.Predecessor = arc;
                    }
                    else
                    {
                        // A node with demand is fed from the root over a cost cMax arc; potential
                        // cMax gives cMax + 0 - cMax = 0, as every tree arc needs.
                        Arc arc = new Arc(ai++, mRootNode, node);
                        mArcArray[arc.Index] = arc;
                        arc.Capacity = Int32.MaxValue;
                        arc.Flow = -node.Supply;
                        arc.Cost = cMax;
                        arc.State = ArcState.Tree;
                        node.Orientation = false;
                        node.Potential = cMax;
                        node.Predecessor = arc;
                    }
                }
            }
            else if (mSumSupply > 0)
            {
                // Surplus case, reached only with the LEQ type. The cost 0 arcs into the root fill
                // positions mArcCount to mArcCount + mNodeCount - 1 and are searchable, so
                // leftover supply may stay on them. The cost cMax arcs go after that range and
                // must end empty.
                mSearchArcCount = mArcCount + mNodeCount;
                Int32 ia = mArcCount + mNodeCount;
                Int32 ii = mArcCount;
                for (Int32 i = 0; i < mNodeCount; ++i)
                {
                    Node node = mNodeArray[i];
                    node.Parent = mRootNode;
                    node.Thread = mNodeArray[i + 1];
                    mNodeArray[i + 1].ReverseThread = node;
                    node.SuccessorCount = 1;
                    node.LastSuccessor = node;

                    if (node.Supply >= 0)
                    {
                        Arc arc = new Arc(ii++, node, mRootNode);
                        mArcArray[arc.Index] = arc;
                        arc.Capacity = Int32.MaxValue;
                        arc.Flow = node.Supply;
                        arc.Cost = 0;
                        arc.State = ArcState.Tree;
                        node.Orientation = true;
                        node.Potential = 0;
                        node.Predecessor = arc;
                    }
                    else
                    {
                        Arc arc = new Arc(ia++, mRootNode, node);
                        mArcArray[arc.Index] = arc;
                        arc.Capacity = Int32.MaxValue;
                        arc.Flow = -node.Supply;
                        arc.Cost = cMax;
                        arc.State = ArcState.Tree;

                        // The complementary cost 0 arc gives a demand node a searchable link to
                        // the root outside the tree, at its lower bound with no flow.
                        Arc comp = new Arc(ii++, node, mRootNode);
                        mArcArray[comp.Index] = comp;
                        comp.Capacity = Int32.MaxValue;
                        comp.Flow = 0;
                        comp.Cost = 0;
                        comp.State = ArcState.Lower;

                        node.Orientation = false;
                        node.Potential = cMax;
                        node.Predecessor = arc;
                    }
                }
                // Arcs past the search range exist only for demand nodes, so mTotalArcCount can be
                // less than the list size.
                mTotalArcCount = ia;
            }
            else
            {
                // Deficit case, reached only with the GEQ type. It mirrors the surplus case:
                // searchable cost 0 arcs out of the root cover unmet demand, and cost cMax arcs
                // from supply nodes to the root must end empty.
                mSearchArcCount = mArcCount + mNodeCount;
                Int32 ia = mArcCount + mNodeCount;
                Int32 ii = mArcCount;
                for (Int32 i = 0; i < mNodeCount; ++i)
                {
                    Node node = mNodeArray[i];
                    node.Parent = mRootNode;
                    node.Thread = mNodeArray[i + 1];
                    mNodeArray[i + 1].ReverseThread = node;
                    node.SuccessorCount = 1;
                    node.LastSuccessor = node;

                    if (node.Supply <= 0)
                    {
                        Arc arc = new Arc(ii++, mRootNode, node);
                        mArcArray[arc.Index] = arc;
                        arc.Capacity = Int32.MaxValue;
                        arc.Flow = -node.Supply;
                        arc.Cost = 0;
                        arc.State = ArcState.Tree;
                        node.Orientation = false;
                        node.Potential = 0;
                        node.Predecessor = arc;
                    }
                    else
                    {
                        Arc arc = new Arc(ia++, node, mRootNode);
                        mArcArray[arc.Index] = arc;
                        arc.Capacity = Int32.MaxValue;
                        arc.Flow = node.Supply;
                        arc.State = ArcState.Tree;
                        arc.Cost = cMax;

                        Arc comp = new Arc(ii++, mRootNode, node);
                        mArcArray[comp.Index] = comp;
                        comp.Capacity = Int32.MaxValue;
                        comp.Flow = 0;
                        comp.Cost = 0;
                        comp.State = ArcState.Lower;

                        node.Orientation = true;
                        // Potential -cMax gives cMax + (-cMax) - 0 = 0 on this tree arc.
                        node.Potential = -cMax;
                        node.Predecessor = arc;
                    }
                }
                mTotalArcCount = ia;
            }
            return true;
        }

        /// <summary>
        /// Gathers a few likely entering arcs between supply and demand nodes and pivots on each
        /// one still eligible, using the same steps as DoNetworkSimplex. Returns false only when
        /// such a pivot finds an unbounded cycle.
        /// </summary>
        private Boolean DoHeuristicPivoting()
        {
            Int32 excess = 0;
            List<TVertex> srcVertices = new List<TVertex>();
            List<TVertex> sinkVertices = new List<TVertex>();

            foreach (TVertex vertex in VisitedGraph.Vertices)
            {
                // These supplies already include the lower-bound shift from DoAugmentNetwork.
                Int32 supply = mVertexNodeMap[vertex].Supply;
                if (supply > 0)
                {
                    excess += supply;
                    srcVertices.Add(vertex);
                }
                else if (supply < 0)
                {
                    sinkVertices.Add(vertex);
                }
            }

            // In the surplus case the supply that may stay unsent is discounted. Example: supplies
            // 5, 3 and -6 give sum 2 and excess 8 - 2 = 6.
            if (mSumSupply > 0)
                excess -= mSumSupply;
            // Nothing needs to move, so no heuristic pivot is made.
            if (excess <= 0)
                return true;

            List<Arc> inArcs = new List<Arc>();

            // find supply-sink arcs between supply-sink pairs by doing DFS from each sink
            // and return if find them
            if (mSumSupply >= 0)
            {
                // With one source and one sink, a search goes backward from the sink over in-edges
                // able to carry the whole excess and stops once the source is popped. Every arc it
                // crosses to a new vertex is collected, not only arcs on a path to the source.
                if (srcVertices.Count == 1 && sinkVertices.Count == 1)
                {
                    NgPropertyMap<TVertex, Boolean> visitedMap = new NgPropertyMap<TVertex, bool>(VisitedGraph.Vertices, false, VisitedGraph.VertexCount);
                    TVertex srcVertex = srcVertices[0];
                    TVertex sinkVertex = sinkVertices[0];
                    NgStack<TVertex> vertexStack = new NgStack<TVertex>();
                    visitedMap[sinkVertex] = true;
                    vertexStack.Push(sinkVertex);
                    while (vertexStack.Count > 0)
                    {
                        TVertex vertex = vertexStack.Pop();
                        if (vertex.Equals(srcVertex))
                            break;
                        foreach (TEdge edge in VisitedGraph.InEdges(vertex))
                        {
                            TVertex source = VisitedGraph.Source(edge);
                            if (!visitedMap[source])
                            {
                                Arc arc = mEdgeArcMap[edge];
                                if (arc.Capacity >= excess)
                                {
                                    inArcs.Add(arc);
                                    visitedMap[source] = true;
                                    vertexStack.Push(source);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Find the minimum-cost incoming arc for each sink node with
                    // remaining supply
                    foreach (TVertex sinkVertex in sinkVertices)
                    {
                        // Only a strictly cheaper arc replaces the choice, so ties keep the first
                        // in-edge; a sink without in-edges adds nothing.
                        Int32 minCost = Int32.MaxValue;
                        Arc minArc = null;
                        Boolean hasMinArc = false;
                        foreach (TEdge edge in VisitedGraph.InEdges(sinkVertex))
                        {
                            Arc arc = mEdgeArcMap[edge];
                            Int32 arcCost = arc.Cost;
                            if (arcCost < minCost)
                            {
                                minCost = arcCost;
                                minArc = arc;
                                hasMinArc = true;
                            }
                        }
                        if (hasMinArc)
                            inArcs.Add(minArc);
                    }
                }
            }
            else
            {
                // Find the minimum-cost outgoing arc for each supply node with
                // remaining supply
                foreach (TVertex srcVertex in srcVertices)
                {
                    // Ties keep the first out-edge, and a source without out-edges adds nothing.
                    Int32 minCost = Int32.MaxValue;
                    Arc minArc = null;
                    Boolean hasMinArc = false;
                    foreach (TEdge edge in VisitedGraph.OutEdges(srcVertex))
                    {
                        Arc arc = mEdgeArcMap[edge];
                        Int32 arcCost = arc.Cost;
                        if (arcCost < minCost)
                        {
                            minCost = arcCost;
                            minArc = arc;
                            hasMinArc = true;
                        }
                    }
                    if (hasMinArc)
                        inArcs.Add(minArc);
                }
            }

            // Perform heuristic pivots
            foreach (Arc inArc in inArcs)
            {
                // Earlier heuristic pivots change potentials and states, so each candidate is
                // skipped unless its reduced cost is still negative.
                if (inArc.ReducedCost < 0)
                {
                    Node steNode = FindJoinNode(inArc);
                    Node uInNode;
                    Node vInNode;
                    Node uOutNode;
                    Node vOutNode;
                    Int32 pivotDelta;
                    Boolean change = FindLeavingArc(inArc, steNode,
                                                    out uInNode, out vInNode,
                                                    out uOutNode, out vOutNode,
                                                    out pivotDelta);

                    // An unlimited amount means the cycle can carry any flow at negative cost.
                    if (pivotDelta >= Int32.MaxValue)
                    {
                        return false;
                    }

                    UpdateFlow(change, inArc, steNode, uOutNode, vOutNode, pivotDelta);
                    if (change)
                    {
                        UpdateBasisTree(inArc, steNode, uInNode, vInNode, uOutNode, vOutNode);
                        UpdatePotential(uInNode, vInNode);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Pivots until the finder reports no eligible arc, then checks feasibility and restores
        /// lower bounds. For balanced supplies it also shifts potentials to the sign the supply
        /// type asks for.
        /// </summary>
        private ProblemTypeEnum DoNetworkSimplex()
        {
            PivotFinder pivotFinder = GetPivotFinder();

            Arc inArc;
            while (pivotFinder.FindEnteringArc(out inArc))
            {
                Node steNode = FindJoinNode(inArc);

                Node uInNode;
                Node vInNode;
                Node uOutNode;
                Node vOutNode;
                Int32 pivotDelta;

                Boolean change = FindLeavingArc(inArc, steNode,
                                                out uInNode, out vInNode,
                                                out uOutNode, out vOutNode,
                                                out pivotDelta);

                if (pivotDelta >= Int32.MaxValue)
                {
                    return ProblemTypeEnum.Unbounded;
                }

                // UpdateFlow walks the cycle through the old parent links, so it must run before
                // the tree is changed.
                UpdateFlow(change, inArc, steNode, uOutNode, vOutNode, pivotDelta);

                // When the entering arc only switched bounds, the tree and potentials stay as they
                // are.
                if (change)
                {
                    UpdateBasisTree(inArc, steNode, uInNode, vInNode, uOutNode, vOutNode);
                    // UpdatePotential reads uIn's new predecessor and new subtree, so it must
                    // follow UpdateBasisTree.
                    UpdatePotential(uInNode, vInNode);
                }
            }

            // check flow feasibility
            for (Int32 j = mSearchArcCount; j < mTotalArcCount; j++)
            {
                Arc arc = mArcArray[j];
                // The arcs past the search range are artificial; flow left on any of them means
                // the supplies cannot be met through graph arcs.
                if (arc.Flow != 0)
                {
                    return ProblemTypeEnum.Infeasible;
                }
            }

            // modify the solution corresponding to the lower bound
            if (mHaveLowerBound)
            {
                for (Int32 i = 0; i < mArcCount; ++i)
                {
                    Arc arc = mArcArray[i];
                    Int32 lower = arc.Lower;
                    if (lower != 0)
                    {
                        // Undoes the bound shift from DoAugmentNetwork, so flows and supplies are
                        // in the caller's terms again.
                        arc.Flow += lower;
                        arc.Source.Supply += lower;
                        arc.Target.Supply -= lower;
                    }
                }
            }

            // shift potentials to meet the requirements of the GEQ(LEQ) type
            // optimality conditions
            if (mSumSupply == 0)
            {
                // Only the graph's nodes are shifted, not the root. Example for GEQ: potentials 3,
                // -1 and 0 become 0, -4 and -3, so none is positive.
                if (mSupplyType == SupplyTypeEnum.GEQ)
                {
                    Int32 maxPot = Int32.MinValue;
                    for (Int32 i = 0; i < mNodeCount; i++)
                    {
                        Node node = mNodeArray[i];
                        if (node.Potential > maxPot)
                            maxPot = node.Potential;
                    }
                    if (maxPot > 0)
                    {
                        for (Int32 i = 0; i < mNodeCount; ++i)
                        {
                            Node node = mNodeArray[i];
                            node.Potential -= maxPot;
                        }
                    }
                }
                else
                {
                    // This branch serves LEQ, the only other type that passes DoAugmentNetwork;
                    // potentials are raised until none is negative.
                    Int32 minPot = Int32.MaxValue;
                    for (Int32 i = 0; i < mNodeCount; ++i)
                    {
                        Node node = mNodeArray[i];
                        if (node.Potential < minPot)
                            minPot = node.Potential;
                    }
                    if (minPot < 0)
                    {
                        for (Int32 i = 0; i < mNodeCount; ++i)
                        {
                            Node node = mNodeArray[i];
                            node.Potential -= minPot;
                        }
                    }
                }
            }

            return ProblemTypeEnum.Optimal;
        }

        /// <summary>
        /// Builds a new finder on each run, after DoAugmentNetwork has fixed the search count it
        /// copies.
        /// </summary>
        private PivotFinder GetPivotFinder()
        {
            PivotFinder pivotFinder = null;

            switch (mPivotRule)
            {
                case PivotTypeEnum.FirstEligible:
                    pivotFinder = new FirstEligiblePivotFinder(this);
                    break;
                case PivotTypeEnum.BestEligible:
                    pivotFinder = new BestEligiblePivotFinder(this);
                    break;
                case PivotTypeEnum.BlockSearch:
                    pivotFinder = new BlockSearchPivotFinder(this);
                    break;
                case PivotTypeEnum.CandidateList:
                    pivotFinder = new CandidateListPivotFinder(this);
                    break;
                case PivotTypeEnum.AlteringCandidateList:
                    pivotFinder = new AlteringListPivotFinder(this);
                    break;
            }
            return pivotFinder;
        }

        /// <summary>
        /// Finds the apex of the cycle the entering arc closes in the tree by walking both
        /// endpoints upward. The endpoint with the smaller subtree moves; an ancestor's
        /// SuccessorCount is always larger than its descendant's, so neither walk passes the common
        /// ancestor.
        /// </summary>
        private Node FindJoinNode(Arc arcIn)
        {
            Node node = null;
            Node uNode = arcIn.Source;
            Node vNode = arcIn.Target;
            while (uNode != vNode)
            {
                if (uNode.SuccessorCount < vNode.SuccessorCount)
                {
                    uNode = uNode.Parent;
                }
                else
                {
                    vNode = vNode.Parent;
                }
            }
            node = uNode;
            return node;
        }

        /// <summary>
        /// Finds how much flow can move around the cycle and which tree arc blocks it. Flow goes
        /// from uInTmp across the entering arc to vInTmp, up to the join node, and back down to
        /// uInTmp. The leaving arc is uOut's predecessor, with vOut its parent; returns false when
        /// the entering arc itself is the bottleneck.
        /// </summary>
        private Boolean FindLeavingArc(Arc arcIn, Node joinNode,
                                       out Node uIn, out Node vIn,
                                       out Node uOut, out Node vOut,
                                       out Int32 delta)
        {
            Node uInTmp = null, vInTmp = null;
            // An arc entering from its upper bound loses flow, which is the same as pushing from
            // Target to Source.
            if (arcIn.State == ArcState.Lower)
            {
                uInTmp = arcIn.Source;
                vInTmp = arcIn.Target;
            }
            else
            {
                uInTmp = arcIn.Target;
                vInTmp = arcIn.Source;
            }

            // The entering arc can at most reach its other bound; Int32.MaxValue still in delta
            // after both walks signals an unbounded cycle.
            delta = arcIn.Capacity;
            Int32 result = 0;
            vOut = null;
            uOut = null;

            for (Node node = uInTmp; node != joinNode; node = node.Parent)
            {
                Arc arc = node.Predecessor;
                // On uIn's side flow moves from parent down to node. An arc pointing up can give
                // back its Flow; an arc pointing down can take Capacity - Flow more, or unlimited
                // if its Capacity is unlimited.
                Int32 d = node.Orientation ? arc.Flow : ((arc.Capacity >= Int32.MaxValue) ? Int32.MaxValue : (arc.Capacity - arc.Flow));
                if (d < delta)
                {
                    delta = d;
                    uOut = node;
                    vOut = node.Parent;
                    result = 1;
                }
            }
            for (Node node = vInTmp; node != joinNode; node = node.Parent)
            {
                Arc arc = node.Predecessor;
                // On vIn's side flow moves upward, so the two cases swap.
                Int32 d = node.Orientation ? ((arc.Capacity >= Int32.MaxValue) ? Int32.MaxValue : (arc.Capacity - arc.Flow)) : arc.Flow;
                // Strict < on the first walk, <= here, and the entering arc's value taken first.
                // Together, on ties they pick the blocking arc met last when the cycle is walked
                // in flow direction from the join node.
                if (d <= delta)
                {
                    delta = d;
                    uOut = node;
                    vOut = node.Parent;
                    result = 2;
                }
            }

            // uIn is returned as the endpoint on the leaving arc's side, whose subtree
            // UpdateBasisTree re-hangs.
            if (result == 1)
            {
                uIn = uInTmp;
                vIn = vInTmp;
            }
            else
            {
                uIn = vInTmp;
                vIn = uInTmp;
            }
            return result != 0;
        }

        /// <summary>
        /// Moves delta units around the cycle, signed by the entering arc's state, then updates
        /// states. Example: delta 3 on an arc entering from Upper gives val -3, so its flow falls
        /// by 3 and each path arc changes by 3 to match.
        /// </summary>
        private void UpdateFlow(Boolean change, Arc arcIn, Node joinNode, Node uOut,
                                Node vOut, Int32 delta)
        {
            // A zero amount, a degenerate pivot, changes no flow but can still swap arcs in the
            // tree.
            if (delta > 0)
            {
                Int32 val = arcIn.StateValue * delta;
                arcIn.Flow += val;

                // The walks start at Source and Target, so val is taken in the arc's own
                // direction. On the Source side flow runs down from the join node; on the Target
                // side it runs up to it.
                for (Node node = arcIn.Source; node != joinNode; node = node.Parent)
                {
                    node.Predecessor.Flow += node.Orientation ? -val : val;
                }
                for (Node node = arcIn.Target; node != joinNode; node = node.Parent)
                {
                    node.Predecessor.Flow += node.Orientation ? val : -val;
                }
            }

            if (change)
            {
                arcIn.State = ArcState.Tree;
                // The leaving arc ends at a bound: empty becomes Lower, otherwise it is full and
                // becomes Upper.
                uOut.Predecessor.State = (uOut.Predecessor.Flow == 0) ? ArcState.Lower : ArcState.Upper;
            }
            else
            {
                // Without a basis change the entering arc has just switched bounds.
                arcIn.FlipState();
            }
        }

        /// <summary>
        /// Cuts off the subtree below the leaving arc, rooted at uOut, and hangs it from vIn by the
        /// entering arc. Parent links on the stem from uIn up to uOut are reversed, so uIn becomes
        /// the subtree's root. The method splices the thread list, then fixes Predecessor,
        /// Orientation, SuccessorCount and LastSuccessor along the stem and on the paths from vIn
        /// and vOut to the join node.
        /// </summary>
        private void UpdateBasisTree(Arc arcIn, Node joinNode, Node uIn,
                                     Node vIn, Node uOut, Node vOut)
        {
            // These values are read before any link changes; uInSucCount is uOut's subtree size,
            // the number of nodes that move.
            Node uOutRevThread = uOut.ReverseThread;
            Int32 uInSucCount = uOut.SuccessorCount;
            Node uOutLastSuccessor = uOut.LastSuccessor;
            Node vInLastSuccessor = uIn.LastSuccessor;
            Node lastSuccessor = vInLastSuccessor.Thread;

            // The node the moved block hands the thread to: vIn's old successor, or the node after
            // uOut's subtree when that successor is uOut itself.
            Node oldRevThread = (uOutRevThread == vIn) ? uOut.LastSuccessor.Thread : vIn.Thread;

            // update the threadindex of the jointree
            Node nextNode = uIn;
            // The re-hung subtree goes into thread order right after vIn, starting with uIn.
            vIn.Thread = nextNode;
            // Nodes whose Thread changes in the loop are stacked, so their successors'
            // ReverseThread can be set afterwards.
            Node dLim = StartDirtyList(vIn);
            Node prevNode = vIn;

            // Each pass cuts the next stem node's own part out of its old place in the thread,
            // links it after the part already placed, and points the node's Parent at the previous
            // stem node.
            while (nextNode != uOut)
            {
                Node parent = nextNode.Parent;
                vInLastSuccessor.Thread = parent;
                dLim = PushDirtyList(dLim, vInLastSuccessor);

                Node saveRev = nextNode.ReverseThread;
                saveRev.Thread = lastSuccessor;
                lastSuccessor.ReverseThread = saveRev;

                nextNode.Parent = prevNode;
                prevNode = nextNode;
                nextNode = parent;
                vInLastSuccessor = (nextNode.LastSuccessor == prevNode.LastSuccessor) ?
                                    prevNode.ReverseThread : nextNode.LastSuccessor;
                lastSuccessor = vInLastSuccessor.Thread;
            }

            uOut.Parent = prevNode;
            vInLastSuccessor.Thread = oldRevThread;
            oldRevThread.ReverseThread = vInLastSuccessor;
            uOut.LastSuccessor = vInLastSuccessor;

            if (uOutRevThread != vIn)
            {
                uOutRevThread.Thread = lastSuccessor;
                lastSuccessor.ReverseThread = uOutRevThread;
            }

            // Each recorded node gets its thread successor's ReverseThread pointed back at it.
            while (dLim != null)
            {
                dLim.Thread.ReverseThread = dLim;
                dLim = dLim.NextDirty;
            }

            // update the predecessor, orientation and threadlist of the
            // sub-basistree-only for u-v path
            Int32 pSucCnt = 0;
            Node pSucLS = uOut.LastSuccessor;
            vInLastSuccessor = uOut;
            // Walks the reversed stem from uOut to uIn. Each node takes the arc that linked it to
            // its new parent and flips Orientation, since it now hangs from that arc's other end.
            // It also gets its new subtree size. Example: sizes uOut 10, middle node 6, uIn 2
            // become 4, 8 and 10.
            while (vInLastSuccessor != uIn)
            {
                Node vInParent = vInLastSuccessor.Parent;
                vInLastSuccessor.Predecessor = vInParent.Predecessor;
                vInLastSuccessor.Orientation = !vInParent.Orientation;
                pSucCnt += vInLastSuccessor.SuccessorCount - vInParent.SuccessorCount;
                vInLastSuccessor.SuccessorCount = pSucCnt;
                // Every stem node above uOut gets the same LastSuccessor as uOut, the last node of
                // the moved block.
                vInParent.LastSuccessor = pSucLS;
                vInLastSuccessor = vInParent;
            }
            // uIn now hangs from vIn by the entering arc, and its subtree is the whole moved
            // block.
            uIn.Predecessor = arcIn;
            uIn.Orientation = (uIn == arcIn.Source);
            uIn.SuccessorCount = uInSucCount;

            Node lastPath = null;
            Node joinLastSuc = null;
            // If vIn ended the join node's subtree, the walk below may go on through the join node
            // and above; otherwise it stops below the join node.
            if (joinNode.LastSuccessor == vIn)
            {
                joinLastSuc = joinNode;
            }
            else
            {
                lastPath = joinNode;
            }

            // update the sub-basistree-left part except the u-v path
            Node vOutRevThread = vIn;
            // Ancestors of vIn whose subtree ended at vIn now end at the moved block's last node,
            // which follows vIn.
            while (vOutRevThread != lastPath && vOutRevThread.LastSuccessor == vIn)
            {
                vOutRevThread.LastSuccessor = uOut.LastSuccessor;
                vOutRevThread = vOutRevThread.Parent;
            }
            // Ancestors of vOut whose subtree ended with the moved block get a new last node. It
            // is the node that preceded uOut in the thread, unless that node is the join node or
            // vIn, in which case the end of the moved block is used.
            if (joinNode != uOutRevThread && vIn != uOutRevThread)
            {
                vOutRevThread = vOut;
                while (vOutRevThread != joinLastSuc && vOutRevThread.LastSuccessor == uOutLastSuccessor)
                {
                    vOutRevThread.LastSuccessor = uOutRevThread;
                    vOutRevThread = vOutRevThread.Parent;
                }
            }
            else
            {
                vOutRevThread = vOut;
                while (vOutRevThread != joinLastSuc && vOutRevThread.LastSuccessor == uOutLastSuccessor)
                {
                    vOutRevThread.LastSuccessor = uOut.LastSuccessor;
                    vOutRevThread = vOutRevThread.Parent;
                }
            }

            // update the successorcount of the sub-basistree-right part except the u-v path
            vOutRevThread = vIn;
            // Sizes change only below the join node: vIn's ancestors gain the moved nodes and
            // vOut's lose them, while the join node and above keep theirs.
            while (vOutRevThread != joinNode)
            {
                vOutRevThread.SuccessorCount += uInSucCount;
                vOutRevThread = vOutRevThread.Parent;
            }

            vOutRevThread = vOut;
            while (vOutRevThread != joinNode)
            {
                vOutRevThread.SuccessorCount -= uInSucCount;
                vOutRevThread = vOutRevThread.Parent;
            }
        }

        /// <summary>
        /// Gives the new tree arc zero reduced cost by shifting every potential in uIn's new
        /// subtree by one sigma; arcs inside the subtree keep their reduced cost because both ends
        /// move together. Example: vIn 10, uIn 4, cost 3 with uIn as source gives sigma 3, so uIn
        /// becomes 7 and 3 + 7 - 10 = 0.
        /// </summary>
        private void UpdatePotential(Node uIn, Node vIn)
        {
            Int32 sigma = uIn.Orientation ? (vIn.Potential - uIn.Potential - uIn.Predecessor.Cost) :
                                           (vIn.Potential - uIn.Potential + uIn.Predecessor.Cost);
            // The subtree is contiguous in thread order from uIn to its LastSuccessor, so the walk
            // stops at the node after that.
            Node end = uIn.LastSuccessor.Thread;
            for (Node node = uIn; node != end; node = node.Thread)
            {
                node.Potential += sigma;
            }
        }
        #endregion

        #region Member variables

        private ProblemTypeEnum mProblemType;
        private SupplyTypeEnum mSupplyType;
        /// <summary>
        /// Sum of vertex supplies, set in DoAugmentNetwork; its sign picks the starting basis and
        /// the heuristic rules, and the lower-bound shift leaves it unchanged.
        /// </summary>
        private Int32 mSumSupply;
        private Int32 mNodeCount;
        /// <summary>
        /// mNodeCount plus the artificial root.
        /// </summary>
        private Int32 mTotalNodeCount;
        /// <summary>
        /// Graph edges only; they occupy positions 0 to mArcCount - 1 of mArcArray.
        /// </summary>
        private Int32 mArcCount;
        /// <summary>
        /// End of the used part of mArcArray; arcs from mSearchArcCount up to here are checked for
        /// leftover flow.
        /// </summary>
        private Int32 mTotalArcCount;
        /// <summary>
        /// Length of the prefix of mArcArray the pivot finders scan; it includes cost 0 artificial
        /// arcs only when supplies do not sum to zero.
        /// </summary>
        private Int32 mSearchArcCount;
        private PivotTypeEnum mPivotRule;
        private Boolean mPivotHeuristics;
        /// <summary>
        /// True when a lower-bound delegate was given; it decides whether bounds are shifted out
        /// before solving and back in after.
        /// </summary>
        private Boolean mHaveLowerBound;
        private Boolean mShuffleArcs;

        /// <summary>
        /// Lookups from graph vertices and edges to their working nodes and arcs, used by the
        /// heuristic pivots and the result accessors.
        /// </summary>
        private Dictionary<TVertex, Node> mVertexNodeMap;
        private Dictionary<TEdge, Arc> mEdgeArcMap;

        private List<Node> mNodeArray;
        private List<Arc> mArcArray;

        /// <summary>
        /// The artificial root built by DoAugmentNetwork at index mNodeCount; its potential starts
        /// at 0.
        /// </summary>
        private Node mRootNode;
        #endregion
    }
}
