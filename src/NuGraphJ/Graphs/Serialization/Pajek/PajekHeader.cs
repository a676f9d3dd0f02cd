/*
 * Gathers counts from a Pajek file by running a full parse with a private PajekFileParser subclass
 * whose callbacks write straight into the header's private setters. GetHeader builds the header,
 * and the constructor opens the file, parses it to the end and closes it, so the whole file is
 * read. Vertex counts come from the *Vertices header, while edge and arc counts are tallied record
 * by record, with list records adding one per target.
 */
using System.Collections.Generic;
using System.IO;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Pajek
{
    public class PajekHeader
    {
        public static PajekHeader GetHeader(string pajekFilePath)
        {
            PajekHeader header = new PajekHeader(pajekFilePath);

            return header;
        }

        public int VertexCount { get; private set; }
        public int VertexCount2 { get; private set; }
        /// <summary>
        /// Sum of NumArcs and NumEdges, since each callback below raises both.
        /// </summary>
        public int EdgeCount { get; private set; }
        public int NumEdges { get; private set; }
        public int NumArcs { get; private set; }

        /// <summary>
        /// Reports direction from the kinds of records seen. Arcs only, or no records at all, gives
        /// directed; edges only gives undirected. A file with both returns false and sets directed
        /// to false. For 5 arcs and 0 edges the first test gives directed; for 0 arcs and 3 edges
        /// the second gives undirected.
        /// </summary>
        public bool TryGetIsDirected(out bool directed)
        {
            if (this.NumEdges == 0 && this.NumArcs >= 0)
            {
                directed = true;
                return true;
            }
            if (this.NumEdges >= 0 && this.NumArcs == 0)
            {
                directed = false;
                return true;
            }

            directed = false;
            return false;
        }

        private PajekHeader(string pajekFilePath)
        {
            VertexCount = 0;
            VertexCount2 = 0;
            EdgeCount = 0;
            NumArcs = 0;
            NumArcs = 0;
            using (StreamReader sr = new StreamReader(pajekFilePath))
            {
                var reader = new PajekHeaderReader(sr, this);
                reader.Read();
            }
        }


        private class PajekHeaderReader : PajekFileParser
        {
            readonly private PajekHeader mHeader;

            public PajekHeaderReader(StreamReader sr, PajekHeader header)
                : base(sr)
            {
                mHeader = header;
            }

            public void Read()
            {
                Parse();
            }

            protected override void OnStartVertices(int vertexCount, int vertexCount2)
            {
                // A later *Vertices header overwrites these values, so the last one wins.
                mHeader.VertexCount = vertexCount;
                mHeader.VertexCount2 = vertexCount2;
            }

            protected override void OnAddArc(int src, int target, double weight)
            {
                mHeader.NumArcs++;
                mHeader.EdgeCount++;
            }

            protected override void OnAddArcslist(int src, List<int> targets)
            {
                // A list record counts one arc per target: "1 2 3 4" adds 3.
                mHeader.NumArcs += targets.Count;
                mHeader.EdgeCount += targets.Count;
            }

            protected override void OnAddEdge(int src, int target, double weight)
            {
                mHeader.NumEdges++;
                mHeader.EdgeCount++;
            }

            protected override void OnAddEdgeslist(int src, List<int> targets)
            {
                mHeader.NumEdges += targets.Count;
                mHeader.EdgeCount += targets.Count;
            }
        }
    }


}
