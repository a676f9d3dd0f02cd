/*
 * Drives a line-by-line, event-style parse of a Pajek network file and leaves the meaning of each
 * record to subclasses. Parse tracks the current section, and trims and tokenizes each line. Lines
 * starting with '*' are section headers; other lines go to the record parser for that section,
 * which turns tokens into numbers and raises the matching On... callback. Every section change
 * fires the old section's end callback before the new one's start callback, and the open section
 * is ended again at end of file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Pajek
{
    public abstract class PajekFileParser
    {
        /// <summary>
        /// INITIAL covers text before the first header and after *Network; records in it are
        /// ignored.
        /// </summary>
        enum PajekFileSection
        {
            INITIAL,
            VERTICES,
            ARCS,
            ARCSLIST,
            EDGES,
            EDGESLIST
        }

        private StreamReader reader;

        private int vertexCount;
        /// <summary>
        /// Third token of the *Vertices header when present, else 0. For "*Vertices 10 4" it is 4
        /// and VertexCount is 10.
        /// </summary>
        private int vertexCount2;

        /// <summary>
        /// One list is reused for every *Arcslist and *Edgeslist record and is created by the
        /// *Vertices header. Subclasses receive this same instance, and the next list record clears
        /// it, so they must copy anything they keep.
        /// </summary>
        private List<int> vertexIds;

        public StreamReader Reader
        {
            get { return this.reader; }
        }

        public int VertexCount
        {
            get { return vertexCount; }
        }

        public int VertexCount2
        {
            get { return vertexCount2; }
        }

        protected PajekFileParser(StreamReader reader)
        {
            this.reader = reader;
            this.vertexCount = 0;
            this.vertexCount2 = 0;
            this.vertexIds = null;
        }

        /// <summary>
        /// Lines before the first section header are ignored. The last section gets its end
        /// callback at end of file.
        /// </summary>
        protected void Parse()
        {
            PajekFileSection pajekFileSection = PajekFileSection.INITIAL;

            string line;
            while ((line = Reader.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines are skipped before the '*' test, which would otherwise index an
                // empty string.
                if (line == "") continue;

                List<string> tokens = PajekUtilities.TokenizeLine(line);

                // The test looks at the trimmed line, so leading spaces before '*' still mark a
                // header.
                if (line[0] == '*')
                {
                    pajekFileSection = ParseSectionHeader(pajekFileSection, tokens);
                }
                else
                {
                    // Records in INITIAL match no case and are dropped.
                    switch (pajekFileSection)
                    {
                        case PajekFileSection.VERTICES:
                            ParseVerticesRecord(tokens);
                            break;

                        case PajekFileSection.ARCS:
                            ParseArcsRecord(tokens);
                            break;

                        case PajekFileSection.ARCSLIST:
                            ParseArcslistRecord(tokens);
                            break;

                        case PajekFileSection.EDGES:
                            ParseEdgesRecord(tokens);
                            break;

                        case PajekFileSection.EDGESLIST:
                            ParseEdgeslistRecord(tokens);
                            break;
                    }
                }
            }

            // The end of file ends the section still open.
            EndSection(pajekFileSection);
        }

        /// <summary>
        /// Fires the end callback of the given section, if it is one.
        /// </summary>
        private void EndSection(PajekFileSection currentSection)
        {
            switch (currentSection)
            {
                case PajekFileSection.VERTICES:
                    OnEndVertices();
                    break;

                case PajekFileSection.ARCS:
                    OnEndArcs();
                    break;

                case PajekFileSection.ARCSLIST:
                    OnEndArcslist();
                    break;

                case PajekFileSection.EDGES:
                    OnEndEdges();
                    break;

                case PajekFileSection.EDGESLIST:
                    OnEndEdgeslist();
                    break;
            }
        }

        private PajekFileSection ParseSectionHeader(PajekFileSection currentSection, List<string> tokens)
        {
            // The old section is ended before the header is recognized, so an unknown header still
            // fires that end callback before throwing.
            EndSection(currentSection);

            PajekFileSection fileSection = currentSection;
            // Matching is case-insensitive: "*vertices", "*Vertices" and "*VERTICES" all start a
            // vertex section.
            string sectionHeader = tokens[0].ToUpperInvariant();

            if (sectionHeader == "*VERTICES")
            {
                fileSection = PajekFileSection.VERTICES;
                // The count is required. A header without it throws ArgumentOutOfRangeException at
                // tokens[1], and a non-numeric count throws FormatException.
                vertexCount = int.Parse(tokens[1]);
                if (tokens.Count > 2)
                {
                    vertexCount2 = int.Parse(tokens[2]);
                }
                vertexIds = new List<int>(vertexCount);
                OnStartVertices(vertexCount, vertexCount2);
            }
            else if (sectionHeader == "*ARCS")
            {
                fileSection = PajekFileSection.ARCS;
                OnStartArcs();
            }
            else if (sectionHeader == "*ARCSLIST")
            {
                fileSection = PajekFileSection.ARCSLIST;
                OnStartArcslist();
            }
            else if (sectionHeader == "*EDGES")
            {
                fileSection = PajekFileSection.EDGES;
                OnStartEdges();
            }
            else if (sectionHeader == "*EDGESLIST")
            {
                fileSection = PajekFileSection.EDGESLIST;
                OnStartEdgeslist();
            }
            else if (sectionHeader == "*NETWORK")
            {
                fileSection = PajekFileSection.INITIAL;
            }
            else
            {
                // Any other '*' header stops the parse with this exception.
                throw new PajekFileFormatException();
            }

            return fileSection;
        }

        private void ParseVerticesRecord(List<string> tokens)
        {
            int seqId = int.Parse(tokens[0]);

            // The label token is optional and a missing one gives "". Surrounding quotes are
            // removed: "\"a b\"" gives "a b", and an unquoted "ab" stays "ab".
            string labelToken = tokens.Count > 1 ? tokens[1] : "";
            int start = labelToken.StartsWith("\"") ? 1 : 0;
            // A token with only a closing quote, such as ab followed by a quote, loses just that
            // quote: start 0 and end 1 give "ab".
            int end = labelToken.EndsWith("\"") ? labelToken.Length-2 : labelToken.Length-1;
            string label = labelToken.Substring(start, end - start + 1);

            OnAddVertex(seqId, label);
        }

        private void ParseArcsRecord(List<string> tokens)
        {
            int source = int.Parse(tokens[0]);
            int target = int.Parse(tokens[1]);
            double weight = 1.0;
            // A third token replaces the default weight of 1.0 and any further tokens are ignored.
            // It is read with the invariant culture, so "2.5" means 2.5 on any machine.
            if (tokens.Count >= 3)
            {
                weight = double.Parse(tokens[2], CultureInfo.InvariantCulture);
            }

            OnAddArc(source, target, weight);
        }

        private void ParseArcslistRecord(List<string> tokens)
        {
            int source = int.Parse(tokens[0]);

            vertexIds.Clear();

            // Tokens after the first are the targets: "3 1 4 5" gives source 3 and targets 1, 4
            // and 5.
            for (int ii = 1; ii < tokens.Count; ii++)
            {
                vertexIds.Add(int.Parse(tokens[ii]));
            }

            OnAddArcslist(source, vertexIds);
        }

        private void ParseEdgesRecord(List<string> tokens)
        {
            int source = int.Parse(tokens[0]);
            int target = int.Parse(tokens[1]);
            double weight = 1.0;
            if (tokens.Count >= 3)
            {
                weight = double.Parse(tokens[2], CultureInfo.InvariantCulture);
            }

            OnAddEdge(source, target, weight);
        }

        private void ParseEdgeslistRecord(List<string> tokens)
        {
            int source = int.Parse(tokens[0]);

            vertexIds.Clear();

            // Same layout as arc lists: "2 7 8" gives source 2 and targets 7 and 8.
            for (int ii = 1; ii < tokens.Count; ii++)
            {
                vertexIds.Add(int.Parse(tokens[ii]));
            }

            OnAddEdgeslist(source, vertexIds);
        }

        /// <summary>
        /// The hooks do nothing by default, so a subclass overrides only the events it needs.
        /// OnStartVertices runs after VertexCount, VertexCount2 and the id list are set.
        /// </summary>
        protected virtual void OnStartVertices(int vertexCount, int vertexCount2)
        { }

        protected virtual void OnAddVertex(int seqId, string label)
        { }

        protected virtual void OnEndVertices()
        { }

        protected virtual void OnStartArcs()
        { }

        protected virtual void OnAddArc(int src, int target, double weight)
        { }

        protected virtual void OnEndArcs()
        { }

        protected virtual void OnStartArcslist()
        { }

        protected virtual void OnAddArcslist(int src, List<int> targets)
        { }

        protected virtual void OnEndArcslist()
        { }

        protected virtual void OnStartEdges()
        { }

        protected virtual void OnAddEdge(int src, int target, double weight)
        { }

        protected virtual void OnEndEdges()
        { }

        protected virtual void OnStartEdgeslist()
        { }

        protected virtual void OnAddEdgeslist(int src, List<int> targets)
        { }

        protected virtual void OnEndEdgeslist()
        { }
    }
}
