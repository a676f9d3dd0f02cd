/*
 * Reads a Pajek .net file line by line and reports its content through virtual callbacks that
 * subclasses override. Parse trims each line, skips blanks and tokenizes the rest with
 * PajekUtilities. A line starting with '*' switches the section; any other line goes to the
 * current section's record parser. Each section gets an OnStart call when its header is read and
 * an OnEnd call when the next header or the end of the stream is read. Records are parsed into
 * integer ids, optional double weights or id lists before the matching OnAdd callback runs.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Serialization.Pajek
{
	/// <summary>
	/// Base class for Pajek *.net file parsing.
	/// </summary>
	public abstract class PajekFileParser
	{
		private enum FileSection
		{
			/// <summary>
			/// State before any header; records read in it are ignored.
			/// </summary>
			Initial,
			Vertices,
			Arcs,
			Arcslist,
			Edges,
			Edgeslist,
		}
		private StreamReader reader;
		/// <summary>
		/// Set from the *Vertices header; vertexCount2 stays 0 unless the header gives a second
		/// number.
		/// </summary>
		private int vertexCount;
		private int vertexCount2;
		/// <summary>
		/// Buffer shared by list records, created at the *Vertices header with vertexCount as
		/// capacity and cleared for each list record.
		/// </summary>
		private List<int> vertexIds;
	
		public StreamReader Reader { get { return reader; } }
		public int VertexCount { get { return vertexCount; } }
		public int VertexCount2 { get { return vertexCount2; } }
		
		protected PajekFileParser(StreamReader reader)
		{
			this.reader = reader;
			vertexCount = 0;
			vertexCount2 = 0;
			vertexIds = null;
		}
		
		protected void Parse()
		{
			FileSection section = FileSection.Initial;
			while(! Reader.EndOfStream)
			{
				// Trimming means an indented header still starts with '*'.
				string line = Reader.ReadLine().Trim();
				
				// First four clauses account for my experiences with Pajek *.net files.
				// Article by de Nooy et al. does not specifically say *Vertices, *Arcs, *Arcslist, *Edges, or *Edgeslist
				// cannot be in whitespace terminated strings.
				if(line == "") continue;
				
				List<string> tokens = PajekUtilities.TokenizeLine(line);
				// first, handle header lines
				if(line[0] == '*')
				{
					section = ParseSectionHeader(section, tokens);
				}
				else
				{
					// handle section content
					switch(section)
					{
						case FileSection.Vertices:
							ParseVerticesRecord(tokens);
							break;
						case FileSection.Arcs:
							ParseArcsRecord(tokens);
							break;
						case FileSection.Arcslist:
							ParseArcslistRecord(tokens);
							break;
						case FileSection.Edges:
							ParseEdgesRecord(tokens);
							break;
						case FileSection.Edgeslist:
							ParseEdgeslistRecord(tokens);
							break;
						default:
							break;
					}
				}
			}
			// The end of the stream ends the section still open.
			EndSection(section);
		}

		// Fires the end callback of the given section, if it is one.
		private void EndSection(FileSection currentSection)
		{
			switch(currentSection)
			{
				case FileSection.Vertices:
					OnEndVertices();
					break;
				case FileSection.Arcs:
					OnEndArcs();
					break;
				case FileSection.Arcslist:
					OnEndArcslist();
					break;
				case FileSection.Edges:
					OnEndEdges();
					break;
				case FileSection.Edgeslist:
					OnEndEdgeslist();
					break;
				default:
					break;
			}
		}
		
		
		// can throw an InvalidDataExceptionif header is not understood.
		private FileSection ParseSectionHeader(FileSection currentSection, List<string> tokens)
		{
			// The section being left gets its OnEnd call first, even when the new header is
			// unknown and throws; Parse ends the section still open at end of stream.
			FileSection section = currentSection;
			
			EndSection(currentSection);
			
			section = currentSection;
			// Uppercasing makes the keyword case-insensitive, so '*Vertices' and '*VERTICES'
			// match; extra tokens are ignored except on *Vertices.
			string key = tokens[0].ToUpperInvariant();
			if(key == "*VERTICES")
			{
				section = FileSection.Vertices;
				// test for two-segment format
				vertexCount = int.Parse(tokens[1]);
				if(tokens.Count > 2)
				{
					vertexCount2 = int.Parse(tokens[2]);
				}
				
				// Allocated only here, so an *Arcslist or *Edgeslist record before any *Vertices
				// header finds vertexIds null.
				vertexIds = new List<int>(vertexCount);
				
				OnStartVertices(vertexCount, vertexCount2);
			}
			else if(key == "*ARCS")
			{
				section = FileSection.Arcs;
				OnStartArcs();
			}
			else if(key == "*ARCSLIST")
			{
				section = FileSection.Arcslist;
				OnStartArcslist();
			}
			else if(key == "*EDGES")
			{
				section = FileSection.Edges;
				OnStartEdges();
			}
			else if(key == "*EDGESLIST")
			{
				section = FileSection.Edgeslist;
				OnStartEdgeslist();
			}
			else if(key == "*NETWORK")
			{
				section = FileSection.Initial;
			}
			else
			{
				throw new InvalidDataException();
			}
			
			return section;
		}
		
		private void ParseVerticesRecord(List<string> tokens)
		{
			int seqId = int.Parse(tokens[0]);
			
			string label = tokens.Count > 1 ? tokens[1] : "";

			// whether DQUOTE was included at beginning and end of label does not matter, 
			// so make simple balanced test
			int s = label.StartsWith("\"") ? 1 : 0;
			int e = label.EndsWith("\"") ? label.Length-2 : label.Length-1;
			
			string quotelessLabel = label.Substring(s, (e-s)+1);
			
			// if the sequence id is omitted, the file is malformed
			OnAddVertex(seqId, quotelessLabel);
		}
		
		private void ParseArcsRecord(List<string> tokens)
		{
			int src = int.Parse(tokens[0]);
			int target = int.Parse(tokens[1]);
			
			// The weight is 1.0 when the record has only two ids; tokens after the third are
			// ignored.
			double weight = 1.0;
			if(tokens.Count >= 3)
			{
				weight = double.Parse(tokens[2], CultureInfo.InvariantCulture);
			}
			
			OnAddArc(src, target, weight);
		}
		
		private void ParseArcslistRecord(List<string> tokens)
		{
			int src = int.Parse(tokens[0]);
			// The same list is cleared and refilled for every record, so an override that keeps
			// the targets must copy them before returning.
			vertexIds.Clear();
			for(int i=1; i < tokens.Count; i++)
			{
				vertexIds.Add(int.Parse(tokens[i]));
			}
			
			OnAddArcslist(src, vertexIds);
		}
		
		private void ParseEdgesRecord(List<string> tokens)
		{
			int src = int.Parse(tokens[0]);
			int target = int.Parse(tokens[1]);
			
			double weight = 1.0;
			if(tokens.Count >= 3)
			{
				weight = double.Parse(tokens[2], CultureInfo.InvariantCulture);
			}
			
			OnAddEdge(src, target, weight);
		}
		
		private void ParseEdgeslistRecord(List<string> tokens)
		{
			int src = int.Parse(tokens[0]);
			vertexIds.Clear();
			for(int i=1; i < tokens.Count; i++)
			{
				vertexIds.Add(int.Parse(tokens[i]));
			}
			
			OnAddEdgeslist(src, vertexIds);
		}
		
		
		
		// the OnXXX methods come in a set of three for each section, Vertices,
		// Arcs, or Edges.
		
		/// <summary>
		/// Called when the *Vertices section header is read. The section content
		/// consists of an integer id and an optional string label for each vertex.
		/// </summary>
		/// <param name="vertexCount"></param>
		/// <param name="vertexCount2"></param>
		protected virtual void OnStartVertices(int vertexCount, int vertexCount2)
		{}
		/// <summary>
		/// Called when a vertex id and optional string label is read.
		/// Note that the *Vertices section label does not need to be enclosed
		/// in DQUOTES (true for any section's label or or attribute).
		/// </summary>
		/// <param name="seqId"></param>
		/// <param name="label"></param>
		protected virtual void OnAddVertex(int seqId, string label)
		{}
		/// <summary>
		/// Called when the end of the *Vertices section is encountered.
		/// </summary>
		protected virtual void OnEndVertices()
		{}
		
		/// <summary>
		/// Called when the *Arcs section header is read. The section content consists
		/// of records of a source id and a target id whether the arc is directed and from
		/// *Vertexes the source vertex to the target vertex.
		/// </summary>
		protected virtual void OnStartArcs()
		{}
		/// <summary>
		/// Called when an arc is read.
		/// </summary>
		/// <param name="src">Sequential vertex id starting at 1.</param>
		/// <param name="target">Sequential vertex id starting at 1.</param>
		/// <param name="weight"></param>
		protected virtual void OnAddArc(int src, int target, double weight)
		{}
		/// <summary>
		/// Called when the end of the *Arcs section is encountered.
		/// </summary>
		protected virtual void OnEndArcs()
		{}

		/// <summary>
		/// *Arcslist hooks: each record is a source id followed by any number of target ids,
		/// delivered as the shared list.
		/// </summary>
		protected virtual void OnStartArcslist()
		{}
		protected virtual void OnAddArcslist(int src, List<int> targets)
		{}
		protected virtual void OnEndArcslist()
		{}

		/// <summary>
		/// *Edges hooks, called per record with two ids and a weight that defaults to 1.0.
		/// </summary>
		protected virtual void OnStartEdges()
		{}
		protected virtual void OnAddEdge(int src, int target, double weight)
		{}
		protected virtual void OnEndEdges()
		{}

		/// <summary>
		/// *Edgeslist hooks, delivering each record's targets in the same shared list as *Arcslist.
		/// </summary>
		protected virtual void OnStartEdgeslist()
		{}
		protected virtual void OnAddEdgeslist(int src, List<int> targets)
		{}
		protected virtual void OnEndEdgeslist()
		{}
	}
}
