/*
 * Ranks the nodes of a directed graph so that each arc's head rank exceeds its tail rank by at
 * least the arc's minimum length, while lowering the total weighted length, using network simplex
 * over a spanning tree of tight arcs. Callers set ranks, weights and minimum lengths through the
 * index-based accessors, add the arcs, call Run, and read the ranks back. Run first computes
 * in-degrees and checks whether the given ranks already satisfy every arc. It then builds a
 * feasible tight tree with cut values and repeatedly swaps a tree arc that has a negative cut
 * value for the least-slack non-tree arc that reconnects the tree. Finally it shifts the ranks to
 * start at zero. All per-node, per-arc and graph state lives in data objects attached to the graph
 * elements.
 */
using System;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex
{
	/// <summary>
	/// Network simplex solver that assigns integer ranks to the nodes of a directed graph.
	/// </summary>
	internal class NetworkSimplexAlgorithm
	{

		/// <summary>
		/// XIN and XOUT index the per-node Tree heads and the per-edge Prv/Nxt links. XIN threads
		/// the tree edges entering a node (the node is the edge's tnode), and XOUT threads those
		/// leaving it (the node is the snode).
		/// </summary>
		private static readonly int XIN = 0;
		private static readonly int XOUT = 1;

		private int			mNodeCount;
		private Dnode[]		mNodeArray;

		private int			mArcCount;
		private Dedge[]		mArcArray;

		private Dgraph		mNetwork;		

		/// <summary>
		/// Creates n nodes whose data Id equals their array index, so index and Id agree in GetArc.
		/// The m arc slots stay empty until AddArc fills them.
		/// </summary>
		public NetworkSimplexAlgorithm(int n, int m)
		{			
			mNodeCount = n;
			mNodeArray = new Dnode[mNodeCount];

			mNetwork = Dgraph.make_graph( Attributes.make_attr( Attributes.Type.ATTR_DATA, new NsGraphData() ) );
			((NsGraphData)mNetwork.attrs.value).NodeCount = mNodeCount;

			for( int i=0;i<mNodeCount;i++ )
			{
				mNodeArray[i] = Dnode.make_node( mNetwork, Attributes.make_attr( Attributes.Type.ATTR_DATA, new NsNodeData(i) ) );
			}

			mArcCount = m;
			mArcArray = new Dedge[mArcCount];
		}


		/////////////////////////////////////////////
		/// Interface with container
		/////////////////////////////////////////////

		public int GetNodeCount()
		{
			return mNodeCount;
		}

		public int GetArcCount()
		{
			return mArcCount;
		}

		public int GetNodeRank( int k )
		{
			return ((NsNodeData)mNodeArray[k].attrs.value).Rank;
		}

		public void SetNodeRank( int k, int rk )
		{
			((NsNodeData)mNodeArray[k].attrs.value).Rank = rk;
		}

		/// <summary>
		/// Arc k runs from node tk (tail, snode) to node hk (head, tnode). Its weight and minimum
		/// length start at 1 until they are set.
		/// </summary>
		public void AddArc( int k, int tk, int hk )
		{
			Dnode t = mNodeArray[tk];
			Dnode h = mNodeArray[hk];
			mArcArray[k] = Dedge.make_edge( t, h, Attributes.make_attr( Attributes.Type.ATTR_DATA, new NsEdgeData(k) ) );
		}

		public void GetArc( int k, out int tk, out int hk )
		{
			Dedge d = mArcArray[k];
			tk = ((NsNodeData)d.snode.attrs.value).Id;
			hk = ((NsNodeData)d.tnode.attrs.value).Id;
		}

		public int GetArcWeight( int k )
		{
			return ((NsEdgeData)mArcArray[k].attrs.value).Weight;
		}

		public void SetArcWeight( int k, int wk )
		{
			((NsEdgeData)mArcArray[k].attrs.value).Weight = wk;
		}

		public int GetArcDelta( int k )
		{
			return ((NsEdgeData)mArcArray[k].attrs.value).MinLen;
		}

		public void SetArcDelta( int k, int dk )
		{
			((NsEdgeData)mArcArray[k].attrs.value).MinLen = dk;
		}

		public int GetMaxRank()
		{
			return ((NsGraphData)mNetwork.attrs.value).MaxRank;
		}

		/// <summary>
		/// Ranks supplied through SetNodeRank are kept as the starting point only if InitGraph
		/// finds every arc already satisfied; otherwise FeasibleTree recomputes them.
		/// </summary>
		public void Run()
		{
			Dedge leaveEdge = null;
			Dedge enterEdge = null;

			Dgraph g = mNetwork;
			bool feasible = false;
			int iter = 0;

			feasible = InitGraph( g );
			FeasibleTree( g, feasible );

			// At most MaxIter (300) pivots run, so stopping here can leave a feasible ranking that
			// is not yet optimal.
			for( iter=0; iter < ((NsGraphData)g.attrs.value).MaxIter; iter++ )
			{
				// A null result means no tree edge has a negative cut value, so the current tree
				// cannot be improved.
				if( (leaveEdge=LeaveEdge(g)) == null )
					break;	/*giveup*/
				enterEdge=EnterEdge(leaveEdge);
				Update(leaveEdge, enterEdge);
			}

			Normalise( g );
		}


		/////////////////////////////////////////
		/// Implementation
		/////////////////////////////////////////

		private class NsNodeData
		{		
			public int Id;

			public int Rank;

			/* DFS time interval */
			public int Low;
			/// <summary>
			/// DfsRange sets these fields: Lim is the node's postorder number and Low is the
			/// smallest Lim in its subtree. Node w therefore lies in v's subtree exactly when
			/// Low(v) &lt;= Lim(w) &lt;= Lim(v).
			/// </summary>
			public int Lim;

			/// <summary>
			/// InitGraph sets Priority to the node's in-degree and InitRank counts it down; a node
			/// is ranked once it reaches zero.
			/// </summary>
			public int Priority;

			public Dedge[] Tree = new Dedge[2];
			/// <summary>
			/// Par is the tree edge to the node's parent and is null at the root, g.nodes.
			/// </summary>
			public Dedge Par;

			/// <summary>
			/// Mark flags nodes that TSearch and FeasibleTree have already joined to the tight
			/// tree.
			/// </summary>
			public bool Mark;
			public bool Dmark;

			public bool OnStack;

			public NsNodeData( int k )
			{
				Id = k;				
			}
		}

		private class NsEdgeData
		{
			public int Id;

			/// <summary>
			/// CutVal matters only while TreeFlag is set. Non-tree edges hold zero after InitGraph
			/// and after Update removes them from the tree.
			/// </summary>
			public int CutVal;
			public bool TreeFlag;
			
			public int Weight=1;
			public int MinLen=1;

			/// <summary>
			/// Prv/Nxt link this edge into its head's and its tail's tree-edge lists, indexed by
			/// XIN/XOUT.
			/// </summary>
			public Dedge[] Prv = new Dedge[2];
			public Dedge[] Nxt = new Dedge[2];

			public NsEdgeData( int k )
			{
				Id = k;				
			}
		}

		private class NsGraphData
		{
			public int TreeSize;
			public int NodeCount;

			/// <summary>
			/// Finger is the node where the next LeaveEdge scan starts, so successive pivots rotate
			/// through the graph rather than rescanning from the first node.
			/// </summary>
			public Dnode Finger;
			public int MaxRank;
			public int MaxIter = 300;
		}


			
		
		/// <summary>
		/// Pushes e onto the front of its head's XIN list and its tail's XOUT list, marks both
		/// endpoints and increments TreeSize.
		/// </summary>
		private void AddTreeEdge(Dedge e)
		{
			int i;		
			Dnode tn,hn;
			Dnode[] ts = new Dnode[2];

			tn=ts[XIN]=e.tnode;
			hn=ts[XOUT]=e.snode;

			for(i=0; i<2; i++){				
				((NsNodeData)ts[i].attrs.value).Mark = true;	

				Dedge uv;

				if( (uv=((NsNodeData)ts[i].attrs.value).Tree[i]) != null )
				{
					((NsEdgeData)uv.attrs.value).Prv[i] = e;
				}

				((NsEdgeData)e.attrs.value).Nxt[i] = uv;
				((NsNodeData)ts[i].attrs.value).Tree[i] = e;
			}

			((NsEdgeData)e.attrs.value).TreeFlag = true;		
			((NsGraphData)ts[0].graph.attrs.value).TreeSize++;
		}
		/// <summary>
		/// Unlinks e from both doubly linked lists in constant time. When e was a list head, the
		/// node's Tree slot moves on to the next edge.
		/// </summary>
		private void DelTreeEdge(Dedge e)
		{
			int i;
			Dnode tn,hn;
			Dnode[] ts = new Dnode[2];

			tn = ts[XIN] = e.tnode;
			hn = ts[XOUT] = e.snode;

			for(i=0; i<2; i++)
			{
				Dedge ev = ((NsEdgeData)e.attrs.value).Prv[i];
				Dedge uv = ((NsEdgeData)e.attrs.value).Nxt[i];

				((NsEdgeData)e.attrs.value).Prv[i] = null;
				((NsEdgeData)e.attrs.value).Nxt[i] = null;

				if( ev != null )
				{
					((NsEdgeData)ev.attrs.value).Nxt[i] = uv;
				}
				else
				{
					((NsNodeData)ts[i].attrs.value).Tree[i] = uv;
				}

				if( uv != null )
				{
					((NsEdgeData)uv.attrs.value).Prv[i] = ev;
				}
			}

			((NsEdgeData)e.attrs.value).TreeFlag = false;
			((NsGraphData)ts[0].graph.attrs.value).TreeSize--;
		}


		/////////////////////////////////////////////
		/// Compute initial ranking
		/// Nodes are visited in topological order; each node gets the longest
		/// minimum-length path from its predecessors as its rank.
		/////////////////////////////////////////////

		private void InitRank(Dgraph g)
		{
			int i;

			Dnode n;
			Dedge e;
			Dlist q = null;

			// Seeds the worklist with nodes of zero in-degree. Node lists are circular, so each
			// walk stops when the successor is back at g.nodes.
			for( n=g.nodes; n!=null; n=n.suc )
			{
				if( ((NsNodeData)n.attrs.value).Priority == 0 )
					q = Dlist.add_immediately_to_dlist( q, Attributes.make_attr( Attributes.Type.ATTR_DATA, n ) );

				if( n.suc == g.nodes )
					break;
			}

			int ns = 0;
			while( q != null )
			{
				n = (Dnode)q.attrs.value;
				q = Dlist.subtract_immediately_from_dlist( q, q );
				ns++;

				((NsNodeData)n.attrs.value).Rank = 0;
				// The rank is the largest tail rank plus MinLen over the incoming arcs; for
				// example, tails ranked 0 and 2 with MinLen 1 each give rank 3.
				for( e=n.tlist; e!=null; e=e.tsuc )
				{
					i = ((NsNodeData)e.snode.attrs.value).Rank+((NsEdgeData)e.attrs.value).MinLen; 

					if( ((NsNodeData)n.attrs.value).Rank < i )
						((NsNodeData)n.attrs.value).Rank = i;
					
					if( e.tsuc == n.tlist )
						break;
				}
				// Each out-arc lowers its head's remaining in-degree, so a head is queued only
				// after all its tails are ranked. Nodes on a cycle never reach zero and keep their
				// previous rank.
				for( e=n.slist; e!=null; e=e.ssuc )
				{
					NsNodeData h = (NsNodeData)e.tnode.attrs.value;				
					if( (--h.Priority) == 0 )
					{
						q = Dlist.add_immediately_to_dlist( q, Attributes.make_attr( Attributes.Type.ATTR_DATA, e.tnode ) );
					}
					if( e.ssuc == n.slist )
						break;
				}
			}
		}

		/// <summary>
		/// Returns the unmarked endpoint when exactly one endpoint is marked, and null otherwise;
		/// FeasibleTree uses it to find edges crossing out of the tight tree.
		/// </summary>
		private Dnode Incident( Dedge e )
		{
			Dnode uv=e.snode;
			Dnode vw=e.tnode;
			if( ((NsNodeData)uv.attrs.value).Mark )
			{
				if( !((NsNodeData)vw.attrs.value).Mark )
				{
					return vw;
				}
			}
			else if( ((NsNodeData)vw.attrs.value).Mark )
			{
				return uv;
			}

			return null;
		}

		/// <summary>
		/// Scans each node's out-arcs, going once round the node ring from Finger, and keeps the
		/// most negative cut value. Once more than MAX_CUTVALUE_SEARCH (20) negatives have been
		/// seen, each later node's scan stops at its next negative edge.
		/// </summary>
		private Dedge LeaveEdge(Dgraph g)
		{
			Dnode n,end;
			Dedge f;
			Dedge rv=null;
			int cnt = 0;
			int m = 0;

			int MAX_CUTVALUE_SEARCH=20;

			end = ((NsGraphData)g.attrs.value).Finger;
			if(end==null){
				end=g.nodes;
				if(end==null) return null;
			}
			n=end;
			do {			
				if( (f=n.slist) != null )
				{
					for(;;)
					{
						int c;
						if((c=((NsEdgeData)f.attrs.value).CutVal)<0){
							cnt++;
							if((rv==null)||(c<m)){
								rv=f;
								m=c;				
							}
							if(cnt>MAX_CUTVALUE_SEARCH) break;
						}
						if( f.ssuc == n.slist )
							break;
						f = f.ssuc;
					}
				}
				// The loop ends back at end, so Finger becomes end's successor, or null when end
				// is the last node, which makes the next scan restart at g.nodes.
				n=(n.suc==n.graph.nodes)?null:n.suc;
				if(n==null) n=g.nodes;
			} while(n != end);
			((NsGraphData)g.attrs.value).Finger = (n.suc == n.graph.nodes) ? null : n.suc;

			return rv;

		}

		/// <summary>
		/// Slack is how far the arc exceeds its minimum length: head rank 5, tail rank 2 and MinLen
		/// 1 give 2. Zero means tight and negative means infeasible.
		/// </summary>
		private int Slack(Dedge e)
		{
			return ((NsNodeData)e.tnode.attrs.value).Rank - ((NsNodeData)e.snode.attrs.value).Rank - ((NsEdgeData)e.attrs.value).MinLen;
		}

		/// <summary>
		/// True when a &lt;= b &lt;= c; called with Low, Lim and Lim it tests subtree membership.
		/// </summary>
		private bool InSequence( int a, int b, int c )
		{
			return ((a<=b)&&(!(b>c)));
		} 


		/// <summary>
		/// Walks the tree below v, where children have smaller Lim, and keeps in dfsEnter the
		/// least-slack non-tree edge of the chosen incidence type whose far end lies outside
		/// [dfsLow, dfsLim]. The ref parameters carry the best edge so far across the recursion.
		/// </summary>
		private void DfsEnterEdge(Dnode v, bool dfsInflag, int dfsLow, int dfsLim, ref Dedge dfsEnter, ref int dfsSlack )
		{
			int i;
			int sl;
			Dedge f;
			Dnode n;

			DedgeType et = ((dfsInflag)?DedgeType.Target_Edges:DedgeType.Source_Edges);
			
			NsNodeData vData = (NsNodeData)v.attrs.value;
			if( (f=Dedge.first_edge_of_type(v,et)) != null )
			{
				for( ;; )
				{
					NsEdgeData fData = (NsEdgeData)f.attrs.value;
					n=Dedge.opposite_node(f,v);
					NsNodeData nData = (NsNodeData)n.attrs.value;

					if( !fData.TreeFlag )
					{
						if( !InSequence( dfsLow, nData.Lim, dfsLim ) )
						{
							sl = Slack(f);	
							if( (sl < dfsSlack)||(dfsEnter==null) )
							{
								dfsEnter = f;
								dfsSlack = sl;
							}
						}
					}
					else
					{
						if( nData.Lim < vData.Lim )
						{
							DfsEnterEdge( n, dfsInflag, dfsLow, dfsLim, ref dfsEnter, ref dfsSlack );
						}
					}
				       
					Dedge fNext = Dedge.next_edge_of_type(v,f,et);
					if( fNext == null )
						break;
					f = fNext;
				}
			}

			// Descent through tree edges stops once the best slack found is zero, because slacks
			// in a feasible ranking are never negative.
			i = ((dfsInflag)?XOUT:XIN);
			f = vData.Tree[i];

			while ( (f!=null) && (dfsSlack>0) )
			{
				NsEdgeData fData = (NsEdgeData)f.attrs.value;

				n=Dedge.opposite_node( f, v );
				NsNodeData nData = (NsNodeData)n.attrs.value;

				if( nData.Lim < vData.Lim )
				{
					DfsEnterEdge( n, dfsInflag, dfsLow, dfsLim, ref dfsEnter, ref dfsSlack );
				}

				f = fData.Nxt[i];
			}
		}


		/// <summary>
		/// Searches from whichever endpoint of the leaving edge has the smaller Lim, which is the
		/// root of the subtree cut off by removing e. inflag selects target-edge scanning when the
		/// tail is that root and source-edge scanning when the head is.
		/// </summary>
		private Dedge EnterEdge(Dedge e)
		{
			bool inflag;
			Dedge f;
			int  slack;
			Dnode h = e.tnode;
			Dnode t = e.snode;
			Dnode v;
			NsEdgeData eData = (NsEdgeData)e.attrs.value;
			if( ((NsNodeData)t.attrs.value).Lim < ((NsNodeData)h.attrs.value).Lim )
			{
				v=t;
				inflag=true;
			}else {
				v=h;
				inflag=false;	   
			}

			f=null;
			// A null f together with int.MaxValue makes the first candidate always accepted.
			slack=int.MaxValue;
	
			NsNodeData vData = (NsNodeData)v.attrs.value;
			DfsEnterEdge( v, inflag, vData.Low, vData.Lim, ref f, ref slack );

			return f;
		}


		/// <summary>
		/// Grows the tree depth-first over tight edges to unmarked nodes. It returns true as soon
		/// as the tree holds NodeCount - 1 edges, meaning it spans every node.
		/// </summary>
		private bool TSearch(Dgraph g, Dnode n)
		{
			Dedge e;

			if( (e=Dedge.first_edge(n)) != null )
			{
				for(;;)
				{
					if((Slack(e)==0)&&(!((NsNodeData)Dedge.opposite_node(e,n).attrs.value).Mark))
					{
						AddTreeEdge(e);
						if(((NsGraphData)g.attrs.value).TreeSize==((NsGraphData)g.attrs.value).NodeCount-1)
						{
							return true;
						}
						if(TSearch(g,Dedge.opposite_node(e,n))){
							return true;
						}
					}
					if( (e=Dedge.next_edge(n,e)) == null )
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// After the first search from g.nodes, later searches start only from marked nodes, so
		/// they extend the existing tree. The result is TreeSize + 1.
		/// </summary>
		private int TightTree(Dgraph g)
		{
			Dnode n;
			n=g.nodes;
	
			if(!TSearch(g,n))
			{
				do
				{
					
					n = (n.suc==n.graph.nodes)?null:n.suc;
				
				} while((n!=null)&&(!((NsNodeData)n.attrs.value).Mark || !TSearch(g,n)));
			}

			return ((NsGraphData)g.attrs.value).TreeSize+1;
		}


		/////////////////////////////////////////////
		/// Build a feasible spanning tree of tight edges, shifting the ranks of the
		/// tree nodes until every node is covered.
		/////////////////////////////////////////////

		private void FeasibleTree(Dgraph g, bool useRanks)
		{
			int i,delta;
			int		feasTreeDone=0;
			Dnode	n;
			Dedge	e,ff;
			Dedge	best=null;
			Dnode[]	stk=null;
			int		stkp=0;

			// Zero or one node needs neither a tree nor cut values.
			if ( ((NsGraphData)g.attrs.value).NodeCount <= 1 )
				return;

			if(!useRanks)
			{
				/* see Cormen/Leiserson/Rivest for explanation */
				InitRank(g);
			}
			/* else, initial ranking is given by init_graph*/

		 	/* repeat while finding tight subtrees ... */
			/* (this is a maximal subtree, not a maximum, but I think fairly good) */
			while ((feasTreeDone=TightTree(g)) < ((NsGraphData)g.attrs.value).NodeCount)
			{
				if(stk==null){
					stk = new Dnode[((NsGraphData)g.attrs.value).NodeCount]; 
				}
				if(feasTreeDone==1) // Flag single node trees.
				{
					((NsNodeData)g.nodes.attrs.value).Mark = true;
				}
				stkp=0; // Stores those nodes that have already been marked.
				best=null; 
				// For every node, find the non-tree edge with the minimal slack that connects
				// a marked node to an unmarked node.
				for( n=g.nodes; n!=null; n=((n.suc==n.graph.nodes)?null:n.suc) )
				{	
					// stk collects the marked nodes, which are exactly the nodes shifted below.
					if(((NsNodeData)n.attrs.value).Mark) stk[stkp++]=n;
					if((e=Dedge.first_edge(n))!=null){
						for(;;){	
							if((!((NsEdgeData)e.attrs.value).TreeFlag)&&(Incident(e)!=null))
							{
								if((best==null)||(Slack(e)<Slack(best)))
								{
									best=e;
								}
							}
							if( (ff=Dedge.next_edge(n,e)) == null )
								break; 
							e=ff;
						}
					}
				}
				// No crossing edge: the remaining nodes cannot be joined to this tree.
				if(best==null)
					break;
				if(best!=null)
				{
					// The shift makes best tight. If the marked end is best's tail, the marked
					// ranks rise by the slack (tail 0, head 3, MinLen 1: slack 2, so the tail
					// becomes 2); if it is the head, they fall by the slack. Ranks inside the tree
					// move together, so its edges stay tight.
					if((delta=Slack(best))!=0){
					delta=(Incident(best)==best.snode ? -delta: delta);
						while(stkp>0){
							n=stk[--stkp];
							((NsNodeData)n.attrs.value).Rank+=delta;
						}
					}
				}
			}
			// Numbers the tree with Low/Lim and fills in the tree edges' cut values before Run's
			// pivots read them.
			InitCutValues(g);
		} //FeasibleTree


		/// <summary>
		/// Climbs from v through Par edges until reaching an ancestor whose subtree contains w,
		/// which is their lowest common ancestor, and returns it. On each parent edge passed, it
		/// adds or subtracts cutvalue depending on dir and on whether vp is that edge's tail.
		/// </summary>
		private Dnode TreeUpdate(Dnode v, Dnode w, int cutvalue, int dir)
		{
			Dnode vp=v;
			NsNodeData vpData = (NsNodeData)vp.attrs.value;
			while( !( InSequence( vpData.Low, ((NsNodeData)w.attrs.value).Lim, vpData.Lim ) ) )
			{		
				Dedge e;
				int d;
			
				e = vpData.Par;
			
				if(vp == e.snode)
				{
					d = dir;
				}
				else
				{
					d = ((dir+1)%2);
				}
				NsEdgeData eData = (NsEdgeData)e.attrs.value;
				if(d != 0)
				{
					eData.CutVal += cutvalue;
				}
				else
				{
					eData.CutVal -= cutvalue;
				}

				NsNodeData eSnodeData = (NsNodeData)e.snode.attrs.value;
				NsNodeData eTnodeData = (NsNodeData)e.tnode.attrs.value;
				// The parent end of a tree edge is the one with the larger Lim.
				if( eSnodeData.Lim > eTnodeData.Lim )
					vp=e.snode;
				else vp=e.tnode;

				vpData = (NsNodeData)vp.attrs.value; 
			}
			return vp;
		}

		/// <summary>
		/// Subtracts d from v and every node below it; skipping each node's Par edge keeps the walk
		/// from climbing the tree.
		/// </summary>
		private void ReRank(Dnode v, int d)
		{
			Dedge e;
			((NsNodeData)v.attrs.value).Rank -= d;

			e = ((NsNodeData)v.attrs.value).Tree[XOUT];
			while( e != null )
			{
				if( e != ((NsNodeData)v.attrs.value).Par )
					ReRank(e.tnode,d);
				
				e=((NsEdgeData)e.attrs.value).Nxt[XOUT];
			}
			e = ((NsNodeData)v.attrs.value).Tree[XIN];
			while( e != null )
			{
				if( e != ((NsNodeData)v.attrs.value).Par )
					ReRank(e.snode,d);
				
				e=((NsEdgeData)e.attrs.value).Nxt[XIN];
			}
		}


		/// <summary>
		/// Pivot where e leaves the tree and f enters. If f has slack, the subtree that e's removal
		/// cuts off (the end of e with the smaller Lim) is shifted by that slack so that f becomes
		/// tight.
		/// </summary>
		private void Update(Dedge e, Dedge f)
		{
			int		cutvalue,delta;
			Dnode	l;

			delta=Slack(f);
			if( delta > 0 )
			{
				NsNodeData eSnodeData = (NsNodeData)e.snode.attrs.value;
				NsNodeData eTnodeData = (NsNodeData)e.tnode.attrs.value;
				if( eSnodeData.Lim < eTnodeData.Lim )
					ReRank(e.snode,delta);
				else 
					ReRank(e.tnode,-delta);
			}//if

			// Cut values on the tree paths from f's endpoints up to their common ancestor l change
			// by e's old cut value, and f takes its negation.
			cutvalue = ((NsEdgeData)e.attrs.value).CutVal;
			l=TreeUpdate(f.snode,f.tnode,cutvalue,1);
			TreeUpdate(f.tnode,f.snode,cutvalue,0);
			((NsEdgeData)e.attrs.value).CutVal=0;
			((NsEdgeData)f.attrs.value).CutVal = -cutvalue;
			DelTreeEdge(e);
			AddTreeEdge(f);
			// Only l's subtree is renumbered, because Low/Lim values outside it are unchanged by
			// the swap.
			DfsRange(l,((NsNodeData)l.attrs.value).Par,((NsNodeData)l.attrs.value).Low);
		}//Update



		/////////////////////////////////////////
		/// Compute cut values. Simply: add the edge weight for the edge for deciding whether a node should be
		/// in the head or tail of the spanning tree edge {v,w} for every edge of every node on the vw intercept
		/// of the tree.
		/////////////////////////////////////////

		private int x_val(Dedge e, Dnode v, int dir)
		{
			// Gives edge e's contribution, at v, to the cut value of v's parent tree edge. If the
			// other end is inside v's subtree, the contribution is e's cut value (tree edges only)
			// minus its weight; otherwise it is the weight. The sign then follows e's orientation
			// relative to dir, flipped once more for an outside end.
			Dnode other = Dedge.opposite_node(e,v);
			int d,rv,f;
			if(InSequence( ((NsNodeData)v.attrs.value).Low, ((NsNodeData)other.attrs.value).Lim, ((NsNodeData)v.attrs.value).Lim ) )
			{
				d=0;
				rv = ((((NsEdgeData)e.attrs.value).TreeFlag)?((NsEdgeData)e.attrs.value).CutVal:0);
				rv -=((NsEdgeData)e.attrs.value).Weight;
			}
			else 
			{
				d=1;
				rv = ((NsEdgeData)e.attrs.value).Weight;
			}
			if(dir>0)
			{	
				f=((e.tnode==v)?1:-1);
			}
			else
			{
				f=((e.snode==v)?1:-1);
			}
			if(d!=0){f=-f;}
			if(f<0){rv=-rv;}
			return rv;
		}

		/// <summary>
		/// v is f's child end, the one whose Par is f. The cut value sums x_val over every arc at
		/// v, with d = 1 when v is f's tail and -1 when it is the head.
		/// </summary>
		private void SetCutVal(Dedge f)
		{
			Dnode v;
			Dedge e;
			int s,d;
			if(((NsNodeData)f.snode.attrs.value).Par == f)
			{
				v=f.snode;
				d=1;
			}else
			{
				v=f.tnode;
				d=-1;
			}
			
			s=0;
			if( (e=v.slist) != null )
			{
				for(;;)
				{
					s+=x_val(e,v,d);
					if( e.ssuc == v.slist )
						break;
					e=e.ssuc;
				}
			}
			if( (e=v.tlist) != null )
			{
				for(;;)
				{
					s+=x_val(e,v,d);
					if( e.tsuc == v.tlist )
						break;
					e=e.tsuc;
				}
			}

			((NsEdgeData)f.attrs.value).CutVal=s;
		}

		/// <summary>
		/// Works in postorder, so the edges below v get their cut values first; x_val reads the
		/// CutVal of tree edges inside v's subtree.
		/// </summary>
		private void DfsCutVal(Dnode v, Dedge par)
		{
			Dedge fe;
			NsNodeData vData = (NsNodeData)v.attrs.value;
			fe=vData.Tree[XOUT];
			while( fe != null )
			{
				NsEdgeData feData = (NsEdgeData)fe.attrs.value;
				if(fe != par)
					DfsCutVal(fe.tnode,fe);
				fe=feData.Nxt[XOUT];
			}
			fe=vData.Tree[XIN];
			while( fe != null )
			{
				NsEdgeData feData = (NsEdgeData)fe.attrs.value;
				if( fe != par )
					DfsCutVal(fe.snode,fe);
				fe=feData.Nxt[XIN];
			}
			if(par!=null)
			{
				SetCutVal(par);
			}
		}

		/// <summary>
		/// Sets Par and the postorder numbers for v's subtree starting at low, and returns the next
		/// free number. A leaf called with low 1 gets Low = Lim = 1 and returns 2; its parent, if
		/// that leaf is its only child, gets Low 1 and Lim 2.
		/// </summary>
		private int DfsRange(Dnode v, Dedge par, int low)
		{
			Dedge	fe;
			int		slim;
			
			((NsNodeData)v.attrs.value).Par=par;
			int vLow = ((NsNodeData)v.attrs.value).Low=low;
			slim=vLow;
			fe=((NsNodeData)v.attrs.value).Tree[XOUT];
			while( fe != null )
			{
				NsEdgeData feData = (NsEdgeData)fe.attrs.value;
				if( fe!=par )
					slim = DfsRange( fe.tnode, fe, slim );
				fe=feData.Nxt[XOUT];
			}
			fe=((NsNodeData)v.attrs.value).Tree[XIN];
			while( fe != null )
			{
				NsEdgeData feData = (NsEdgeData)fe.attrs.value;
				if( fe!=par )
					slim=DfsRange( fe.snode, fe, slim );
				fe=feData.Nxt[XIN];
			}

			((NsNodeData)v.attrs.value).Lim=slim;
			return slim+1;
		}

		/// <summary>
		/// The root is the first node, and numbering starts at 1.
		/// </summary>
		private void InitCutValues(Dgraph g)
		{
			DfsRange(g.nodes,null,1);
			DfsCutVal(g.nodes,null);
		}


		
		/// <summary>
		/// Sets each node's Priority to its in-degree and resets every arc's CutVal. It returns
		/// true only if every arc already has head rank minus tail rank of at least MinLen, so with
		/// the default ranks of 0 and MinLen of 1, any arc makes it false.
		/// </summary>
		private bool InitGraph(Dgraph g)
		{
			bool feasible=true;

			for( Dnode n=g.nodes; n!=null; n=n.suc )
			{
				NsNodeData nData = (NsNodeData)n.attrs.value;
				nData.Priority=0;
				for( Dedge e=n.tlist; e!=null; e=e.tsuc )
				{
					NsEdgeData eData = (NsEdgeData)e.attrs.value;
					nData.Priority++;
					eData.CutVal = 0;
					if((feasible)&&(nData.Rank-((NsNodeData)e.snode.attrs.value).Rank<eData.MinLen))
					{
						feasible=false;
					}
					if( e.tsuc == n.tlist )
						break;
				}

				if( n.suc == g.nodes )
					break;
			}
			return feasible;
		}

		/// <summary>
		/// Shifts all ranks so the smallest is zero, then stores the largest as MaxRank: ranks -2,
		/// 1 and 3 become 0, 3 and 5, giving MaxRank 5.
		/// </summary>
		private void Normalise(Dgraph g)
		{
			int c,d;
			Dnode n;
			d=int.MaxValue;
			c=0;
			for( n=g.nodes; n!=null; n=n.suc )
			{
				if(d>((NsNodeData)n.attrs.value).Rank)
				{
					d=((NsNodeData)n.attrs.value).Rank;
				}

				if( n.suc == g.nodes )
					break;
			}
			if(d!=0) 
			{
				for( n=g.nodes; n!=null; n=n.suc )
				{
					((NsNodeData)n.attrs.value).Rank=((NsNodeData)n.attrs.value).Rank-d;

					if( n.suc == g.nodes )
						break;
				}
			}
			for( n=g.nodes; n!=null; n=n.suc )
			{
				if(((NsNodeData)n.attrs.value).Rank>c)
				{
					c=((NsNodeData)n.attrs.value).Rank;
				}
				if( n.suc == g.nodes )
					break;
			
			
			}
			((NsGraphData)g.attrs.value).MaxRank = c;
		}
	}
}
