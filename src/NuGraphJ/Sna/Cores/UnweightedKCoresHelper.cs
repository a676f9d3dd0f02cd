/*
 * Computes integer coreness for every vertex by peeling vertices in order of their current degree.
 * A vertex's degree at the moment it is reached is its coreness. Edge access is injected. The
 * out-edge function sets each vertex's starting degree. The in-edge function names the neighbours
 * whose degree drops when a vertex is peeled. GetNonLoops removes self-loops from both. Vertices
 * sit in one array that is kept bucket-sorted by current degree, with a start index per degree and
 * a position per vertex, so each move is a constant-time swap. The final degrees are written as
 * doubles into the caller's dictionary.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Sna.Cores
{
    internal sealed class UnweightedKCoresHelper<TGraph, TVertex, TEdge> : GraphAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {

        /// <summary>
        /// Counts a vertex's starting degree.
        /// </summary>
        private readonly Func<TVertex, IEnumerable<TEdge>> mOutEdges;
        /// <summary>
        /// Gives the neighbours that lose one degree when the vertex is peeled.
        /// </summary>
        private readonly Func<TVertex, IEnumerable<TEdge>> mInEdges;
        private IDictionary<TVertex, double> mVertexCoreness;

        public IDictionary<TVertex, double> VertexCoreness
        {
            get { return mVertexCoreness; }
        }

        public UnweightedKCoresHelper(TGraph visitedGraph, Func<TVertex, IEnumerable<TEdge>> outEdges, Func<TVertex, IEnumerable<TEdge>> inEdges, IDictionary<TVertex, double> vertexCoreness, NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            mOutEdges = outEdges;
            mInEdges = inEdges;
            mVertexCoreness = vertexCoreness;
        }

        protected override void InternalCompute()
        {
            // With V = 0, maxDegree stays 0, every loop is skipped, and nothing is written.
            int V = VisitedGraph.VertexCount;
            List<VertexRecord> records = new List<VertexRecord>(V);
            int maxDegree = 0;
            foreach (TVertex u in VisitedGraph.Vertices)
            {
                int uDeg = OutDegree(u);
                records.Add(new VertexRecord(u, uDeg));
                maxDegree = Math.Max(maxDegree, uDeg);
            }
            ThrowIfCancellationRequested();
            {
                // Counts vertices per degree. For example, for the path a–b–c, degrees 1, 2, 1
                // give [0, 2, 1].
                int[] vertexCounts = new int[maxDegree + 1];
                for (int d = 0; d <= maxDegree; d++) { vertexCounts[d] = 0; }
                foreach (VertexRecord rec in records)
                {
                    int d = rec.Degree;
                    vertexCounts[d]++;
                }
                ThrowIfCancellationRequested();
                {
                    // Turns counts into the start index of each degree bucket by a running sum:
                    // [0, 2, 1] becomes [0, 0, 2].
                    int start = 0;
                    for (int d = 0; d <= maxDegree; d++)
                    {
                        int numVertices = vertexCounts[d];
                        vertexCounts[d] = start;
                        start += numVertices;
                    }
                    {
                        VertexRecord[] vertices = NgArray.CreateArray<VertexRecord>(V, typeof(VertexRecord));
                        {
                            // Drops each record into its bucket, advancing that bucket's start as
                            // it goes. For a, b, c this gives vertices [a, c, b] and leaves the
                            // starts at [0, 2, 3].
                            Dictionary<TVertex, int> vertexPos = new Dictionary<TVertex, int>(V);
                            foreach (VertexRecord rec in records)
                            {
                                TVertex u = rec.Vertex;
                                int currDeg = rec.Degree;
                                vertexPos[u] = vertexCounts[currDeg];
                                vertices[vertexPos[u]] = rec;
                                vertexCounts[currDeg]++;
                            }
                            {
                                // Each start now points one bucket too far, so shifting right by
                                // one and zeroing index 0 restores the starts: [0, 0, 2].
                                for (int d = maxDegree; d > 0; d--)
                                {
                                    vertexCounts[d] = vertexCounts[d - 1];
                                }
                                vertexCounts[0] = 0;
                                ThrowIfCancellationRequested();
                                {
                                    // Because the array stays sorted by current degree,
                                    // vertices[pos] always has the least remaining degree among
                                    // unprocessed vertices, so its degree is final.
                                    for (int pos = 0; pos < V; pos++)
                                    {
                                        ThrowIfCancellationRequested();
                                        {
                                            VertexRecord viRec = vertices[pos];
                                            TVertex u = viRec.Vertex;
                                            int uDeg = viRec.Degree;
                                            // Each neighbour with a larger degree is swapped to
                                            // the front of its bucket, and that bucket's start is
                                            // advanced past it, which drops it into the bucket one
                                            // lower. In the path example, peeling a moves b from
                                            // bucket 2 to bucket 1, and all three vertices end
                                            // with coreness 1.
                                            foreach (TEdge e in InEdges(u))
                                            {
                                                TVertex v = VisitedGraph.Opposite(e, u);
                                                // Neighbours must be in VisitedGraph.Vertices, or
                                                // the vertexPos lookup throws.
                                                int vPos = vertexPos[v];
                                                VertexRecord vjRec = vertices[vPos];
                                                int vDeg = vjRec.Degree;
                                                if (vDeg > uDeg)
                                                {
                                                    int vStart = vertexCounts[vDeg];
                                                    VertexRecord vwRec = vertices[vStart];
                                                    TVertex w = vwRec.Vertex;

                                                    if (!v.Equals(u))
                                                    {
                                                        vertexPos[v] = vStart;
                                                        vertexPos[w] = vPos;
                                                        vertices[vPos] = vwRec;
                                                        vertices[vStart] = vjRec;
                                                    }
                                                    vertexCounts[vDeg]++;
                                                    // The records held in vertices and in records are
                                                    // the same objects, so this decrement is what the
                                                    // final loop reads.
                                                    vjRec.Degree -= 1;
                                                }
                                            }
                                            OnProgressChanged((100 * pos) / V);
                                        }
                                    }
                                    // Each record's degree at this point is the vertex's coreness.
                                    foreach (VertexRecord rec in records)
                                    {
                                        TVertex u = rec.Vertex;
                                        int uDeg = rec.Degree;
                                        mVertexCoreness[u] = uDeg;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private IEnumerable<TEdge> OutEdges(TVertex v)
        {
            return GraphUtilities.GetNonLoops<TVertex, TEdge>(mOutEdges(v));
        }
        private int OutDegree(TVertex v)
        {
            int retval = 0;
            foreach (TEdge e in OutEdges(v)) { retval++; }
            return retval;
        }
        private IEnumerable<TEdge> InEdges(TVertex v)
        {
            return GraphUtilities.GetNonLoops<TVertex, TEdge>(mInEdges(v));
        }
        private int InDegree(TVertex v)
        {
            int retval = 0;
            foreach (TEdge e in InEdges(v)) { retval++; }
            return retval;
        }

        /// <summary>
        /// This is a class rather than a struct, so the list and the array share each record and
        /// degree updates made through one are visible through the other.
        /// </summary>
        private class VertexRecord
        {

            private TVertex mVertex;
            private int mDegree;

            public TVertex Vertex
            {
                get { return mVertex; }
            }
            public int Degree
            {
                get { return mDegree; }
                set { mDegree = value; }
            }

            public VertexRecord(TVertex v, int degree)
            {
                mVertex = v;
                mDegree = degree;
            }
        }
    }
}
