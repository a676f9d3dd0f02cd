/*
 * Reads a Pajek file once to count its vertices and its edge records, without building a graph.
 * GetHeader creates an empty header and hands it to a private parser subclass, whose callbacks add
 * to the header's counts while Parse walks the file. The header then reports the totals and infers
 * whether the file is directed from which kinds of edge records appeared. The counts are only
 * filled in by this nested reader, which can reach the header's private setters.
 */
using System.IO;

namespace i2.Notebook.NuGraph.Serialization.Pajek
{
    public class PajekHeader
    {
        /// <summary>
        /// The file is opened, parsed to its end and closed before the header is returned. Any
        /// exception from opening or parsing propagates, and in that case no header is returned.
        /// </summary>
        public static PajekHeader GetHeader(string pajekFilePath)
        {
            PajekHeader header = new PajekHeader();
            using (StreamReader sr = new StreamReader(pajekFilePath))
            {
                PajekHeaderReader reader = new PajekHeaderReader(sr, header);
                reader.Read();
            }
            return header;
        }


        /// <summary>
        /// The reader is nested inside the header so that it can write through the header's private
        /// setters, which keeps the header read-only to everyone else.
        /// </summary>
        private class PajekHeaderReader : PajekFileParser
        {
            private readonly PajekHeader mHeader;


            public PajekHeaderReader(StreamReader sr, PajekHeader header) : base(sr)
            {
                mHeader = header;
            }


            public void Read()
            {
                Parse();
            }


            protected override void OnStartVertices(int vertexCount, int vertexCount2)
            {
                mHeader.VertexCount = vertexCount;
                mHeader.VertexCount2 = vertexCount2;
            }


            /// <summary>
            /// A single arc adds one to NumArcs and one to the combined EdgeCount, so EdgeCount
            /// always equals NumArcs plus NumEdges.
            /// </summary>
            protected override void OnAddArc(int src, int target, double weight)
            {
                mHeader.NumArcs += 1;
                mHeader.EdgeCount += 1;
            }


            /// <summary>
            /// A list line adds one arc for each target. For example, targets [4, 7, 9] add 3 to
            /// both NumArcs and EdgeCount.
            /// </summary>
            protected override void OnAddArcslist(int src, System.Collections.Generic.List<int> targets)
            {
                mHeader.NumArcs += targets.Count;
                mHeader.EdgeCount += targets.Count;
            }


            protected override void OnAddEdge(int src, int target, double weight)
            {
                mHeader.NumEdges += 1;
                mHeader.EdgeCount += 1;
            }


            /// <summary>
            /// This mirrors the arcs list case: each target counts as one undirected edge.
            /// </summary>
            protected override void OnAddEdgeslist(int src, System.Collections.Generic.List<int> targets)
            {
                mHeader.NumEdges += targets.Count;
                mHeader.EdgeCount += targets.Count;
            }
        }



        public PajekHeader()
        {
            VertexCount = 0;
            VertexCount2 = 0;
            EdgeCount = 0;
            NumArcs = 0;

            NumArcs = 0;
        }


        public int VertexCount { get; private set; }

        public int VertexCount2 { get; private set; }

        public int EdgeCount { get; private set; }


        public int NumEdges { get; private set; }

        public int NumArcs { get; private set; }


        /// <summary>
        /// With the non-negative counts this reader produces, the checks resolve as follows. No
        /// edges, with or without arcs, gives directed true, so an empty file counts as directed.
        /// Edges only gives false. A mix fails. For example, NumEdges 3 and NumArcs 2 reaches the
        /// last branch and returns false with directed false.
        /// </summary>
        public bool TryGetIsDirected(out bool directed)
        {
            bool success;

            if (NumEdges == 0 && NumArcs >= 0)
            {
                directed = true;
                success = true;
            }
            else if (NumEdges >= 0 && NumArcs == 0)
            {
                directed = false;
                success = true;
            }
            else
            {
                directed = false;
                success = false;
            }

            return success;
        }
    }
}
