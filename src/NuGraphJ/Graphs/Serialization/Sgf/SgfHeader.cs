/*
 * Builds an SgfHeader whose vertex and edge counts come from counting the records in a file, not
 * from the count attributes the file declares. GetHeaderInfo opens the file and lets
 * SgfUtilities.ReadAttributeInfo parse the *sgf line and the three attribute blocks. It then
 * passes the returned current line through CountVertexRecords and on to CountEdgeRecords, so the
 * two counters must run in that order on the same reader. The header from ReadAttributeInfo
 * supplies only the direction flag and the attribute lists, and the finished instance has only
 * private setters.
 */
using System;
using System.IO;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf
{
    /// <summary>
    /// Specifies meta information about a semantic graph file.
    /// </summary>
    public sealed class SgfHeader
    {
        #region SGF serialization methods

        public static SgfHeader GetHeaderInfo(string filePath)
        {
            // Filled by ReadAttributeInfo; its VertexCount and EdgeCount come from the declared
            // attributes, and the counted values below replace them.
            SgfHeader header = null;
            int vertexCount;
            int edgeCount;

            // The using block disposes the reader before the header is built, and also when a
            // format exception leaves the block.
            using (StreamReader reader = new StreamReader(filePath))
            {
                string currentLine = SgfUtilities.ReadAttributeInfo(reader, out header);
                currentLine = CountVertexRecords(currentLine, reader, out vertexCount);
                CountEdgeRecords(currentLine, reader, out edgeCount);
            }

            SgfHeader ret = new SgfHeader(header.IsDirected, vertexCount, edgeCount,
                                          header.GraphAttributes, header.VertexAttributes,
                                          header.EdgeAttributes);
            return ret;
        }

        /// <summary>
        /// Counts non-blank lines up to the next line starting with '*' or the end of the file. For
        /// a block holding three records and one blank line, vertexCount is 3. It returns that '*'
        /// line, or null at the end of the file, and CountEdgeRecords checks that line next.
        /// </summary>
        private static string CountVertexRecords(string currentLine, StreamReader reader,
                                               out int vertexCount)
        {
            // Verify the record header
            if (currentLine != "*vertex-records")
            {
                throw new SgfFileFormatException("Invalid vertex block header");
            }

            vertexCount = 0;
            currentLine = reader.ReadLine();
            while (currentLine != null)
            {
                currentLine = currentLine.Trim();
                if (currentLine.Length == 0)
                {
                    // Blank line, ignore
                    currentLine = reader.ReadLine();
                }
                else if (currentLine[0] == '*')
                {
                    // Definition block header, end of vertex record list
                    break;
                }
                else
                {
                    vertexCount++;
                    currentLine = reader.ReadLine();
                }
            }

            return currentLine;
        }

        /// <summary>
        /// Counts edge lines the same way. Every record line counts, including self-loops that
        /// SgfDeserializer may skip when IgnoreSelfLoops is true, so the result is the number of
        /// lines, not the number of edges a load adds.
        /// </summary>
        private static string CountEdgeRecords(string currentLine, StreamReader reader, out int edgeCount)
        {
            // Verify the record header
            if (currentLine != "*edge-records")
            {
                throw new SgfFileFormatException("Invalid edge block header");
            }

            edgeCount = 0;
            currentLine = reader.ReadLine();
            while (currentLine != null)
            {
                currentLine = currentLine.Trim();
                if (currentLine.Length == 0)
                {
                    // Blank line, ignore
                    currentLine = reader.ReadLine();
                }
                else if (currentLine[0] == '*')
                {
                    // Definition block header, end of edge record list
                    break;
                }
                else
                {
                    edgeCount++;
                    currentLine = reader.ReadLine();
                }
            }

            return currentLine;
        }

        #endregion SGF serialization methods

        #region Construction

        public SgfHeader(bool directed, int vertexCount, int edgeCount,
                         SgfAttributeList graphAttributes,
                         SgfAttributeList vertexAttributes,
                         SgfAttributeList edgeAttributes)
        {
            this.IsDirected = directed;
            this.VertexCount = vertexCount;
            this.EdgeCount = edgeCount;
            this.GraphAttributes = graphAttributes;
            this.VertexAttributes = vertexAttributes;
            this.EdgeAttributes = edgeAttributes;
        }

        #endregion Construction

        #region Public Properties

        public bool IsDirected { get; private set; }
        public int VertexCount { get; private set; }
        public int EdgeCount { get; private set; }
        public SgfAttributeList GraphAttributes { get; private set; }
        public SgfAttributeList VertexAttributes { get; private set; }
        public SgfAttributeList EdgeAttributes { get; private set; }

        #endregion Public Properties
    }
}
