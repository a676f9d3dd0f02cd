/*
 * Parses the opening of an SGF file: the *sgf line, then the graph, vertex and edge attribute
 * blocks in that fixed order, each checked by its exact header line. Each block reader takes the
 * current line, consumes records until a line beginning with '*' or the end of the file, and
 * returns that line. Each reader's result is therefore the next one's input, and the caller gets
 * the line that should open the vertex records. TokenizeLine builds on TextUtilities for
 * quote-aware splitting, and both the block readers here and the record readers in SgfDeserializer
 * use it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf
{
    internal static class SgfUtilities
    {
        #region SGF serialization methods

        /// <summary>
        /// Returns the line after the edge-attribute block, which should be the "*vertex-records"
        /// header. Empty input, where ReadLine returns null, throws the format exception too.
        /// </summary>
        public static string ReadAttributeInfo(StreamReader reader, out SgfHeader header)
        {
            string currentLine = reader.ReadLine();

            // StartsWith lets *sgf be followed by other text on the first line, while the later
            // block headers must match exactly.
            if (currentLine == null || !currentLine.StartsWith("*sgf"))
            {
                throw new SgfFileFormatException("Invalid SGF file header");
            }

            SgfAttributeList graphAttributes = new SgfAttributeList();
            SgfAttributeList vertexAttributes = new SgfAttributeList();
            SgfAttributeList edgeAttributes = new SgfAttributeList();

            // The line right after *sgf goes straight to the header check with no blank-line
            // skipping or trimming, so the graph attribute header has to follow it directly.
            currentLine = reader.ReadLine();
            currentLine = ReadGraphAttributes(currentLine, reader, graphAttributes);
            currentLine = ReadVertexAttributes(currentLine, reader, vertexAttributes);
            currentLine = ReadEdgeAttributes(currentLine, reader, edgeAttributes);

            // Only graph attributes tagged sgf, compared lower-cased, are searched, so a user
            // attribute named Directed with another tag is ignored here. Find returns the first
            // match, so the earliest sgf-tagged Directed wins.
            Predicate<SgfAttribute> isSgf =
                                     p => p.Tag.ToLower() == "sgf";
            List<SgfAttribute> sgfAttrs = graphAttributes.FindAllAttributes(isSgf);
            Predicate<SgfAttribute> directed =
                                     p => p.Name == "Directed";
            SgfAttribute directedAttr = sgfAttrs.Find(directed);
            bool isDirected = false;
            // A missing attribute and an unparsable value both leave false; the out value is reset
            // explicitly after a failed parse.
            if (directedAttr != null)
            {
                if (!directedAttr.TryGetBoolValue(out isDirected))
                {
                    isDirected = false;
                }
            }

            Predicate<SgfAttribute> proteinCount =
                                     p => p.Name == "VertexCount";
            SgfAttribute vertexCountAttr = sgfAttrs.Find(proteinCount);
            int vertexCount = 0;
            // A missing or unparsable count becomes 0. The deserializer uses this value only as
            // the vertex table's initial capacity, and SgfHeader.GetHeaderInfo replaces it with a
            // counted value.
            if (vertexCountAttr != null)
            {
                if (!vertexCountAttr.TryGetIntValue(out vertexCount))
                {
                    vertexCount = 0;
                }
            }

            Predicate<SgfAttribute> interactionCount =
                                     p => p.Name == "EdgeCount";
            SgfAttribute edgeCountAttr = sgfAttrs.Find(interactionCount);
            int edgeCount = 0;
            if (edgeCountAttr != null)
            {
                if (!edgeCountAttr.TryGetIntValue(out edgeCount))
                {
                    edgeCount = 0;
                }
            }

            header = new SgfHeader(isDirected, vertexCount, edgeCount,
                                   graphAttributes, vertexAttributes, edgeAttributes);

            return currentLine;
        }

        /// <summary>
        /// A graph attribute line holds a name, a type, a value and an optional tag. For example,
        /// "Title",String,"Hi",user gives four tokens, and any count other than three or four
        /// throws.
        /// </summary>
        private static string ReadGraphAttributes(string currentLine, StreamReader reader,
                                            SgfAttributeList attributeList)
        {
            // Verify the block header
            if (currentLine != "*graph-attributes")
            {
                throw new SgfFileFormatException("Invalid graph attribute block header");
            }

            currentLine = reader.ReadLine();
            // The end of the file ends the block and returns null, which the next header check
            // rejects with a format exception.
            while (currentLine != null)
            {
                // Lines are trimmed before the checks, so indented records and an indented '*'
                // header both work, and the header line returned is the trimmed one.
                currentLine = currentLine.Trim();
                if (currentLine.Length == 0)
                {
                    // Blank line, ignore
                    currentLine = reader.ReadLine();
                }
                else if (currentLine[0] == '*')
                {
                    // Definition block header, end of attribute list
                    break;
                }
                else
                {
                    // Split the definition apart and create the attribute
                    List<string> tokens = SgfUtilities.TokenizeLine(currentLine);
                    if (tokens.Count != 3 && tokens.Count != 4)
                    {
                        throw new SgfFileFormatException("Invalid graph attribute definition");
                    }

                    string name = tokens[0];
                    string typeStr = tokens[1];
                    string value = tokens[2];

                    // Enum.Parse here is case-sensitive, and a type name it does not know throws
                    // its own exception rather than SgfFileFormatException.
                    SgfAttributeType type =
                            (SgfAttributeType) Enum.Parse(typeof(SgfAttributeType), typeStr);

                    string tag = "";
                    if (tokens.Count == 4)
                    {
                        tag = tokens[3];
                    }

                    // Attributes are appended in file order, and GetActivePropertyHandlers in the
                    // deserializer pairs that order with the record columns.
                    SgfAttribute attribute = new SgfAttribute(name, type, value, tag);
                    attributeList.AddAttribute(attribute);

                    currentLine = reader.ReadLine();
                }
            }

            return currentLine;
        }

        private static string ReadVertexAttributes(string currentLine, StreamReader reader,
                                             SgfAttributeList attributeList)
        {
            // Verify the block header
            if (currentLine != "*vertex-attributes")
            {
                throw new SgfFileFormatException("Invalid vertex attribute block header");
            }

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
                    // Definition block header, end of attribute list
                    break;
                }
                else
                {
                    // Split the definition apart and create the attribute
                    List<string> tokens = SgfUtilities.TokenizeLine(currentLine);
                    // Declarations carry no value, only a name, a type and an optional tag, so
                    // they have two or three tokens.
                    if (tokens.Count != 2 && tokens.Count != 3)
                    {
                        throw new SgfFileFormatException("Invalid vertex attribute definition");
                    }

                    string name = tokens[0];
                    string typeStr = tokens[1];

                    string tag = "";
                    if (tokens.Count == 3)
                    {
                        tag = tokens[2];
                    }

                    SgfAttributeType type =
                        (SgfAttributeType) Enum.Parse(typeof(SgfAttributeType), typeStr);

                    // This constructor is given only the name, the type and the tag, with no
                    // value.
                    SgfAttribute attribute = new SgfAttribute(name, type, tag);
                    attributeList.AddAttribute(attribute);

                    currentLine = reader.ReadLine();
                }
            }

            return currentLine;
        }

        private static string ReadEdgeAttributes(string currentLine, StreamReader reader,
                                                 SgfAttributeList attributeList)
        {
            // Verify the block header
            if (currentLine != "*edge-attributes")
            {
                throw new SgfFileFormatException("Invalid edge attribute block header");
            }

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
                    // Definition block header, end of attribute list
                    break;
                }
                else
                {
                    // Split the definition apart and create the attribute
                    List<string> tokens = SgfUtilities.TokenizeLine(currentLine);
                    // Applies the same two-or-three token rule as the vertex declarations.
                    if (tokens.Count != 2 && tokens.Count != 3)
                    {
                        throw new SgfFileFormatException("Invalid edge attribute definition");
                    }

                    string name = tokens[0];
                    string typeStr = tokens[1];

                    string tag = "";
                    if (tokens.Count == 3)
                    {
                        tag = tokens[2];
                    }

                    SgfAttributeType type =
                            (SgfAttributeType) Enum.Parse(typeof(SgfAttributeType), typeStr);

                    SgfAttribute attribute = new SgfAttribute(name, type, tag);
                    attributeList.AddAttribute(attribute);

                    currentLine = reader.ReadLine();
                }
            }

            return currentLine;
        }

        /// <summary>
        /// Splits the line into an array of tokens, considering the SGF separator
        /// character (comma) and quoted strings.
        /// </summary>
        /// <param name="line">The line to parse.</param>
        internal static List<string> TokenizeLine(string line)
        {
            // Splits on commas outside double quotes; case-insensitive matching has no effect on
            // these two characters.
            string[] results = TextUtilities.Split(line, ",", "\"", true);

            List<string> tokens = new List<string>();
            foreach (string result in results)
            {
                // Each token is trimmed, then one pair of surrounding quotes is removed, so "a,b"
                // , c yields a,b and c. An empty field stays an empty string, which the record
                // readers treat as a missing value.
                string quotedStr = result.Trim();
                string unquotedStr = TextUtilities.UnquoteString(quotedStr);
                tokens.Add(unquotedStr);
            }

            return tokens;
        }

        #endregion SGF serialization methods
    }
}
