/*
 * Represents a graph node that keeps its incident edges in two ordered lists, in-edges and
 * out-edges, and derives an undirected view from them. The internal Add and Remove methods keep
 * both lists and the view's self-loop counter in step. The view walks the out-list followed by the
 * in-list, skipping self-loops, and offers cursor moves (first, last, successor, predecessor,
 * cyclic) over that combined order. MakeDirected and MakeUnDirected move edges between the lists
 * when the owning graph changes directedness.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
	public sealed class GmpNode: INgIdentifiable, INgSequenced
	{
		private GmpGraph mobjGraph;
		private int mlngIndex;
		private string mstrID;
		private GmpNode.GmpUEdges mobjUEdges;
		private GmpEdgeList mobjInEdgeList;
		private GmpEdgeList mobjOutEdgeList;
		
		public string ID { get {return mstrID;} }
		public GmpGraph Graph { get {return mobjGraph;} }
		public int SeqId { get {return mlngIndex;} }
		
		public override String ToString()
		{
			return ID;
		}
		
		/// <summary>
		/// Undirected edge view over the node's own two lists rather than over a separate list, so
		/// later edits show through. Its order is every non-loop out-edge, then every non-loop
		/// in-edge.
		/// </summary>
		private class GmpUEdges : INgCursor<GmpEdge>, IEnumerable<GmpEdge>
        {
            /// <summary>
            /// Number of self-loop entries held across the two lists. Count subtracts it so that
            /// Count matches what enumeration yields.
            /// </summary>
            int mlngLoopCount;
            GmpEdgeList mobjOutEdges;
            GmpEdgeList mobjInEdges;
            
            public GmpUEdges(GmpEdgeList objOutEdges, GmpEdgeList objInEdges)
            {
                mlngLoopCount = 0;
                mobjOutEdges = objOutEdges;
                mobjInEdges = objInEdges;            
            }

            public bool IsEmpty { get { return Count == 0; } }
            public bool Contains(GmpEdge e) 
            { 
				// Self-loops are never reported as members, matching enumeration.
				if (e.IsSelfLoop) { return false; }
				if (mobjOutEdges.Contains(e)) { return true; }
				if (mobjInEdges.Contains(e)) { return true; }
				return false;
			}

            public int LoopCount
            {
                get { return mlngLoopCount; }
                set { mlngLoopCount = value; }
            }
            public int Count
            {
                // Example: 3 out-edges and 2 in-edges, one of them a self-loop present in both
                // lists with LoopCount 2, gives 3 + 2 - 2 = 3.
                get { return mobjOutEdges.Count + mobjInEdges.Count - mlngLoopCount; }
            }
            public GmpEdge First
            {
                get 
                {
                    GmpEdge e = mobjOutEdges.First;
                    while (e != null)
                    {
                        if (!e.IsSelfLoop)
                        {
                            return e;
                        }
                        e = mobjOutEdges.Succ(e);
                    }
                    // No non-loop out-edge was found, so the view continues at the head of the
                    // in-list.
                    e = mobjInEdges.First;
                    while (e != null)
                    {
                        if (!e.IsSelfLoop)
                        {
                            return e;
                        }
                        e = mobjInEdges.Succ(e);
                    }
                    return null;
                } 
            }
            public GmpEdge Last
            {
                get 
                {
                    // Scans from the end, checking the in-list before the out-list, which mirrors
                    // First.
                    GmpEdge e = mobjInEdges.Last;
                    while (e != null)
                    {
                        if (!e.IsSelfLoop)
                        {
                            return e;
                        }
                        e = mobjInEdges.Pred(e);
                    }
                    e = mobjOutEdges.Last;
                    while (e != null)
                    {
                        if (!e.IsSelfLoop)
                        {
                            return e;
                        }
                        e = mobjOutEdges.Pred(e);
                    }
                    return null;
                } 
            }

            public GmpEdge Succ(GmpEdge Edge)
            {
                GmpEdge e;
                
                // An out-edge's successor may cross into the in-list. An in-edge's successor never
                // wraps back to the out-list, so the last in-edge yields null.
                if (mobjOutEdges.Contains(Edge))
                {
					e = mobjOutEdges.Succ(Edge);
					while (e != null)
					{
						if (!e.IsSelfLoop)
						{
							return e;
						}
						e = mobjOutEdges.Succ(e);
					}
					e = mobjInEdges.First;
					while (e != null)
					{
						if (!e.IsSelfLoop)
						{
							return e;
						}
						e = mobjInEdges.Succ(e);
					}
				}
				else
				{
					e = mobjInEdges.Succ(Edge);
					while (e != null)
					{
						if (!e.IsSelfLoop)
						{
							return e;
						}
						e = mobjInEdges.Succ(e);
					}
				}
				return null;
            }
            public GmpEdge Pred(GmpEdge Edge)
            {
                GmpEdge e;
                
                // Mirror of Succ: from an in-edge the walk may cross back into the out-list, while
                // from an out-edge it stays in the out-list.
                if (mobjInEdges.Contains(Edge))
                {
					e = mobjInEdges.Pred(Edge);
					while (e != null)
					{
						if (!e.IsSelfLoop)
						{
							return e;
						}
						e = mobjInEdges.Pred(e);
					}
					e = mobjOutEdges.Last;
					while (e != null)
					{
						if (!e.IsSelfLoop)
						{
							return e;
						}
						e = mobjOutEdges.Pred(e);
					}
				}
				else
				{
					e = mobjOutEdges.Pred(Edge);
					while (e != null)
					{
						if (!e.IsSelfLoop)
						{
							return e;
						}
						e = mobjOutEdges.Pred(e);
					}
				}
				return null;
            }
            
            /// <summary>
            /// Wraps to First when Edge is the last non-loop edge, so repeated calls cycle through
            /// the view.
            /// </summary>
            public GmpEdge CyclicSucc(GmpEdge Edge) 
            { 
				GmpEdge e = Succ(Edge); 
				if (e == null) { e = First; }
				return e;
			}
            public GmpEdge CyclicPred(GmpEdge Edge) 
            { 
				GmpEdge e = Pred(Edge); 
				if (e == null) { e = Last; }
				return e;
			}

			public IEnumerator<GmpEdge> GetEnumerator()
			{
				foreach (GmpEdge e in mobjOutEdges)
				{
					if (!e.IsSelfLoop) { yield return e; }
				}
				foreach (GmpEdge e in mobjInEdges)
				{
					if (!e.IsSelfLoop) { yield return e; }
				}
			}
			#region Interface: IEnumerable
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
			#endregion

			/// <summary>
			/// Yields the exact reverse of GetEnumerator: in-edges from the end, then out-edges
			/// from the end.
			/// </summary>
			public IEnumerable<GmpEdge> Reversed
            { 
				get 
				{
					foreach (GmpEdge e in mobjInEdges.Reversed)
					{
						if (!e.IsSelfLoop) { yield return e; }
					}
					foreach (GmpEdge e in mobjOutEdges.Reversed)
					{
						if (!e.IsSelfLoop) { yield return e; }
					}
				}
			}

		}


		#region Implementation details
		/// <summary>
		/// SeqId is fixed here from the graph's NodeIndex at construction and is not changed
		/// afterwards.
		/// </summary>
		internal GmpNode(GmpGraph objGraph, String id)
		{
			mobjGraph = objGraph;
			mlngIndex = objGraph.NodeIndex;
			mstrID = id;
			
            mobjInEdgeList = new GmpEdgeList();
            mobjOutEdgeList = new GmpEdgeList();
            // The view holds references to these two lists, so they must be created first and
            // never replaced.
            mobjUEdges = new GmpNode.GmpUEdges(mobjOutEdgeList, mobjInEdgeList);
		}
		
		#region Edge Edits
		internal void AddInEdge(GmpEdge objEdge)
		{
			mobjInEdgeList.AddLast(objEdge);
			if (objEdge.IsSelfLoop)
            {
				// A self-loop is counted once for each list it is added to. RemoveEdge subtracts
				// 2, which assumes the loop was added both as an in-edge and as an out-edge.
				mobjUEdges.LoopCount = mobjUEdges.LoopCount + 1;
            }
		}
		
		internal void AddInEdgeAt(GmpEdge objEdge, GmpListPos atPos, GmpEdge objAtEdge)
		{
            if (atPos == GmpListPos.Before)
            {
                mobjInEdgeList.AddBefore(objEdge, objAtEdge);
            }
            else
            {
                mobjInEdgeList.AddAfter(objEdge, objAtEdge);
            }
			if (objEdge.IsSelfLoop)
            {
				mobjUEdges.LoopCount = mobjUEdges.LoopCount + 1;
            }
		}
		
		internal void AddOutEdge(GmpEdge objEdge)
		{
			mobjOutEdgeList.AddLast(objEdge);
			if (objEdge.IsSelfLoop)
            {
				mobjUEdges.LoopCount = mobjUEdges.LoopCount + 1;
            }
		}
		
		internal void AddOutEdgeAt(GmpEdge objEdge, GmpListPos atPos, GmpEdge objAtEdge)
		{
            if (atPos == GmpListPos.Before)
            {
                mobjOutEdgeList.AddBefore(objEdge, objAtEdge);
            }
            else
            {
                mobjOutEdgeList.AddAfter(objEdge, objAtEdge);
            }
			if (objEdge.IsSelfLoop)
            {
				mobjUEdges.LoopCount = mobjUEdges.LoopCount + 1;
            }
		}
		
		internal void RemoveEdge(GmpEdge objEdge)
		{
			// Removes the edge from whichever list holds it, or from both lists for a self-loop.
			if (mobjInEdgeList.Contains(objEdge)) 
            {
                mobjInEdgeList.Remove(objEdge);
            }
			if (mobjOutEdgeList.Contains(objEdge)) 
            {
                mobjOutEdgeList.Remove(objEdge);
            }
			if (objEdge.IsSelfLoop)
            {
				mobjUEdges.LoopCount = mobjUEdges.LoopCount - 2;
            }
		}
		#endregion

		#region Edge List Queries
				
		#region Undirected Edges
		public int LoopCount
		{
		    get 
		    {
		        int result = 0;
		        // Undirected graphs report 0. Directed ones report the view's counter, which
		        // counts a loop once for each list it sits in.
		        if (mobjGraph.IsDirected)
		        {
		            result = mobjUEdges.LoopCount;
		        }
		        return result;
		    }
		}

		public int UDegree
		{
		    get 
		    {
		        return mobjUEdges.Count;
		    }
		}
		public INgCursor<GmpEdge> UEdges 
		{ 
			get {return mobjUEdges;}
		}
		#endregion
		
		#region Out Edges		

        /// <summary>
        /// Counts every entry in both lists, self-loops included, unlike UDegree, which omits them.
        /// </summary>
        public int Degree
        {
            get 
            {
                return mobjOutEdgeList.Count + mobjInEdgeList.Count;
            }
        }

		public int OutDegree
		{
		    get 
		    {
		        return mobjOutEdgeList.Count;
		    }
		}
		
		public INgCursor<GmpEdge> OutEdges 
		{ 
			get {return mobjOutEdgeList;}
		}
		
		/// <summary>
		/// Returns the same list object as OutEdges.
		/// </summary>
		public INgCursor<GmpEdge> AdjEdges 
		{ 
			get {return mobjOutEdgeList;}
		}
		#endregion
		
		#region In-Edges
		
		public int InDegree
		{
		    get 
		    {
		        return mobjInEdgeList.Count;
		    }
		}
		
		public INgCursor<GmpEdge> InEdges 
		{ 
			get {return mobjInEdgeList;}
		}
		#endregion
		
		#endregion
		
		#region Directedness Conversion
		internal void MakeDirected()
		{
			// Edges are collected first and moved afterwards because the out-list cannot be
			// changed while it is being enumerated.
			List<GmpEdge> objMoved = new List<GmpEdge>();
			foreach (GmpEdge objCurrEdge in mobjOutEdgeList)
			{
			    // Out-edges that end at this node move to the in-list once the graph is directed;
			    // self-loops also match this test.
			    if (objCurrEdge.Target == this)
			    {
			        objMoved.Add(objCurrEdge);
			    }
			}
			foreach (GmpEdge objCurrEdge in objMoved)
			{
			    mobjOutEdgeList.Remove(objCurrEdge);
			    mobjInEdgeList.AddLast(objCurrEdge);
			}
		}
		
		internal void MakeUnDirected()
		{
		    // Appends every in-edge to the out-list, keeping their relative order after the
		    // existing out-edges.
		    while (mobjInEdgeList.Count > 0)
		    {
		        GmpEdge e = mobjInEdgeList.RemoveFirst();
		        mobjOutEdgeList.AddLast(e);
		    }
		    // Self-loops are gathered into a separate list and removed through the graph, since
		    // deleting them while iterating the out-list would change it mid-loop.
		    GmpEdgeList loops = new GmpEdgeList();
		    foreach (GmpEdge e in mobjOutEdgeList)
		    {
		        if (e.Source == e.Target)
		        {
		            loops.AddLast(e);
		        }
		    }
		    mobjGraph.DeleteEdges(loops);
		}

		#endregion
		
		#region Edge Sorting
		internal void SortEdges(IComparer<GmpEdge> CompareEdges)
		{
		    // Each list is sorted on its own, and the view's order follows from the two sorted
		    // lists.
		    mobjInEdgeList.Sort(CompareEdges);
		    mobjOutEdgeList.Sort(CompareEdges);
		}
		#endregion

		#endregion
	}
}
