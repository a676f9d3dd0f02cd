/*
 * Computes betweenness by Brandes's method. For each source, a shortest-path pass (breadth-first
 * for unit steps, Dijkstra for edge lengths) counts weighted paths into Sigma and records
 * predecessor edges. AccumulateDependencies then pops the visited vertices in reverse and adds
 * their dependencies into the vertex table and, if present, the edge table. One VertexRecord per
 * vertex is reset before every source.
 */
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Sna.Centrality
{
    public partial class BetweennessCentralityAlgorithm<TGraph, TVertex, TEdge>
    {
        /// <summary>
        /// Unweighted lengths: a breadth-first pass from every source, then the dependencies are
        /// accumulated in order of falling distance.
        /// </summary>
        private void DoBrandesAlgorithm1()
        {
            Dictionary<TVertex, VertexRecord> records = CreateVertexRecords();
            NgStack<VertexRecord> stack = new NgStack<VertexRecord>();
            NgQueue<VertexRecord> queue = new NgQueue<VertexRecord>();
            int sourceCount = 0;
            foreach (TVertex s in VisitedGraph.Vertices)
            {
                ThrowIfCancellationRequested();
                foreach (VertexRecord rec in records.Values)
                {
                    rec.Initialize();
                }
                stack.Clear();
                queue.Clear();
                // The source starts with one path at distance zero; any record whose IntDist is
                // int.MaxValue is treated as not yet reached.
                VertexRecord sRec = records[s];
                sRec.Sigma = 1.0;
                sRec.IntDist = 0;
                sRec.Dist = 0.0;
                queue.Enqueue(sRec);
                while (queue.Count > 0)
                {
                    VertexRecord uRec = queue.Dequeue();
                    // Dequeue order is breadth-first, so the stack fills in nondecreasing distance
                    // and pops in falling order. A vertex at the bound is still pushed and
                    // credited as a target, but nothing past it is reached: with MaxDistance 2,
                    // vertices at 3 stay unreached.
                    stack.Push(uRec);
                    // With a bounded distance, paths longer than MaxDistance are not followed.
                    if (mBoundedDistance && uRec.IntDist + 1 > mMaxDistance)
                    {
                        continue;
                    }
                    foreach (TEdge e in VisitedGraph.AdjEdges(uRec.Vertex))
                    {
                        VertexRecord vRec = records[VisitedGraph.Opposite(e, uRec.Vertex)];
                        // A vertex is queued only when first seen. Dist copies its level so the
                        // accumulation can scale by distance in either pass.
                        if (vRec.IntDist == int.MaxValue)
                        {
                            vRec.IntDist = uRec.IntDist + 1;
                            vRec.Dist = vRec.IntDist;
                            queue.Enqueue(vRec);
                        }
                        // This also holds right after first discovery, so the discovering edge
                        // counts too. With unit weights, parents holding 1 and 2 paths give 3.
                        // Pred keeps edges, so parallel edges each add.
                        if (vRec.IntDist == uRec.IntDist + 1)
                        {
                            vRec.Sigma += EdgeWeight(e) * uRec.Sigma;
                            vRec.Pred.Add(e);
                        }
                    }
                }
                AccumulateDependencies(s, records, stack);
                // Integer percent: the 3rd of 7 sources reports 300/7 = 42. With no vertices the
                // loop never runs, so there is no division.
                OnProgressChanged((100 * ++sourceCount) / VisitedGraph.VertexCount);
            }
        }

        /// <summary>
        /// Edge lengths: Dijkstra's algorithm from every source, with equal-length paths counted
        /// together, then the same accumulation as the unweighted pass.
        /// </summary>
        private void DoBrandesAlgorithm10()
        {
            Dictionary<TVertex, VertexRecord> records = CreateVertexRecords();
            NgStack<VertexRecord> stack = new NgStack<VertexRecord>();
            // Keyed by GetVertexDistance, so a queued record whose Dist changes must go through
            // Update. It needs no clearing per source, since the inner loop ends only when it is
            // empty.
            NgBinaryQueue<VertexRecord, double> queue = new NgBinaryQueue<VertexRecord, double>(GetVertexDistance);
            int sourceCount = 0;
            foreach (TVertex s in VisitedGraph.Vertices)
            {
                ThrowIfCancellationRequested();
                foreach (VertexRecord rec in records.Values)
                {
                    rec.Initialize();
                }
                stack.Clear();
                VertexRecord sRec = records[s];
                sRec.Sigma = 1.0;
                sRec.Dist = 0.0;
                queue.Enqueue(sRec);
                while (queue.Count > 0)
                {
                    VertexRecord uRec = queue.Dequeue();
                    // With non-negative lengths, vertices dequeue in nondecreasing distance, which
                    // is the order the accumulation pops in reverse.
                    stack.Push(uRec);
                    foreach (TEdge e in VisitedGraph.AdjEdges(uRec.Vertex))
                    {
                        VertexRecord vRec = records[VisitedGraph.Opposite(e, uRec.Vertex)];
                        double dist = uRec.Dist + EdgeLength(e);
                        // An edge leading past MaxDistance is skipped, so a vertex reachable only
                        // beyond it stays off the stack.
                        if (mBoundedDistance && dist > mMaxDistance)
                        {
                            continue;
                        }
                        if (vRec.Dist > dist)
                        {
                            // double.MaxValue marks a vertex not yet queued: enqueue it rather
                            // than update it.
                            bool unreached = vRec.Dist == double.MaxValue;
                            vRec.Dist = dist;
                            if (unreached)
                            {
                                queue.Enqueue(vRec);
                            }
                            else
                            {
                                queue.Update(vRec);
                            }
                            // A strictly shorter path discards the counts and predecessors
                            // gathered at the old distance; the equality test below then credits
                            // this edge.
                            vRec.Sigma = 0.0;
                            vRec.Pred.Clear();
                        }
                        if (vRec.Dist == dist)
                        {
                            vRec.Sigma += EdgeWeight(e) * uRec.Sigma;
                            vRec.Pred.Add(e);
                        }
                    }
                }
                AccumulateDependencies(s, records, stack);
                OnProgressChanged((100 * ++sourceCount) / VisitedGraph.VertexCount);
            }
        }

        private Dictionary<TVertex, VertexRecord> CreateVertexRecords()
        {
            // Every vertex in Vertices gets a record, so the lookups in both passes find one.
            Dictionary<TVertex, VertexRecord> records = new Dictionary<TVertex, VertexRecord>(VisitedGraph.VertexCount);
            foreach (TVertex v in VisitedGraph.Vertices)
            {
                records[v] = new VertexRecord(v);
            }
            return records;
        }

        /// <summary>
        /// Pops the vertices in order of falling distance from s and credits each predecessor with
        /// its share of the paths; with distance scaling each target counts 1/d(s,t). Every pair of
        /// an undirected graph is reached from both of its ends, so there each credit is halved.
        /// </summary>
        private void AccumulateDependencies(TVertex s, Dictionary<TVertex, VertexRecord> records, NgStack<VertexRecord> stack)
        {
            double pairShare = VisitedGraph.IsDirected ? 1.0 : 0.5;
            while (stack.Count > 0)
            {
                VertexRecord wRec = stack.Pop();
                // Each target counts 1, or 1/d with scaling: a target at distance 4 adds 0.25. The
                // source has Dist 0 and keeps 1, but it is never credited below.
                double own = (mDistanceScaling && wRec.Dist > 0.0) ? 1.0 / wRec.Dist : 1.0;
                foreach (TEdge e in wRec.Pred)
                {
                    VertexRecord vRec = records[VisitedGraph.Opposite(e, wRec.Vertex)];
                    // With unit weights, predecessors holding Sigma 1 and 2, w holding 3, own 1
                    // and Delta 0, the predecessors receive 1/3 and 2/3.
                    double c = EdgeWeight(e) * (vRec.Sigma / wRec.Sigma) * (own + wRec.Delta);
                    vRec.Delta += c;
                    if (mEdgeCentrality != null)
                    {
                        mEdgeCentrality[e] += pairShare * c;
                    }
                }
                // The source is never an inner vertex of its own paths; vertices never reached
                // were not pushed and get nothing from this source.
                if (!wRec.Vertex.Equals(s))
                {
                    mCentrality[wRec.Vertex] += pairShare * wRec.Delta;
                }
            }
        }
    }
}
