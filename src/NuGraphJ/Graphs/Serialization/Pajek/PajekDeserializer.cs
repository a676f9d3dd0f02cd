/*
 * Builds a mutable graph from a Pajek network file by handing the reader to a private
 * ReaderWorker, a PajekFileParser subclass whose callbacks create vertices and edges as records
 * arrive. The outer class only keeps the factories, the optional label and weight handlers and the
 * IgnoreSelfLoops flag, and copies them into a fresh worker on every Deserialize call. Vertex
 * records fill a list in file order. Edge, arc and list records look up their endpoints in that
 * list by 1-based position, so arcs and edges both become plain graph edges.
 */
using System.Collections.Generic;
using System.IO;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Pajek
{
    public sealed class PajekDeserializer<TGraph, TVertex, TEdge>
        where TGraph : Graphs.Concepts.IVertexMutableGraph<TVertex, TEdge>, Graphs.Concepts.IEdgeMutableGraph<TVertex, TEdge>
        where TEdge : Graphs.Concepts.IEdge<TVertex>
    {
        private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
        private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
        private readonly PropertyHandler<TVertex> mVertexLabelPropertyHandler;
        private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;

        public TGraph VisitedGraph { get; private set; }
        /// <summary>
        /// True by default. It is read once, when Deserialize creates the worker, so a later change
        /// affects only later calls.
        /// </summary>
        public bool IgnoreSelfLoops { get; set; }
        

        public PajekDeserializer(
            TGraph visitedGraph,
            IdentifiableVertexFactory<TVertex> vertexFactory,
            IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory)
            : this(visitedGraph, vertexFactory, edgeFactory, null, null)
        {
        }

        public PajekDeserializer(
            TGraph visitedGraph,
            IdentifiableVertexFactory<TVertex> vertexFactory,
            IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
            PropertyHandler<TVertex> vertexLabelPropertyHandler,
            PropertyHandler<TEdge> edgeWeightPropertyHandler)
        {
            this.VisitedGraph = visitedGraph;
            this.IgnoreSelfLoops = true;
            mVertexFactory = vertexFactory;
            mEdgeFactory = edgeFactory;
            mVertexLabelPropertyHandler = vertexLabelPropertyHandler;
            mEdgeWeightPropertyHandler = edgeWeightPropertyHandler;
        }

        public void Deserialize(StreamReader reader)
        {
            // A new worker per call gives each run its own vertex list and edge counter.
            var readerWorker = new ReaderWorker(
                reader,
                VisitedGraph,
                IgnoreSelfLoops,
                mVertexFactory, mEdgeFactory,
                mVertexLabelPropertyHandler,
                mEdgeWeightPropertyHandler);
            readerWorker.Deserialize();
        }

        private class ReaderWorker : PajekFileParser
        {
            private readonly IdentifiableVertexFactory<TVertex> mVertexFactory;
            private readonly IdentifiableEdgeFactory<TVertex, TEdge> mEdgeFactory;
            private readonly PropertyHandler<TVertex> mVertexLabelPropertyHandler;
            private readonly PropertyHandler<TEdge> mEdgeWeightPropertyHandler;

            /// <summary>
            /// Null until a *Vertices header arrives. Edge records need that header first, since
            /// CreateEdge indexes this list.
            /// </summary>
            private List<TVertex> mVertices;
            private int mEdgeCount;

            private readonly bool mIgnoreSelfLoops;

            public TGraph VisitedGraph { get; private set; }

            public ReaderWorker(
                StreamReader reader,
                TGraph visitedGraph,
                bool ignoreSelfLoops,
                IdentifiableVertexFactory<TVertex> vertexFactory,
                IdentifiableEdgeFactory<TVertex, TEdge> edgeFactory,
                PropertyHandler<TVertex> vertexLabelPropertyHandler,
                PropertyHandler<TEdge> edgeWeightPropertyHandler)
                : base(reader)
            {
                this.VisitedGraph = visitedGraph;
                this.mVertexFactory = vertexFactory;
                this.mEdgeFactory = edgeFactory;
                this.mVertexLabelPropertyHandler = vertexLabelPropertyHandler;
                this.mEdgeWeightPropertyHandler = edgeWeightPropertyHandler;
                this.mVertices = null;
                this.mEdgeCount = 0;
                this.mIgnoreSelfLoops = ignoreSelfLoops;
            }

            public void Deserialize()
            {
                this.Parse();
            }

            protected override void OnStartVertices(int vertexCount, int vertexCount2)
            {
                // Starting a vertex section replaces the previous list and restarts edge
                // numbering, so edges after a later *Vertices header refer only to that header's
                // vertices.
                mVertices = new List<TVertex>(vertexCount);
                mEdgeCount = 0;
            }

            protected override void OnAddVertex(int seqId, string label)
            {
                CreateVertex(seqId, label);
            }

            protected override void OnAddEdge(int src, int target, double weight)
            {
                CreateEdge(src, target, weight);
            }

            protected override void OnAddEdgeslist(int src, List<int> targets)
            {
                // List records carry no weight, so each target gets weight 1.
                for (int ii = 0; ii < targets.Count; ii++)
                {
                    CreateEdge(src, targets[ii], 1);
                }
            }

            protected override void OnAddArc(int src, int target, double weight)
            {
                CreateEdge(src, target, weight);
            }

            protected override void OnAddArcslist(int src, System.Collections.Generic.List<int> targets)
            {
                for (int ii = 0; ii < targets.Count; ii++)
                {
                    CreateEdge(src, targets[ii], 1);
                }
            }
            

            private void CreateVertex(int seqId, string label)
            {
                // The vertex id is the record's number as text, such as "4", while the label goes
                // to the label handler unchanged.
                TVertex vertex = mVertexFactory(seqId.ToString());
                VisitedGraph.AddVertex(vertex);
                mVertices.Add(vertex);
                if (mVertexLabelPropertyHandler != null)
                {
                    mVertexLabelPropertyHandler.SetRawValue(vertex, label);
                }
            }

            private void CreateEdge(int src, int target, double weight)
            {
                // Self-loops are detected by equal record numbers before any lookup, so they are
                // dropped even if the number has no vertex.
                if (src == target && mIgnoreSelfLoops)
                {
                    return;
                }

                // Position, not id, decides the vertex: number 1 is the first vertex record of the
                // section, so vertex records are expected to be numbered 1, 2, 3 in order. A
                // number outside 1..count throws ArgumentOutOfRangeException.
                TVertex v1 = mVertices[src-1];
                TVertex v2 = mVertices[target-1];

                // Numbering starts at 0 and advances only after the edge is added, so the first
                // edge is "e0".
                string edgeLabel = "e" + mEdgeCount;
                TEdge edge = mEdgeFactory(v1, v2, edgeLabel);
                VisitedGraph.AddEdge(edge);
                mEdgeCount++;

                if (mEdgeWeightPropertyHandler != null)
                {
                    // The weight is handed over as a double; the parser supplies 1.0 when the
                    // record has none.
                    mEdgeWeightPropertyHandler.SetRawValue(edge, weight);
                }
            }
        }
    }
}
