/*
 * Parses the front of an SGF stream: it checks the "*sgf" line, then reads the graph, vertex and
 * edge attribute blocks in that fixed order. Each block reader takes the header line already read,
 * checks it, reads lines until one starts with '*', and returns that line for the next reader to
 * check. Callers must therefore feed each return value into the next call. Attribute lines are
 * split by TokenizeLine on commas outside double quotes, with quotes removed. ReadAttributeInfo
 * also looks up the "sgf"-tagged Directed, VertexCount and EdgeCount graph attributes to build an
 * SgfHeader.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Serialization.Sgf
{
	internal static class SgfUtilities
	{
		public static string ReadAttributeInfo(StreamReader reader, out SgfHeader header)
		{
			// Read in SgfGraph header
			string currentLine = reader.ReadLine();

			// A null first line, as in an empty file, throws the format exception as well.
			if (currentLine == null || !currentLine.StartsWith("*sgf"))
			{
				throw new SgfFileFormatException("Invalid SGF file header");
			}

			// "*graph-attributes"
			SgfAttributeList graphAttributes = new SgfAttributeList();
			SgfAttributeList vertexAttributes = new SgfAttributeList();
			SgfAttributeList edgeAttributes = new SgfAttributeList();

			// The line right after "*sgf" must be exactly "*graph-attributes", or
			// ReadGraphAttributes throws.
			currentLine = reader.ReadLine();
			currentLine = ReadGraphAttributes(currentLine, reader, graphAttributes);

			// "*vertex-attributes" intro line already read
			currentLine = ReadVertexAttributes(currentLine, reader, vertexAttributes);

			// "*edge-attributes" intro line already read
			currentLine = ReadEdgeAttributes(currentLine, reader, edgeAttributes);

			// The tag is matched without regard to case, so "SGF" also matches, while attribute
			// names must match exactly.
			List<SgfAttribute> node = graphAttributes.FindAll(p => p.Tag.ToLower() == "sgf");
			SgfAttribute directedProperty = node.Find(p => p.Name == "Directed");
			bool directed = false;
			
			if (directedProperty != null) 
			{
				// A missing attribute and an unparsable value both leave the default: false for
				// Directed, 0 for the counts.
				if (!directedProperty.TryGetValue(out directed))
				{
					directed = false;
				}
			}

			SgfAttribute vertexCountProperty = node.Find(p => p.Name == "VertexCount");
			int vertexCount = 0;

			if (vertexCountProperty != null)
			{
				if (!vertexCountProperty.TryGetValue(out vertexCount))
				{
					vertexCount = 0;
				}
			}

			SgfAttribute edgeCountProperty = node.Find(p => p.Name == "EdgeCount");
			int edgeCount = 0;

			if (edgeCountProperty != null)
			{
				if (!edgeCountProperty.TryGetValue(out edgeCount))
				{
					edgeCount = 0;
				}
			}

			// The vertex and edge counts here come from the stored attributes;
			// SgfHeader.GetHeaderInfo replaces them with counted record lines.
			header = new SgfHeader(directed, vertexCount, edgeCount, graphAttributes, vertexAttributes, edgeAttributes);

			return currentLine;
		}

		public static string ReadGraphAttributes(string currentLine, StreamReader reader, SgfAttributeList attributeList)
		{
			if (currentLine != "*graph-attributes")
			{
				throw new SgfFileFormatException("Invalid graph attribute block header");
			}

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

						List<string> tokens = TokenizeLine(retString);

						// A graph attribute line is name,type,value with an optional fourth field
						// for the tag.
						if (tokens.Count != 3 && tokens.Count != 4) 
						{
							throw new SgfFileFormatException("Invalid graph attribute definition");
						}

						string name = tokens[0];
						string typeString = tokens[1];
						string value = tokens[2];
						string tag = (tokens.Count == 4 ? tokens[3] : "");

						// Enum.Parse matches the type name case-sensitively and throws
						// ArgumentException, not SgfFileFormatException, for an unknown name.
						SgfAttributeType type = (SgfAttributeType) Enum.Parse(typeof(SgfAttributeType), typeString);

						SgfAttribute attribute = new SgfAttribute(name, type, value, tag);
						attributeList.Add(attribute);
						// Clearing retString after each attribute makes the method return null if
						// the stream ends without a new '*' line (or "" if the last line is
						// blank), so the next block's header check throws.
						retString = null;
					}
				}
			}

			return retString;
		}

		public static string ReadVertexAttributes(string currentLine, StreamReader reader, SgfAttributeList attributeList)
		{
			if (currentLine != "*vertex-attributes")
			{
				throw new SgfFileFormatException("Invalid vertex attribute block header");
			}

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

						List<string> tokens = TokenizeLine(retString);

						// Vertex attribute lines have no value field: name,type with an optional
						// third field for the tag.
						if (tokens.Count != 2 && tokens.Count != 3) 
						{
							throw new SgfFileFormatException("Invalid vertex attribute definition");
						}

						string name = tokens[0];
						string typeString = tokens[1];
						string tag = (tokens.Count == 3 ? tokens[2] : "");

						SgfAttributeType type = (SgfAttributeType) Enum.Parse(typeof(SgfAttributeType), typeString);

						SgfAttribute attribute = new SgfAttribute(name, type, tag);
						attributeList.Add(attribute);
						retString = null;
					}
				}
			}

			return retString;
		}

		public static string ReadEdgeAttributes(string currentLine, StreamReader reader, SgfAttributeList attributeList)
		{
			if (currentLine != "*edge-attributes")
			{
				throw new SgfFileFormatException("Invalid edge attribute block header");
			}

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

						List<string> tokens = TokenizeLine(retString);

						// Same layout as vertex attributes: name,type with an optional tag.
						if (tokens.Count != 2 && tokens.Count != 3) 
						{
							throw new SgfFileFormatException("Invalid edge attribute definition");
						}

						string name = tokens[0];
						string typeString = tokens[1];
						string tag = (tokens.Count == 3 ? tokens[2] : "");

						SgfAttributeType type = (SgfAttributeType) Enum.Parse(typeof(SgfAttributeType), typeString);

						SgfAttribute attribute = new SgfAttribute(name, type, tag);
						attributeList.Add(attribute);
						retString = null;
					}
				}
			}

			return retString;
		}
		
		/// <summary>
		/// Example: the line "a,b",String,"x" gives the tokens a,b then String then x, because the
		/// comma inside quotes does not split. A trailing comma adds an empty final token, which
		/// changes the count the callers check.
		/// </summary>
		public static List<string> TokenizeLine(string line)
		{
			string[] strings = TextUtilities.Split(line, ",", "\"", true);
			List<string> tokens = new List<string>();

			foreach (string currentString in strings)
			{
				string trimedString = currentString.Trim();
				string token = TextUtilities.UnquoteString(trimedString);

				tokens.Add(token);
			}

			return tokens;
		}
	}
}
