/*
 * Computes coreness from edge weights. Each vertex starts with its weighted out-degree, the summed
 * weight of its non-loop out-edges, as both its remaining weight and its priority. A binary queue
 * ordered by Priority hands out one record at a time. The dequeued record's priority becomes its
 * coreness. Every unprocessed neighbour reached through a non-loop in-edge then loses that edge's
 * weight. That neighbour's priority is raised to at least the dequeued priority and its queue
 * position is refreshed.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Cores
{
    internal sealed class WeightedKCoresHelper<TGraph, TVertex, TEdge> : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {

        private readonly Func<TEdge, double> mEdgeWeight;
        private readonly Func<TVertex, IEnumerable<TEdge>> mOutEdges;
        private readonly Func<TVertex, IEnumerable<TEdge>> mInEdges;
        private IDictionary<TVertex, double> mVertexCoreness;

        public IDictionary<TVertex, double> VertexCoreness
        {
            get { return mVertexCoreness; }
        }

        public WeightedKCoresHelper(TGraph visitedGraph, Func<TVertex, IEnumerable<TEdge>> outEdges, Func<TVertex, IEnumerable<TEdge>> inEdges, Func<TEdge, double> edgeWeights, IDictionary<TVertex, double> vertexCoreness, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mOutEdges = outEdges;
            mInEdges = inEdges;
            mEdgeWeight = edgeWeights;
            mVertexCoreness = vertexCoreness;
        }

        protected override void InternalCompute()
        {
            Dictionary<TVertex, VertexRecord> records = new Dictionary<TVertex, VertexRecord>(VisitedGraph.VertexCount);
            // Priority is the key the queue orders by, so it must be refreshed through Update
            // after every change.
            Func<VertexRecord, double> f = (VertexRecord vr) => { return vr.Priority; };
            NgBinaryQueue<VertexRecord, double> queue = new NgBinaryQueue<VertexRecord, double>(f);
            foreach (TVertex u in VisitedGraph.Vertices)
            {
                double uWeight = WeightedOutDegree(u);
                VertexRecord rec = new VertexRecord(u, uWeight);
                records.Add(u, rec);
                queue.Enqueue(rec);
            }
            ThrowIfCancellationRequested();
            {
                int counter = 0;
                while (queue.Count > 0)
                {
                    ThrowIfCancellationRequested();
                    VertexRecord rec = queue.Dequeue();
                    // Marking the record before visiting neighbours means it is never changed
                    // again once dequeued.
                    rec.Processed = true;
                    double recPriority = rec.Priority;
                    TVertex u = rec.Vertex;
                    mVertexCoreness[u] = recPriority;
                    foreach (TEdge e in InEdges(u))
                    {
                        TVertex v = VisitedGraph.Opposite(e, u);
                        // Neighbours must be among VisitedGraph.Vertices, or this lookup throws.
                        VertexRecord neighborRec = records[v];
                        if (!neighborRec.Processed)
                        {
                            neighborRec.WeightedDegree -= mEdgeWeight(e);
                            // A neighbour's priority is never below the dequeued priority. For
                            // example, with edges a–b of weight 2 and b–c of weight 3, dequeuing a
                            // first gives a coreness 2. b's remaining weight then becomes 5 − 2 =
                            // 3, and its priority becomes max(2, 3) = 3.
                            neighborRec.Priority = Math.Max(recPriority, neighborRec.WeightedDegree);
                            queue.Update(neighborRec);
                        }
                    }
                    // The counter is incremented before dividing, so the last vertex reports 100.
                    // With zero vertices the loop never runs and no division happens.
                    OnProgressChanged((100 * ++counter) / VisitedGraph.VertexCount);
                }
            }
        }

        private IEnumerable<TEdge> OutEdges(TVertex v)
        {
            return GraphUtilities.GetNonLoops<TVertex, TEdge>(mOutEdges(v));
        }
        private double WeightedOutDegree(TVertex v)
        {
            double retval = 0;
            foreach (TEdge e in OutEdges(v))
            {
                retval += mEdgeWeight(e);
            }
            return retval;
        }
        private IEnumerable<TEdge> InEdges(TVertex v)
        {
            return GraphUtilities.GetNonLoops<TVertex, TEdge>(mInEdges(v));
        }
        private double WeightedInDegree(TVertex v)
        {
            double retval = 0;
            foreach (TEdge e in InEdges(v))
            {
                retval += mEdgeWeight(e);
            }
            return retval;
        }

        /// <summary>
        /// WeightedDegree holds the weight of edges to still-unprocessed neighbours. Priority is
        /// that weight raised to the level at which neighbours were removed.
        /// </summary>
        private class VertexRecord
        {

            private TVertex mVertex;
            private bool mProcessed;
            private double mPriority;
            private double mWeightedDegree;

            public TVertex Vertex
            {
                get { return mVertex; }
            }
            public bool Processed
            {
                get { return mProcessed; }
                set { mProcessed = value; }
            }
            public double Priority
            {
                get { return mPriority; }
                set { mPriority = value; }
            }
            public double WeightedDegree
            {
                get { return mWeightedDegree; }
                set { mWeightedDegree = value; }
            }

            public VertexRecord(TVertex v, double weightedDegree)
            {
                mVertex = v;
                mProcessed = false;
                mPriority = weightedDegree;
                mWeightedDegree = weightedDegree;
            }
        }
    }
}
