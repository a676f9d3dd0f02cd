/*
 * Keeps one static text log open at a time and builds each line in a buffer. Write appends text,
 * WriteLine emits the buffered text plus any message as one line, and Close writes whatever is
 * pending before closing the file. Open must come before any WriteLine, Dump or Close call, since
 * those all write through the static writer that Open creates. The Dump methods print a graph's
 * nodes, edges and per-node edge lists, or the entries of node and edge maps, between "====="
 * marker lines.
 */
using System.IO;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
	public class GmpLogfile
	{
		/// <summary>
		/// Shared by every caller in the process and set only by Open.
		/// </summary>
		static StreamWriter mStreamWriter;
		/// <summary>
		/// Text of the line being built. Null means nothing is pending, and null concatenated with
		/// a string yields just that string.
		/// </summary>
		static string mLineBuffer;
		
		public static void Open(string filePath)
		{
			Open(filePath, null);
		}
		
		public static void Open(string filePath, string header)
		{
			mStreamWriter = new StreamWriter(filePath);
			mLineBuffer = null;
			if (header != null)
			{
				mStreamWriter.WriteLine(header);
			}
		}

		public static void Close()
		{
			// Writes any partial line left by Write. When nothing is pending this still emits an
			// empty line, because WriteLine with a null string writes only the line terminator.
			mStreamWriter.WriteLine(mLineBuffer);
			mLineBuffer = null;
			mStreamWriter.Close();
		}

		public static void Write(string message)
		{
			// Only buffers; nothing reaches the file until WriteLine or Close is called.
			mLineBuffer = mLineBuffer + message;
		}
			
		public static void WriteLine()
		{
			mStreamWriter.WriteLine(mLineBuffer);
			mLineBuffer = null;
		}

		public static void WriteLine(string message)
		{
			mLineBuffer = mLineBuffer + message;
			mStreamWriter.WriteLine(mLineBuffer);
			mLineBuffer = null;
		}	
		
		public static void DumpGraph(GmpGraph g)
		{
			WriteLine("===== DumpGraph");
			WriteLine("Nodes");
			foreach(GmpNode v in g.AllNodes)
			{
				WriteLine(v.ID);
			}
			
			WriteLine("Edges");
			foreach(GmpEdge e in g.AllEdges)
			{
				// Each edge line reads like "e1 : a -> b", with " (e7)" appended when the edge has
				// a reversal edge.
				Write(e.ID + " : " + e.Source.ID + " -> " + e.Target.ID);
				if (e.Reversal != null)
				{
					Write(" (" + e.Reversal.ID + ")");
				}
				WriteLine();
			}

			WriteLine("Out-Edges");
			foreach(GmpNode v in g.AllNodes)
			{
				Write(v.ID + " Out :");
				foreach(GmpEdge e in v.OutEdges)
				{
					Write(" " + e.ID);
				}
				WriteLine();
			}

			WriteLine("In-Edges");
			foreach(GmpNode v in g.AllNodes)
			{
				// The two spaces before "In" keep the label aligned with " Out :" in the previous
				// section.
				Write(v.ID + "  In :");
				foreach(GmpEdge e in v.InEdges)
				{
					Write(" " + e.ID);
				}
				WriteLine();
			}
			WriteLine("===== End DumpGraph");
		}
		
		public static void DumpCopyGraph(GmpGraph g)
		{
			WriteLine("===== DumpCopyGraph");
			WriteLine("Nodes");
			foreach(GmpNode v in g.AllNodes)
			{
				// Shows each node next to the object the graph's indexer returns for it; the cast
				// throws if that object is not a GmpNode.
				GmpNode v1 = (GmpNode)g[v];
				WriteLine(v.ID + " (" + v1.ID + ")");
			}
			
			WriteLine("Edges");
			foreach(GmpEdge e in g.AllEdges)
			{
				GmpEdge e1 = (GmpEdge) g[e];
				Write(e.ID + "(" + e1.ID + ") : " + e.Source.ID + " -> " + e.Target.ID);
				if (e.Reversal != null)
				{
					Write(" (" + e.Reversal.ID + ")");
				}
				WriteLine();
			}

			WriteLine("Out-Edges");
			foreach(GmpNode v in g.AllNodes)
			{
				Write(v.ID + " Out :");
				foreach(GmpEdge e in v.OutEdges)
				{
					Write(" " + e.ID);
				}
				WriteLine();
			}

			WriteLine("In-Edges");
			foreach(GmpNode v in g.AllNodes)
			{
				Write(v.ID + "  In :");
				foreach(GmpEdge e in v.InEdges)
				{
					Write(" " + e.ID);
				}
				WriteLine();
			}
			WriteLine("===== End DumpCopyGraph");
		}
		
        public static void DumpEdgeList(string name, GmpEdgeList edges)
        {
			WriteLine("===== DumpEdgeList");
            Write(name);
            foreach (GmpEdge e in edges)
            {
				Write(" " + e.ID);
            }
            WriteLine();
			WriteLine("===== End DumpEdgeList");
        }
        
        public static void DumpEdgeMapOfInt(string name, System.Collections.Generic.IEnumerable<GmpEdge> edges, GmpEdgeMap<int> map)
        {
			WriteLine("===== DumpEdgeMapOfInt");
            foreach (GmpEdge e in edges)
            {
                // Prints only edges present in both the sequence and the map, in the sequence's
                // order. Map entries for edges outside the sequence are skipped.
                if (map.ContainsKey(e))
                {
                    int value = map[e];
                    WriteLine(name +"["+e.ID+"] = " + value.ToString());
                }
            }
			WriteLine("===== End DumpEdgeMapOfInt");
        }

        public static void DumpEdgeMapOfEdge(string name, System.Collections.Generic.IEnumerable<GmpEdge> edges, GmpEdgeMap<GmpEdge> map)
        {
			WriteLine("===== DumpEdgeMapOfEdge");
            foreach (GmpEdge e in edges)
            {
                if (map.ContainsKey(e))
                {
                    GmpEdge value = map[e];
					// A null edge stored as a value prints as "null" instead of failing on ID.
					string strValue = (value == null)? "null" : value.ID;
                    WriteLine(name +"["+e.ID+"] = " + strValue);
                }
            }
			WriteLine("===== End DumpEdgeMapOfEdge");
        }
        
        public static void DumpNodeMapOfInt(string name, System.Collections.Generic.IEnumerable<GmpNode> nodes, GmpNodeMap<int> map)
        {
			WriteLine("===== DumpNodeMapOfInt");
            foreach (GmpNode v in nodes)
            {
                if (map.ContainsKey(v))
                {
                    int value = map[v];
                    WriteLine(name +"["+v.ID+"] = " + value.ToString());
                }
            }
			WriteLine("===== End DumpNodeMapOfInt");
        }

        public static void DumpNodeMapOfNode(string name, System.Collections.Generic.IEnumerable<GmpNode> nodes, GmpNodeMap<GmpNode> map)
        {
			WriteLine("===== DumpNodeMapOfNode");
            foreach (GmpNode v in nodes)
            {
                if (map.ContainsKey(v))
                {
                    GmpNode value = map[v];
					string strValue = (value == null)? "null" : value.ID;
                    WriteLine(name +"["+v.ID+"] = " + strValue);
                }
            }
			WriteLine("===== End DumpNodeMapOfNode");
        }
	}
}
