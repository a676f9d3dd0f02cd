/*
 * Reads an SGF file's header: SgfUtilities.ReadAttributeInfo parses the three attribute blocks,
 * and then the vertex and edge record blocks are counted line by line. Each step is handed the
 * line that ended the block before it, so the file must hold, in order, the attribute blocks, then
 * "*vertex-records", then "*edge-records". The header it returns takes direction and attribute
 * lists from the parsed attributes, but its counts come from those tallies, not from the stored
 * VertexCount and EdgeCount attributes.
 */
using System;
using System.IO;

namespace i2.Notebook.NuGraph.Serialization.Sgf
{
	public sealed class SgfHeader
	{
		public static SgfHeader GetHeaderInfo(string filePath)
		{
			SgfHeader header = null;
			int vertexCount;
			int edgeCount;

		    using (StreamReader reader = new StreamReader(filePath))
			{
				string currentLine = SgfUtilities.ReadAttributeInfo(reader, out header);
				currentLine = CountVertexRecords(currentLine, reader, out vertexCount);
				CountEdgeRecords(currentLine, reader, out edgeCount);
			}

			// Only IsDirected and the attribute lists are taken from the parsed header; a file
			// whose VertexCount attribute says 10 but holds 3 vertex lines gets VertexCount 3
			// here.
			SgfHeader result = new SgfHeader(header.IsDirected, vertexCount, edgeCount, header.GraphAttributes, header.VertexAttributes, header.EdgeAttributes);
            return result;
        }

		private static string CountVertexRecords(string currentLine, StreamReader reader, out int vertexCount)
		{
			// currentLine is the '*' line that ended the edge-attribute block, or null or empty if
			// the stream ran out first, and either of those throws here.
			if (currentLine != "*vertex-records")
			{
				throw new SgfFileFormatException("Invalid vertex block header");
			}

			vertexCount = 0;
			string retString = null;

			while (!reader.EndOfStream)
			{
				retString = reader.ReadLine();

                if (retString != null)
                {
                    retString = retString.Trim();

                    if (retString.Length > 0) 
					{
						// End of block?
						if (retString[0] == '*') 
						{
							break;
						}

						// Blank lines are skipped, so "a", "", "b" before the next '*' line count
						// as 2 records.
						vertexCount++;
					}
				}
			}

			// Returns the '*' line that ended the block, so CountEdgeRecords can check it; if the
			// stream ends first, this is the last line read instead.
			return retString;
		}

		private static string CountEdgeRecords(string currentLine, StreamReader reader, out int edgeCount)
		{
			if (currentLine != "*edge-records")
			{
				throw new SgfFileFormatException("Invalid edge block header");
			}

			edgeCount = 0;
			string retString = null;

			while (!reader.EndOfStream)
			{
				retString = reader.ReadLine();

                if (retString != null)
                {
                    retString = retString.Trim();

                    if (retString.Length > 0) 
					{
						// End of block?
						if (retString[0] == '*') 
						{
							break;
						}

						edgeCount++;
					}
				}
			}

			return retString;
		}

		public SgfHeader(bool directed, int vertexCount, int edgeCount, SgfAttributeList graphAttributes, SgfAttributeList vertexAttributes, SgfAttributeList edgeAttributes)
		{
			this.IsDirected = directed;
			this.VertexCount = vertexCount;
			this.EdgeCount = edgeCount;

			this.GraphAttributes = graphAttributes;
			this.VertexAttributes = vertexAttributes;
			this.EdgeAttributes = edgeAttributes;
		}

		public bool IsDirected { get; private set; }
		public int VertexCount { get; private set; }
		public int EdgeCount { get; private set; }
		public SgfAttributeList GraphAttributes { get; private set; }
		public SgfAttributeList VertexAttributes { get; private set; }
		public SgfAttributeList EdgeAttributes { get; private set; }
	}
}
