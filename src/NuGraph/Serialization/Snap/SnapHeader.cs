/*
 * Scans the leading comment lines of a SNAP file for the vertex count, edge count and direction.
 * It stops at the first data line, and that line's column count decides whether edges are
 * weighted. Values whose directives are absent keep the constructor defaults: directed, zero
 * counts and unweighted.
 */
using System;
using System.IO;

namespace i2.Notebook.NuGraph.Serialization.Snap
{
	public class SnapHeader
	{
		public static SnapHeader GetHeader(string snapFilePath) 
		{
			SnapHeader header = new SnapHeader();
			char[] delimiters = { ' ', '\t' };
			
			using (StreamReader reader = new StreamReader(snapFilePath))
			{
				string line = reader.ReadLine();

				while (line != null)
				{
					string[] tokens = line.Split(delimiters);

					// Information 
					if (tokens[0] == "#" || line.Trim().Length == 0)
					{
						string directive = (tokens.Length > 1 ? tokens[1] : "");

						if (directive == "Nodes:")
						{
							if (tokens.Length < 5)
							{
								throw new FormatException("Invalid node count header");
							}

							header.VertexCount = Int32.Parse(tokens[2]);
							header.EdgeCount = Int32.Parse(tokens[4]);
						}
						else if (directive == "Directed")
						{
							header.IsDirected = true;
						}
						else if (directive == "Undirected")
						{
							header.IsDirected = false;
						}
					}
					// First edge
					else 
					{
						// Three or more tokens on the first edge line, such as "1 2 0.5", mark the
						// edges as weighted.
						header.WeightedEdges = (tokens.Length > 2);
						break;
					}

					line = reader.ReadLine();
				}
			}

			return header;
		}
		
		public SnapHeader() 
		{
			this.IsDirected = true;
			this.VertexCount = 0;
			this.EdgeCount = 0;
			this.WeightedEdges = false;
		}

		public bool IsDirected { get; private set; }
		public int VertexCount { get; private set; }
		public int EdgeCount { get; private set; }
		public bool WeightedEdges { get; private set; }
	}
}
