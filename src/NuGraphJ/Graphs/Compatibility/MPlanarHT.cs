/********************************************************
/* NuGraph : MPlanarHT                                */
/* ~~~~~~~ ~~~~~~~~~~~                                */
/* Description : This module determines whether a     */
/* graph is planar using the Hopcroft-Tarjan          */
/* algorithm. The module additionally provides the    */
/* ability to embed the graph if it is planar, and    */
/* provides the ability for a specified path to be    */
/* extendible to a Hamiltonian path or cycle while    */
/* preserving planarity.                              */
/* A set of edges is defined to be a path if they     */
/* form a path of distinct vertices. The set of       */
/* edges must be ordered as they lie in the path in   */
/* either direction. Each edge should be input        */
/* exactly once, in either orientation.               */
/********************************************************/

using System ;
using System.Collections ;
using System.Collections.Generic ;
using i2.Notebook.NuGraphJ.Collections ;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
	/// <summary>
	/// This module determines whether a graph is planar using the Hopcroft-Tarjan algorithm.
    /// The module additionally provides the ability to embed the graph if it is planar, and
    /// provides the ability for a specified path to be extendible to a Hamiltonian path or 
    /// cycle while preserving planarity.
	/// </summary>
	public sealed class MPlanarHT
	{
		public static bool Kuratowski( GmpGraph Graph, 
			GmpNodeList Nodes, GmpEdgeList Edges, GmpNodeMap<int> Degree )
		{
			MPlanarHT planarHT = new MPlanarHT() ;
			return planarHT.Kuratowski_Main( Graph, Nodes, Edges, Degree ) ;
		}

		public static bool PlanarHT( GmpGraph Gin )
		{
			MPlanarHT planarHT = new MPlanarHT() ;
			return planarHT.PlanarHT_Main( Gin, false, null ) ;
		}

		public static bool PlanarHT( GmpGraph Gin, bool Embed )
		{
			MPlanarHT planarHT = new MPlanarHT() ;
			return planarHT.PlanarHT_Main( Gin, Embed, null ) ;
		}

		public static bool PlanarHT( GmpGraph Gin, bool Embed, GmpEdgeList Path )
		{
			MPlanarHT planarHT = new MPlanarHT() ;
			return planarHT.PlanarHT_Main( Gin, Embed, Path ) ;
		}

		public static bool PlanarHT2( GmpGraph Gin )
		{
			MPlanarHT planarHT = new MPlanarHT() ;
			return planarHT.PlanarHT2_Main( Gin, false, null ) ;
		}

		public static bool PlanarHT2( GmpGraph Gin, bool Embed )
		{
			MPlanarHT planarHT = new MPlanarHT() ;
			return planarHT.PlanarHT2_Main( Gin, Embed, null ) ;
		}

		public static bool PlanarHT2( GmpGraph Gin, bool Embed, GmpEdgeList Path )
		{
			MPlanarHT planarHT = new MPlanarHT() ;
			return planarHT.PlanarHT2_Main( Gin, Embed, Path ) ;
		}

		private MPlanarHT() {}

		private bool Kuratowski_Main( GmpGraph Graph, 
			GmpNodeList Nodes, GmpEdgeList Edges, GmpNodeMap<int> Degree )
		{
			// Sets have to be cleared
			Nodes.Clear() ;
			Edges.Clear() ;
			Degree.Clear() ;

			// Perform Planarity test
			if ( PlanarHT( Graph ) )
			{
				return false ;
			}

			// Copy our graph and simplify it
			GmpGraph gG1 = Graph.Copy() ;

			// One edge of each reversal pair has to be deleted
			// This is to ensure that MakeSimple doesn't create
			// the sets of edges it thinks need to be deleted
			foreach (GmpEdge e in gG1.AllEdges)
			{
				// Only one edge of each reversal pair is kept, so MakeSimple sees plain undirected
				// edges.
				if ( e.Reversal != null )
				{
					gG1.DeleteEdge( e ) ;
				}
			}
    
			MFunctions.MakeSimple( gG1 ) ;
			MFunctions.MakeLoopFree( gG1 ) ;

			// Now go through each in turn
			GmpEdgeList tmpEdges = new GmpEdgeList( gG1.AllEdges ) ;

			foreach (GmpEdge e in tmpEdges)
			{
				// Save its data
				GmpEdge eSave = (GmpEdge)gG1[e] ;

				// Save its endpoints
				GmpNode vSource = e.Source ;
				GmpNode vTarget = e.Target ;

				// Deleting each edge in turn and putting it back only when the graph becomes
				// planar leaves a minimal non-planar subgraph. The degrees count every
				// incidence.
				gG1.DeleteEdge( e ) ;

				// Make graph planar again if we deleted a necessary edge
				if ( PlanarHT( gG1 ) )
				{
					// We need this edge
					gG1.CreateEdgeWithData( vSource, vTarget, eSave ) ;
				}
			}

			// Now make our lists
			foreach (GmpEdge e in gG1.AllEdges)
			{
				GmpEdge eSave = (GmpEdge)gG1[e] ;

				Edges.AddLast( eSave ) ;

				GmpNode v ;

				v = eSave.Source ;
				if ( Nodes.Contains( v ) )
				{
					Degree[v] = Degree[v] + 1 ;
				}
				else
				{
					Nodes.AddLast( v ) ;
					Degree[v] = 1 ;
				}

				v = eSave.Target ;
				if ( Nodes.Contains( v ) )
				{
					Degree[v] = Degree[v] + 1 ;
				}
				else
				{
					Nodes.AddLast( v ) ;
					Degree[v] = 1 ;
				}
			}

			// We're done with our copy
			gG1.Clear() ;

			// Graph came out as non-planar
			return true ;
		}

		/// <summary>
		/// Main Hopcroft-Tarjan for |E| &lt;= 3n - 6. This algorithm
		/// runs in linear time. It operates by finding a cycle in
		/// the graph and then breaking the digraph up into biconnected
		/// components, which can then be processed separately.
		/// Each node is visited once and each arc is inspected no
		/// more than twice (once from each of its endpoints).
		/// </summary>
		/// <param name="Gin"></param>
		/// <param name="Embed"></param>
		/// <param name="Path"></param>
		/// <returns></returns>
		private bool PlanarHT_Main( GmpGraph Gin, bool Embed, GmpEdgeList Path )
		{
			// Up to three nodes, or no edges at all, can always be drawn flat, so the path is not
			// validated and nothing is embedded in this case.
			if ( Gin.AllNodes.Count <= 3 || Gin.AllEdges.Count == 0 )
			{
				return true ;
			}

			if (!IsValidPathSpec(Path))
			{
				throw new GmpException("Invalid path specification") ;
			}

			bool blnIsMap = MMaps.MakeMap( Gin ) ;
			if (Embed)
			{
				if (!blnIsMap)
				{
					throw new GmpException( "Graph is not a map" ) ;
				}
			}

			// Create biconnected digraph
			// Always create maps as we need to access the reversal edges
			GmpNodeMap<int> order = new GmpNodeMap<int>() ;
			GmpEdgeMap<int> gOffset = new GmpEdgeMap<int>() ;
			GmpEdgeMap<GmpEdge> gEdgeInG = new GmpEdgeMap<GmpEdge>() ;
			GmpGraph gG = CreateGraphG( Gin, blnIsMap, Path, gEdgeInG, order, gOffset ) ;
			// A simple planar graph has at most 3n-6 edges; gG holds every undirected edge as two
			// arcs, so the bound doubles to 6n-12 and anything above it cannot be planar without
			// running the search.
			if ( gG.AllEdges.Count > 6 * gG.AllNodes.Count - 12 )
			{
				gG.Clear() ;
				return false ;
			}

			// Construct H if necessary
			GmpGraph gH = null ;
			GmpEdgeMap<GmpEdge> gEdgeInH = null ;
			if ( Embed )
			{
				gEdgeInH = new GmpEdgeMap<GmpEdge>() ;
				gH = CreateGraphH( Gin, gG, gEdgeInG, gEdgeInH ) ;
			}

			// Perform test for Planarity
			GmpNodeMap<int> dfsNum = new GmpNodeMap<int>() ;
			GmpNodeMap<GmpNode> parent = new GmpNodeMap<GmpNode>() ;
			GmpEdgeMap<MPlanarHT.Side> alpha = new GmpEdgeMap<Side>() ;
			bool blnSimplePlanar = TestPlanarity( gG, dfsNum, parent, alpha ) ;

			// Construct embedding if necessary
			if ( blnSimplePlanar && Embed )
			{
				ConstructEmbedding( Gin, gG, gH, dfsNum, parent, order, gOffset, alpha, gEdgeInH ) ;
			}

			// We're done with our graphs
			gG.Clear() ;
			if ( gH != null )
			{
				gH.Clear() ;
			}

			return blnSimplePlanar ;
		}

		/// <summary>
		/// Main Hopcroft-Tarjan for |E| &lt;= 3n - 6. This algorithm
		/// runs in linear time. It operates by finding a cycle in
		/// the graph and then breaking the digraph up into biconnected
		/// components, which can then be processed separately.
		/// Each node is visited once and each arc is inspected no
		/// more than twice (once from each of its endpoints). This 
		/// function works with simple planar graphs so it doesn't 
		/// require us to check for reversals
		/// </summary>
		/// <param name="Gin"></param>
		/// <param name="Embed"></param>
		/// <param name="Path"></param>
		/// <returns></returns>
		private bool PlanarHT2_Main( GmpGraph Gin, bool Embed, GmpEdgeList Path )
		{
			// Up to three nodes, or no edges, is planar by definition; the path spec is not
			// checked and Gin's edge order is left untouched.
			if ( Gin.AllNodes.Count <= 3 || Gin.AllEdges.Count == 0 )
			{
				return true ;
			}

			if (!IsValidPathSpec(Path))
			{
				throw new GmpException("Invalid path specification") ;
			}

			// Create biconnected digraph
			// Always create maps as we need to access the reversal edges
			GmpNodeMap<int> order = new GmpNodeMap<int>() ;
			GmpEdgeMap<int> gOffset = new GmpEdgeMap<int>() ;
			GmpEdgeMap<GmpEdge> gEdgeInG = new GmpEdgeMap<GmpEdge>() ;
			GmpGraph gG = CreateGraphG2( Gin, Path, gEdgeInG, order, gOffset ) ;
			// Same doubled bound as the other entry: each undirected edge appears twice in gG, so
			// more than 6n-12 arcs rules out planarity before the depth-first search.
			if ( gG.AllEdges.Count > 6 * gG.AllNodes.Count - 12 )
			{
				gG.Clear() ;
				return false ;
			}

			// Construct H if necessary
			GmpGraph gH = null ;
			GmpEdgeMap<GmpEdge> gEdgeInH = null ;
			if ( Embed )
			{
				gEdgeInH = new GmpEdgeMap<GmpEdge>() ;
				gH = CreateGraphH( Gin, gG, gEdgeInG, gEdgeInH ) ;
			}

			// Perform test for Planarity
			GmpNodeMap<int> dfsNum = new GmpNodeMap<int>() ;
			GmpNodeMap<GmpNode> parent = new GmpNodeMap<GmpNode>() ;
			GmpEdgeMap<MPlanarHT.Side> alpha = new GmpEdgeMap<Side>() ;
			bool blnSimplePlanar = TestPlanarity( gG, dfsNum, parent, alpha ) ;

			// Construct embedding if necessary
			if ( Embed )
			{
				if ( blnSimplePlanar )
				{
					ConstructEmbedding( Gin, gG, gH, dfsNum, parent, order, gOffset, alpha, gEdgeInH ) ;
				}
			}

			// We're done with our graphs
			gG.Clear() ;
			if ( gH != null )
			{
				gH.Clear() ;
			}

			return blnSimplePlanar ;
		}

		private bool IsValidPathSpec(GmpEdgeList objPath)
		{
			bool blnIsValidPathSpec = false ;
			if (objPath == null)
			{
				blnIsValidPathSpec = true ;
			}
			else
			{
				blnIsValidPathSpec = (PathNodes( objPath ) != null) ;
			}
			return blnIsValidPathSpec ;
		}

		private GmpNodeList PathNodes(GmpEdgeList objPath)
		{
			if (objPath.Count == 0)
				return null ;

			GmpNodeList objPathNodes = new GmpNodeList() ;
			GmpEdge objCurrent = objPath.First ;
			objPathNodes.AddLast( objCurrent.Source) ;

			for (; objCurrent != null ; objCurrent = objPath.Succ(objCurrent))
			{
				// Each edge must start where the last one ended; the path may close into a cycle
				// only on its final edge, which returns the nodes without repeating the first one.
				// An empty list is rejected.
				if ( !ReferenceEquals(objCurrent.Source, objPathNodes.Last) )
				{
					return null ;
				}
				if ( objCurrent.IsSelfLoop )
					return null ;
				if ( objPathNodes.Contains(objCurrent.Target) )
				{
					if ( !ReferenceEquals(objCurrent,objPath.Last) )
					{
						return null ;
					}
					else
					{
						return objPathNodes ;
					}
				}
				objPathNodes.AddLast(objCurrent.Target) ;
			}
			return objPathNodes ;
		}

		private GmpGraph CreateGraphG(GmpGraph objGraph, bool blnIsMap,
			GmpEdgeList objPath, GmpEdgeMap<GmpEdge> objEdgeInG,
			GmpNodeMap<int> objOrder, GmpEdgeMap<int> objOffset )
		{
			GmpGraph objG = new GmpGraph() ;
			GmpNodeMap<GmpNode> objNodeInG = new GmpNodeMap<GmpNode>() ;
			foreach (GmpNode v in objGraph.AllNodes)
			{
				objNodeInG[v] = objG.CreateNodeWithData( v ) ;
			}

			objOffset.Initialise( objGraph.AllEdges, 0 ) ;

			{                      // Perform bucket sort
				int lngCurOrder = 0 ;
				foreach (GmpNode v in objGraph.AllNodes)
				{
					objOrder[v] = lngCurOrder ;
					lngCurOrder++ ;
				}

				{
					GmpEdgeList objGsort = new GmpEdgeList( objGraph.AllEdges ) ;
					objGsort.Sort( new CompareEdgesByNodeOrder( objOrder ) ) ;

					if ( blnIsMap )
					{               // Remove parallel edges via bucket sort
						GmpEdge eEdge = objGsort.First ;
						while ( eEdge != null )
						{
							// A non-zero offset means an earlier run of parallel edges, or that
							// run's reversals, already handled this edge, so it is skipped.
							if ( objOffset[eEdge] != 0 )
							{
								eEdge = objGsort.Succ(eEdge) ;
							}
							else
							{
								GmpEdge eSym = eEdge.Reversal ;
								GmpNode vSearchSource = eEdge.Source ;
								GmpNode vSearchTarget = eEdge.Target ;
								// Self-loops get no arc in G; ConstructEmbedding places them by
								// node order rather than through edgeInH.
								if ( ReferenceEquals(vSearchSource, vSearchTarget) )
								{
									objEdgeInG[eEdge] = null ;
									objEdgeInG[eSym] = null ;
								}
								else
								{
									objEdgeInG[eEdge] = objG.CreateEdgeWithData( objNodeInG[vSearchSource], objNodeInG[vSearchTarget], eEdge ) ;
									objEdgeInG[eSym] = objG.CreateEdgeWithData( objNodeInG[vSearchTarget], objNodeInG[vSearchSource], eSym ) ;
									objG.SetReversal( objEdgeInG[eEdge], objEdgeInG[eSym] ) ;
								}

								// Edges with the same source and target sit next to each other
								// after the sort; they all share one G arc and are numbered 1, 2,
								// 3... with their reversals negated. For three parallel edges a,
								// b, c the offsets are a=1, b=2, c=3 and their reversals -1, -2,
								// -3.
								int lngCurOffset = 1 ;
								GmpEdge tmpELabel = eEdge ;
								while ( tmpELabel != null )
								{
									if ( ReferenceEquals(eEdge.Source, tmpELabel.Source)  &&  ReferenceEquals(eEdge.Target, tmpELabel.Target) )
									{
										objEdgeInG[tmpELabel] = objEdgeInG[eEdge] ;
										objEdgeInG[tmpELabel.Reversal] = objEdgeInG[eSym] ;
										if ( objOffset[tmpELabel] == 0 )
										{
											objOffset[tmpELabel] = lngCurOffset ;
											objOffset[tmpELabel.Reversal] = -lngCurOffset ;
											lngCurOffset++ ;
										}
									}
									else
									{
										break ;
									}
									tmpELabel = objGsort.Succ(tmpELabel) ;
								}
								eEdge = tmpELabel ;
							}
						}
					}
					else
					{               // No removal of parallel edges
						GmpEdge eEdge = objGsort.First ;
						while ( eEdge != null )
						{
							GmpNode vSrc = eEdge.Source ;
							GmpNode vDest = eEdge.Target ;
        
							// Self-loop arcs are mapped to null and left out of G.
							if ( ReferenceEquals(vSrc, vDest) )
							{
								objEdgeInG[eEdge] = null ;
							}
							else
							{
								objEdgeInG[eEdge] = objG.CreateEdgeWithData( objNodeInG[vSrc], objNodeInG[vDest], eEdge ) ;
							}

							// Parallel copies after the first share that first arc, so G stays
							// simple, which the planarity test depends on.
							GmpEdge tmpELabel = objGsort.Succ(eEdge) ;
							while ( tmpELabel != null )
							{
								if ( ReferenceEquals(eEdge.Source, tmpELabel.Source)  &&  ReferenceEquals(eEdge.Target, tmpELabel.Target) )
								{
									objEdgeInG[tmpELabel] = objEdgeInG[eEdge] ;
								}
								else
								{
									break ;
								}
								tmpELabel = objGsort.Succ(tmpELabel) ;
							}
							eEdge = tmpELabel ;
						}
					}
        
					// The biconnecting edges are added to G and recorded in objGsort; only those
					// recorded edges then get a reversal arc here.
					MComponents.MakeBiConnected( objG, objGsort ) ;
        
					// now construct reversals
					foreach (GmpEdge e in objGsort)
					{
						GmpEdge eSym = objG.CreateEdge( e.Target, e.Source ) ;
						objG.SetReversal( e, eSym ) ;
					}

					if ( !blnIsMap )
					{
						MMaps.MakeMap2( objG, objGsort ) ;
					}

					if ( objPath != null )
					{
						SetPathDfsOrder( objG, objPath, objNodeInG, objEdgeInG ) ;
					}

					return objG ;
				}
			}
		}

		private GmpGraph CreateGraphG2(GmpGraph objGraph,  
			GmpEdgeList objPath, GmpEdgeMap<GmpEdge> objEdgeInG,
			GmpNodeMap<int> objOrder, GmpEdgeMap<int> objOffset )
		{
			GmpGraph objG = new GmpGraph() ;

			int lngCurOrder = 0 ;
			objOrder.Clear();

			// NodeInG
			GmpNodeMap<GmpNode> objNodeInG = new GmpNodeMap<GmpNode>() ;
			foreach (GmpNode v in objGraph.AllNodes)
			{
				objNodeInG[v] = objG.CreateNodeWithData( v ) ;
				objOrder[v] = lngCurOrder ;
				lngCurOrder++ ;
			}

			objOffset.Clear();

			foreach (GmpEdge e in objGraph.AllEdges)
			{
				GmpEdge objEdgeSym = e.Reversal;
				// Only the member of each reversal pair with the lower SeqId builds the two arcs
				// in G, so every pair is added once; this needs every edge of Gin to have a
				// non-null Reversal.
				if ( e.SeqId < objEdgeSym.SeqId )
				{
					// Construct forward edge if this is a primary edge
					GmpNode objEdgeSource = e.Source;
					GmpNode objEdgeTarget = e.Target;
					
					objEdgeInG[ e       ] = objG.CreateEdgeWithData(objNodeInG[objEdgeSource],objNodeInG[objEdgeTarget],e         );
					objEdgeInG[ objEdgeSym ] = objG.CreateEdgeWithData(objNodeInG[objEdgeTarget],objNodeInG[objEdgeSource],objEdgeSym);
					objG.SetReversal(objEdgeInG[e], objEdgeInG[objEdgeSym]);

					// Each pair gets offset +1 on the primary edge and -1 on its reversal;
					// ConstructEmbedding adds this to the sort score so that the two directions
					// stay apart.
					objOffset[e       ] =  1;
					objOffset[objEdgeSym] = -1;
				}
			}
			
			if ( objPath != null )
			{
				SetPathDfsOrder( objG, objPath, objNodeInG, objEdgeInG ) ;
			}

			return objG ;
		}

		private void SetPathDfsOrder(GmpGraph objG,
			GmpEdgeList objPathEdges, GmpNodeMap<GmpNode> objNodeInG,
			GmpEdgeMap<GmpEdge> objEdgeInG )
		{
			// First, sort the edges
			GmpEdgeMap<int> pathEdgeOrder = new GmpEdgeMap<int>() ;
			int lngCurNum=0 ;
			foreach (GmpEdge pe in objPathEdges)
			{
				lngCurNum++ ;
				GmpEdge tmpE = objEdgeInG[pe] ;
				pathEdgeOrder[tmpE] = lngCurNum ;
			}

			objG.SortEdges( new CompareEdgesByPathOrder( pathEdgeOrder ) ) ;

			// Now, sort the nodes
			GmpNodeList objPathNodes = PathNodes( objPathEdges ) ;
			GmpNodeMap<int> pathNodeOrder = new GmpNodeMap<int>() ;
			lngCurNum = 0 ;
			foreach (GmpNode pn in objPathNodes)
			{
				lngCurNum++ ;
				GmpNode tmpN = objNodeInG[pn] ;
				pathNodeOrder[tmpN] = lngCurNum ;
			}
			 
			objG.SortNodes( new CompareNodesByPathOrder( pathNodeOrder ) ) ;
		}

		private GmpGraph CreateGraphH(GmpGraph objGin, GmpGraph objG, 
			GmpEdgeMap<GmpEdge> objEdgeInG, GmpEdgeMap<GmpEdge> objEdgeInH )
		{
			GmpGraph objH = new GmpGraph() ;

			foreach (GmpNode v in objG.AllNodes)
			{
				objG[v] = objH.CreateNodeWithData( v ) ;
			}

			foreach (GmpEdge e in objG.AllEdges)
			{
				objG[e] = objH.CreateEdgeWithData( 
					(GmpNode)objG[e.Source], (GmpNode)objG[e.Target], e ) ;
			}

			objEdgeInH.Clear() ;
			foreach (GmpEdge eIn in objGin.AllEdges)
			{
				if ( !eIn.IsSelfLoop )
				{
					objEdgeInH[eIn] = (GmpEdge)(objG[ (GmpEdge)(objEdgeInG[eIn]) ]) ;
				}
			}

			foreach (GmpEdge e in objG.AllEdges)
			{
				objH.SetReversal( (GmpEdge)(objG[e]), 
					(GmpEdge)(objG[ e.Reversal ]) ) ;
			}

			return objH ;
		}

		private bool TestPlanarity(GmpGraph objG, 
			GmpNodeMap<int> objDfsNum, GmpNodeMap<GmpNode> objParent,
			GmpEdgeMap<MPlanarHT.Side> objAlpha )
		{
			// Initiate a depth first search at b
			objDfsNum.Initialise( objG.AllNodes, 0 ) ;
			objParent.Initialise( objG.AllNodes, null ) ;
			Reorder( objG, objDfsNum, objParent ) ;
			
			// Node 1 is the root, and after Reorder its first arc is the tree edge to its leftmost
			// child; that edge starts on the left.
			GmpEdge e0 = objG.AllNodes.First.AdjEdges.First ;
			objAlpha.Initialise( objG.AllEdges, Side.Undefined ) ;
			objAlpha[e0] = Side.Left ;

			AttList Att = new AttList() ;
			bool blnStrongPlanar = StronglyPlanar( e0, objG, Att, objAlpha, objDfsNum, objParent ) ;

			return blnStrongPlanar ;
		}

		private void Reorder(GmpGraph objG, GmpNodeMap<int> objDfsNum, 
			GmpNodeMap<GmpNode> objParent )
		{
			int lngDfsCount = 0 ;
			GmpEdgeList objDelete = new GmpEdgeList() ;
			GmpNodeMap<bool> objReached = new GmpNodeMap<bool>( objG.AllNodes, false ) ;
			GmpNodeMap<int> objLowPoint1 = new GmpNodeMap<int>( objG.AllNodes, 0 ) ;
			GmpNodeMap<int> objLowPoint2 = new GmpNodeMap<int>( objG.AllNodes, 0 ) ;

			ReorderDfs( objDelete, objG.AllNodes.First, ref lngDfsCount, objReached, 
				objDfsNum, objLowPoint1, objLowPoint2, objParent ) ;

			foreach (GmpEdge e in objDelete)
			{
				objG.DeleteEdge( e ) ;
			}

			// The cost orders each node's arcs so that the first one leads to the leftmost child
			// with the lowest lowpoint. A back edge to w costs 2*dfs(w). A tree edge costs 2*low1,
			// plus 1 when low2 is below the parent's number. For example, low1=3 gives 6, or 7
			// when low2 is below the parent. The first-edge lookups in StronglyPlanar and
			// Embedding rely on this order.
			objG.SortEdges( new CompareEdgesByReorderCost( objG, objDfsNum, objLowPoint1, objLowPoint2 ) ) ;
		}

		private void ReorderDfs(GmpEdgeList objDelete, GmpNode objV, 
			ref int lngDfsCount, GmpNodeMap<bool> objReached, 
			GmpNodeMap<int> objDfsNum, GmpNodeMap<int> objLowPoint1, 
			GmpNodeMap<int> objLowPoint2, GmpNodeMap<GmpNode> objParent )
		{
			lngDfsCount++ ;
			objDfsNum[objV] = lngDfsCount ;
			objLowPoint1[objV] = objDfsNum[objV] ;
			objLowPoint2[objV] = objDfsNum[objV] ;
			objReached[objV] = true ;

			// Visit edges: recurse into tree edges, collect edges to delete
			foreach (GmpEdge e in objV.AdjEdges)
			{
				GmpNode w = e.Target ;
				if ( !objReached[w] )
				{
					// Forward edge
					objParent[w] = objV ;
					ReorderDfs( objDelete, w, ref lngDfsCount, objReached, 
						objDfsNum, objLowPoint1, objLowPoint2, objParent ) ;
					objLowPoint1[objV] = Math.Min( objLowPoint1[objV], 
						objLowPoint1[w] ) ;
				}
				else
				{
					// Backward edge
					objLowPoint1[objV] = Math.Min( objLowPoint1[objV], 
						objDfsNum[w] ) ;
					// Arcs that lead down to an already visited descendant, or back to the parent,
					// are the second copy of an edge already used, so they are deleted; each
					// undirected edge keeps exactly one direction in the palm tree.
					if ( objDfsNum[w] >= objDfsNum[objV] ||
						ReferenceEquals(w, objParent[objV]) )
					{
						objDelete.AddLast( e ) ;
					}
				}
			}

			// Compute the second lowpoint
			foreach (GmpEdge e in objV.AdjEdges)
			{
				GmpNode w = e.Target ;
				// A node whose parent is v is a tree child, and its lowpoints feed v's. Every
				// other neighbour is a back edge and adds only its own dfsNum.
				if ( ReferenceEquals(objParent[w], objV) )
				{
					if ( objLowPoint1[w] != objLowPoint1[objV] )
					{
						objLowPoint2[objV] = Math.Min( objLowPoint2[objV], 
							objLowPoint1[w] ) ;
					}
					objLowPoint2[objV] = Math.Min( objLowPoint2[objV], 
						objLowPoint2[w] ) ;
				}
				else
				{
					if ( objLowPoint1[objV] != objDfsNum[w] )
					{
						objLowPoint2[objV] = Math.Min( objLowPoint2[objV], 
							objDfsNum[w] ) ;
					}
				}
			}
		}

		private bool StronglyPlanar(GmpEdge objE0, GmpGraph objG, 
			AttList objAtt, GmpEdgeMap<MPlanarHT.Side> objAlpha,
			GmpNodeMap<int> objDfsNum, GmpNodeMap<GmpNode> objParent )
		{
			/*
		  {
		    e0 is a tree edge
		    alpha is defined on the edges of the tree which have been traversed
		    att is an empty stack
		  }
		
		  v := Target[e0]; Z[v] := Source[e0]

		  w := leftmost child of v in st; p := v
		  While dfsNum(p) < dfsNum(w) do
		    p := w; w := leftmost child of p in st
		  EndWhile
		*/

			GmpNode v = objE0.Source ;
			GmpNode p = objE0.Target ;
			GmpEdge e = p.AdjEdges.First ;
			GmpNode w = e.Target ;
			// Follows first arcs down the tree while they are tree edges; this stops at the first
			// back edge, whose target w is the lowest attachment of the spine.
			while ( objDfsNum[w] > objDfsNum[p] )
			{
				p = w ;
				e = p.AdjEdges.First ;
				w = e.Target ;
			}

			/*
		  {
		    v := Z[p]
		    For each edge f of st from v to p except tree edge e0 do
		      Traverse(f)
		    EndDo
		    p := v; v := Z[p]
		  Until p = v
			*/
		
			NgStack<Block> Stack = new NgStack<Block>();
			{
				GmpEdge objEdge ;

				while ( ReferenceEquals( p, v ) == false )
				{
					int j = 0 ;

					foreach (GmpEdge objE in p.AdjEdges)
					{
						j++ ;
						// The first arc of p is the spine edge already walked, so only the
						// remaining arcs form segments.
						if ( j != 1 )
						{
							objEdge = objE ;
							GmpNode y = objEdge.Target ;
							AttList Attsy = new AttList();

							if ( objDfsNum[p] < objDfsNum[y] )
							{
								if ( !StronglyPlanar( objEdge, objG, Attsy, objAlpha, objDfsNum, objParent ) )
								{
									while ( Stack.Count > 0 )
									{
										Stack.Pop() ;
									}
									return false ;
								}
							}
							else
							{ 
								Attsy.Add(objDfsNum[y]) ;
							}
							Block D = new Block(objEdge,Attsy) ;

							// Flips the top block when the new segment interlaces on the left. If
							// it still interlaces, no two-sided placement exists; otherwise it
							// absorbs blocks that interlace on the right.
							while (true)
							{
								if ( D.LeftInterlace(Stack) )
								{
									Block B = Stack.Peek() ;
									B.Flip();
								}
								if ( D.LeftInterlace(Stack) )
								{
									D = null ;
									while ( Stack.Count > 0 )
									{
										Stack.Pop() ;
									}
									return false ;
								}
								else if ( D.RightInterlace( Stack ) )
								{
									Block tmpB = Stack.Pop() ;
									D.Combine(tmpB) ;
								}
								else
								{
									break ;
								}
							}
							Stack.Push(D) ;
						} // if j
					} // foreach ( e in p )

					// Blocks whose only attachments equal the parent's number are finished; their
					// sides are fixed in alpha and they are dropped.
					while ( Stack.Count > 0 )
					{
						Block B = Stack.Pop() ;
						if (! B.Clean( objDfsNum[objParent[p]], objAlpha) )
						{
							Stack.Push(B) ;
							break ;
						}
					} // while
					p = objParent[p] ;
				} // while ( p != v )

				/* {
		      att := empty
		      While the stack is non-empty do
		        B := Pop
		        If not (B.Latt empty) and not (B.Ratt empty) and
		           B.head(Latt) > dfsNum(w) and B.head(Ratt) > dfsNum(w) then
		  	       stop: st is not strongly planar
		        EndIf
		        Add segment B to att
		      EndDo
		      If w != v, set att := att * [dfsNum(w)]
		      return st is strongly planar
		    }
		    }
				 */
				objAtt.Clear() ;
				while ( Stack.Count > 0 )
				{
					Block tmpB = Stack.Pop() ;
					// A block with attachments above w on both sides cannot be placed on one side
					// of the cycle, so the subtree is not strongly planar.
					if ( tmpB.IsEmptyLatt == false &&
						 tmpB.IsEmptyRatt == false &&
						 tmpB.HeadOfLatt > objDfsNum[w] &&
						 tmpB.HeadOfRatt > objDfsNum[w] )
					{
						// not strongly planar
						tmpB = null ;
						while ( Stack.Count > 0 )
						{
							Stack.Pop() ;
						}
						return false;
					}
					tmpB.AddToAtt( objAtt, objDfsNum[w], objAlpha ) ;
					tmpB = null;
				}
				if ( ReferenceEquals(w, v) == false )
				{
					objAtt.Add(objDfsNum[w]) ;
				}
				return true;
			}
		}

		private void ConstructEmbedding(GmpGraph objGin, GmpGraph objG, 
			GmpGraph objH, GmpNodeMap<int> objDfsNum, 
			GmpNodeMap<GmpNode> objParent, GmpNodeMap<int> objOrder, 
			GmpEdgeMap<int> objOffset, GmpEdgeMap<MPlanarHT.Side> objAlpha, 
			GmpEdgeMap<GmpEdge> objEdgeInH )
		{
			GmpEdgeList objA = new GmpEdgeList() ;
			GmpEdgeList objTmp = new GmpEdgeList() ;
			GmpEdgeMap<int> objSortNum = new GmpEdgeMap<int>( objH.AllEdges, 0 ) ;
			GmpNodeMap<GmpEdge> objTreeEdgeInto = new GmpNodeMap<GmpEdge>( objG.AllNodes, null ) ;
			GmpEdge e0 = objG.AllNodes.First.AdjEdges.First ;
			int lngCurNum = 0 ;
			Embedding( e0, Side.Left, objG, objAlpha, objDfsNum, objA, objTmp, ref lngCurNum, objSortNum, objTreeEdgeInto, objParent ) ;
			objA.ConcLast( objTmp ) ;
			objTmp.Clear() ;

			foreach (GmpEdge objEdge in objA)
			{
				objSortNum[objEdge] = lngCurNum;
				lngCurNum++ ;
			}

			// Each H edge gets a score of Cmax*sortNum + offset. Cmax exceeds any |offset| range,
			// so the offsets separate parallel edges without crossing into the next sortNum.
			// Self-loops are scored after every tree position by adding Tmax to their node order.
			double lngTmax = (double)objH.EdgeCount;
			double lngCmax = 2 * ((double)objGin.EdgeCount) + 2;
			
			GmpEdgeMap<double> objEscore = new GmpEdgeMap<double>( objGin.AllEdges, 0 ) ;

			foreach (GmpEdge objEdgeGin in objGin.AllEdges)
			{
				if ( objEdgeGin.IsSelfLoop )
				{
					objEscore[objEdgeGin] = 
						lngCmax*(lngTmax+objOrder[objEdgeGin.Source]) + 
						objOffset[objEdgeGin] ;
				}
				else
				{
					objEscore[objEdgeGin] = 
						lngCmax * objSortNum[objEdgeInH[objEdgeGin]] + 
						objOffset[objEdgeGin] ;
				}
			}
			objGin.SortEdges(new NgDictionaryComparer<GmpEdge,double>(objEscore));
		}

		private void Embedding( GmpEdge e0, MPlanarHT.Side t, 
			GmpGraph objG, GmpEdgeMap<MPlanarHT.Side> objAlpha, 
			GmpNodeMap<int> objDfsNum, GmpEdgeList objT, GmpEdgeList  objA, 
			ref int lngCurNum, GmpEdgeMap<int> objSortNum, 
			GmpNodeMap<GmpEdge> objTreeEdgeInto, GmpNodeMap<GmpNode> objParent )
		{
			/*
	    {
	      e0 (-omit at top level call-) is the tree edge entering the node of the 
	      tree currently under consideration.  It traverses the tree in a clockwise 
	      depth-first search order.  At the toplevel call e0 is an edge entering the 
	      root of the tree from either side.
		  
		  At the conclusion of the algorithm, objA is a linear sequence of some of
		  the edges of objG, encoding the embedding of objG following the clockwise 
		  order of the edges of objG around the faces bounded by the tree.

	      ASSUMPTIONS: objT is nonempty and alpha is defined on all tree edges.

	    }
	    {
		  objA (and objT temporarily) is an initially empty linear sequence of 
		  edges of objG.
	    }

	    v := Target[e0] (* root of subtree *);
	    T[v] = e0 (* T[v] used also to test parent function *);
	    w := leftmost child of v;
	    While dfsNum(v) < dfsNum(w)  do
	    {
	    	v := w; T[v] = e // T[v] = tree edge into v here!
	        w := leftmost child of v
	    }

	      {
	        for each child w of v do
			  if alpha(e_w) != alpha(e) then
			    Embedding(alpha(e),w,U,U',A,T);
			    T := New(e); T := Catenate(U,T)
			    A := Catenate(A,U')
			  else
			    Embedding(alpha(e),w,T,A,A,T);
	      }
		*/
			GmpEdgeList Asame = new GmpEdgeList() ;
			GmpEdgeList Aother = new GmpEdgeList() ;
			GmpEdgeList U = new GmpEdgeList() ;
			GmpEdgeList Uprime = new GmpEdgeList() ;

			GmpNode v = e0.Source ;
			GmpNode w = e0.Target ;
			// Save the tree edge into w (parent's edge)
			objTreeEdgeInto[w] = e0 ;

			// Get the leftmost child, w
			GmpEdge e = w.AdjEdges.First ;
			v = w ;
			// Walks down the leftmost children, as in StronglyPlanar, and records the tree edge
			// into each of them.
			while ( objDfsNum[e.Target] > objDfsNum[v] )
			{
				// w is a child of v
				v = e.Target ;
				objTreeEdgeInto[v] = e ;
				e = v.AdjEdges.First ;
			}

			GmpEdge eWlast = e ;        // Save the first edge out of v

			objT.Clear() ;
			objT.AddLast( (GmpEdge)objG[e] );

			// Now continue for each ancestor of v
			for ( ; ReferenceEquals(v, e0.Source) == false; v = objParent[v])
			{
				// Now get v's children
				int j = 0 ;

				GmpEdge tmpE ;
				foreach (GmpEdge e3 in v.AdjEdges)
				{
					j++ ;
					if ( j != 1 )
					{
						if ( objDfsNum[v] < objDfsNum[e3.Target] )
						{
							// Tree edge i.e. down-edge
							Side tryT = 
								((t == objAlpha[e3]) ? Side.Left : Side.Right );
							Embedding( e3, tryT, objG, objAlpha, objDfsNum, 
								U, Uprime, ref lngCurNum, objSortNum, 
								objTreeEdgeInto, objParent ) ;
						}
						else
						{
							// Non-tree edge (w,v) i.e. up-edge
							tmpE = (GmpEdge)objG[e3] ;
							U.AddLast( tmpE ) ;
							Uprime.AddLast( tmpE.Reversal ) ;
						}

						// Now catenate about this node
						if ( t == objAlpha[e3] )
						{
							Conc( U, objT ) ;
							Conc( objT, U ) ;
							Conc( Asame, Uprime ) ;
						}
						else
						{
							Conc( objT, U ) ;
							Conc( Uprime, Aother ) ;
							Conc( Aother, Uprime ) ;
						}
					} // if j
				} // foreach

				// Add the reversal of the tree edge from parent(v)
				tmpE = (GmpEdge)objG[objTreeEdgeInto[v]] ;
				objT.AddLast( tmpE.Reversal );

				// Just before popping-up from v, we add the edges to our orderings
				foreach (GmpEdge tmpELabel in objT)
				{
					// The order numbers are handed out in traversal order; they become the
					// rotation order of each node's edges in Gin.
					objSortNum[tmpELabel] = lngCurNum ;
					lngCurNum++ ;
				}

				/* Move the trailing edges leaving parent(v) to the start of T */
				objT.Clear() ;
				// Edges at the end of Asame that leave parent(v) belong around the parent, so they
				// move to the front of T before the walk goes up a level.
				while ( Asame.Count > 0 )
				{
					if ( ReferenceEquals(Asame.Last.Source, (GmpNode)objG[objParent[v]]) == false )
					{
						break;
					}
					objT.AddFirst( Asame.RemoveLast() ) ;
				}

				/* Append T[v] */
				objT.AddLast( (GmpEdge)objG[objTreeEdgeInto[v]] ) ;

				/* absorb e^r-edges back into T */
				while ( Aother.Count > 0 )
				{
					if ( ReferenceEquals(Aother.First.Source, (GmpNode)objG[objParent[v]]) == false )
					{
						break;
					}
					objT.AddLast( Aother.RemoveFirst() ) ;
				}
			}
			objA.Clear() ;
			Conc( objA, Aother ) ;
			GmpEdge eWlastRev = (GmpEdge)objG[eWlast] ;
			objA.AddLast( eWlastRev.Reversal ) ;
			Conc( objA, Asame ) ;

			// On exit, objA contains to the right of the root of the subtree and at the root,
			// to the right of the entering edge; objT contains to the right at the root
			// and to the left of the entering edge
		}

		/// <summary>
		/// Concatenate list 1 and list 2 as list 1 list 2
		/// into list 1; list 2 is left empty.
		/// </summary>
		/// <param name="T1"></param>
		/// <param name="T2"></param>
		private void Conc(GmpEdgeList T1, GmpEdgeList T2)
		{
			while ( T2.Count > 0 )
			{
				GmpEdge e = T2.RemoveFirst() ;
				T1.AddLast( e ) ;
			}
		}

		private class CompareEdgesByNodeOrder: IComparer<GmpEdge>
		{
			private Dictionary <GmpNode, int> mNodeOrder;

			public CompareEdgesByNodeOrder( Dictionary<GmpNode, int> nodeOrder )
			{
				mNodeOrder = nodeOrder ;
			}

			public int Compare( GmpEdge e1, GmpEdge e2 )
			{
				int intRetCode = 0 ;
				try
				{
					// Sorting by (source order, target order) places every parallel edge next to
					// its copies, which the duplicate merging in CreateGraphG requires.
					int iss = mNodeOrder[e1.Source];
					int issB = mNodeOrder[e2.Source];
					if ( iss < issB )
					{
						intRetCode = -1 ;
					}
					else if ( iss > issB )
					{
						intRetCode = 1 ;
					}
					else
					{
						int ist = mNodeOrder[e1.Target];
						int istB = mNodeOrder[e2.Target];
						if ( ist < istB )
						{
							intRetCode = -1 ;
						}
						else if ( ist > istB )
						{
							intRetCode = 1 ;
						}
						else
						{
							intRetCode = 0 ;
						}
					}
				}
				catch (Exception)
				{
					intRetCode = 0 ;
				}

				return intRetCode ;
			}
		}

		private class CompareEdgesByPathOrder : IComparer<GmpEdge>
		{
			private Dictionary<GmpEdge, int> mPathEdgeOrder;

			public CompareEdgesByPathOrder( Dictionary<GmpEdge, int> pathEdgeOrder )
			{
				mPathEdgeOrder = pathEdgeOrder ;
			}

			public int Compare( GmpEdge e1, GmpEdge e2 )
			{
				int intRetCode = 0 ;
				try
				{
					if ( mPathEdgeOrder.ContainsKey( e1 ) )
					{
						if ( mPathEdgeOrder.ContainsKey( e2 ) )
						{
							int o1 = mPathEdgeOrder[e1] ;
							int o2 = mPathEdgeOrder[e2] ;
							if ( o1 < o2 )
							{
								intRetCode = -1 ;
							}
							else if ( o1 > o2 )
							{
								intRetCode = 1 ;
							}
							else
							{
								intRetCode = 0 ;
							}
						}
						else
						{
							// Path edges come before all other edges, in path order; edges off the
							// path compare equal and keep no particular order.
							intRetCode = -1 ;
						}
					}
					else if ( mPathEdgeOrder.ContainsKey( e2 ) )
					{
						intRetCode = 1 ;
					}
					else
					{
						intRetCode = 0;
					}
				}
				catch (Exception)
				{
					intRetCode = 0 ;
				}
				return intRetCode ;
			}
		}

		private class CompareNodesByPathOrder: IComparer<GmpNode>
		{
			private Dictionary<GmpNode, int> mPathNodeOrder;

			public CompareNodesByPathOrder( Dictionary<GmpNode, int> pathNodeOrder )
			{
				mPathNodeOrder = pathNodeOrder ;
			}

			public int Compare( GmpNode v1, GmpNode v2 )
			{
				int intRetCode = 0 ;
				try
				{
					if ( mPathNodeOrder.ContainsKey( v1 ) )
					{
						if ( mPathNodeOrder.ContainsKey( v2 ) )
						{
							int o1 = mPathNodeOrder[v1] ;
							int o2 = mPathNodeOrder[v2] ;
							if ( o1 < o2 )
							{
								intRetCode = -1 ;
							}
							else if ( o1 > o2 )
							{
								intRetCode = 1 ;
							}
							else
							{
								intRetCode = 0 ;
							}
						}
						else
						{
							// Path nodes come first in path order, so the depth-first search
							// starts at the first node of the path and follows it.
							intRetCode = -1 ;
						}
					}
					else if ( mPathNodeOrder.ContainsKey( v2 ) )
					{
						intRetCode = 1 ;
					}
					else
					{
						intRetCode = 0;
					}
				}
				catch (Exception)
				{
					intRetCode = 0 ;
				}
				return intRetCode ;
			}
		}

		private class CompareEdgesByReorderCost: IComparer<GmpEdge>
		{
			private GmpEdgeMap<int> mEdgeCost;
			private GmpEdgeMap<int> mEdgeIndex;

			public CompareEdgesByReorderCost(GmpGraph g,
				GmpNodeMap<int> dfsNum,
				GmpNodeMap<int> lowPoint1, 
				GmpNodeMap<int> lowPoint2 )
			{
				mEdgeCost = new GmpEdgeMap<int>(g.Edges,0) ;
				mEdgeIndex = new GmpEdgeMap<int>(g.Edges,0) ;

				int index = 0 ;
				foreach (GmpEdge e in g.Edges)
				{
					GmpNode src = e.Source ;
					GmpNode dest = e.Target ;

					// A target numbered below its source makes this a back edge.
					if ( dfsNum[dest] < dfsNum[src] )
					{
						mEdgeCost[e] = 2 * dfsNum[dest] ;
					}
					else if ( lowPoint2[dest] >= dfsNum[src] )
					{
						mEdgeCost[e] = 2 * lowPoint1[dest] ;
					}
					else
					{
						mEdgeCost[e] = 2 * (int)lowPoint1[dest] + 1;
					}

					// The index breaks ties in cost so that equal-cost edges keep their current
					// relative order.
					mEdgeIndex[e] = index++ ;
				}
			}

			private void DumpTree( GmpGraph g, 
				GmpNodeMap<int> dfsNum, 
				GmpNodeMap<int> lowPoint1, 
				GmpNodeMap<int> lowPoint2,
				GmpEdgeMap<int> cost )
			{
				foreach (GmpEdge e in g.AllEdges)
				{
					GmpNode src = e.Source ;
					GmpNode dest = e.Target ;

					string bna = 
						src.ID + " " + 
						((int)(dfsNum[src])).ToString() + "." +
						((int)(lowPoint1[src])).ToString() + "." +
						((int)(lowPoint2[src])).ToString() ;

					string bnb = 
						dest.ID + " " + 
						((int)(dfsNum[dest])).ToString() + "." +
						((int)(lowPoint1[dest])).ToString() + "." +
						((int)(lowPoint2[dest])).ToString() ;

					string strCost = ((int)(cost[e])).ToString() ;

					string strType = 
						( dfsNum[src] < dfsNum[dest] ) ? "T" : "B" ;
					GmpLogfile.WriteLine( bna + "," + bnb + "," + strType + " " + strCost ) ;
				}
			}

			public int Compare( GmpEdge e1, GmpEdge e2 )
			{
				int intRetCode = 0 ;
				try
				{
					int cost1 = mEdgeCost[e1] ;
					int cost2 = mEdgeCost[e2] ;
					if ( cost1 < cost2 )
					{
						intRetCode = -1 ;
					}
					else if ( cost1 > cost2 )
					{
						intRetCode = 1 ;
					}
					else
					{
						int index1 = mEdgeIndex[e1] ;
						int index2 = mEdgeIndex[e2] ;
						if ( index1 < index2 )
						{
							intRetCode = -1 ;
						}
						else if ( index1 > index2 )
						{
							intRetCode = 1 ;
						}
						else
						{
							intRetCode = 0 ;
						}
					}
				}
				catch (Exception)
				{
					intRetCode = 0 ;
				}

				return intRetCode ;
			}
		}

		private abstract class XList<T> : IEnumerable<T>
		{
			// Queue-backed list: Add, Head, Tail and Pop operate in constant time.
        
			NgQueue<T> mQueue ;
        
			// Maintain our own tail from this class - there's no
			// need to be inside the queue
			T mTail;

			protected XList()	
			{
				this.mQueue = new NgQueue<T>() ;
				this.mTail = default(T) ;
			}
        
			public void Add(T item)
			{
				this.mQueue.Enqueue( item ) ;
				this.mTail = item ;
			}

			public void Add(IEnumerable<T> items)
			{
				foreach (T item in items)
				{
					this.Add( item ) ;
				}
			}
        
			public bool IsEmpty
			{
				get{ return this.mQueue.Count == 0 ; }
			}
        
			public T Head
			{
				get{ return this.mQueue.Peek() ; }
			}
        
			public T Tail
			{
				get{ return this.mTail ; }
			}
        
			/// <summary>
			/// Clears the cached tail once the queue empties, so Tail does not report a removed
			/// item.
			/// </summary>
			public T Pop()
			{
				T result = this.mQueue.Dequeue() ;
				if ( this.mQueue.Count == 0 )
				{
					this.mTail = default(T) ;
				}
				return result;
			}
        
			public void Clear()
			{
				this.mQueue.Clear() ;
				this.mTail = default(T) ;
			}
        
			// After the Conc, the given list is empty
			public void Conc( XList<T> list )
			{
				Add( (IEnumerable<T>)list ) ;
				list.Clear() ;
			}
        
			public IEnumerator<T> GetEnumerator()
			{
				return this.mQueue.GetEnumerator() ;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator() ;
			}
		}

		// The following classes act as lists of ints and GmpEdges resp.

		private sealed class AttList : XList<int>{}

		private sealed class SegList : XList<GmpEdge>{}

		private class Block
		{
			private AttList mLatt = new AttList() ;
			private AttList mRatt = new AttList() ;
			private SegList mLseg = new SegList() ;
			private SegList mRseg = new SegList() ;

			public Block( GmpEdge e, AttList atts )
			{
				mLseg.Add( e ) ;
				mLatt.Conc( atts ) ;
			}

			public void Flip()
			{
				// Flip Latt and Ratt
				AttList saveAtt = this.mLatt ;
				this.mLatt = this.mRatt ;
				this.mRatt = saveAtt ;
				// Flip Lseg and Rseg also
				SegList saveSeg = this.mLseg ;
				this.mLseg = this.mRseg ;
				this.mRseg = saveSeg ;
			}

			public int HeadOfLatt
			{
				get{ return this.mLatt.Head ; }
			}

			public bool IsEmptyLatt
			{
				get{ return this.mLatt.IsEmpty ; }
			}

			public int HeadOfRatt
			{
				get{ return this.mRatt.Head ; }
			}

			public bool IsEmptyRatt
			{
				get{ return this.mRatt.IsEmpty ; }
			}
		    
			public bool LeftInterlace( NgStack<Block> stack )
			{
				if ( this.mLatt.IsEmpty )
				{
					// Every Block is built with a non-empty attachment list on its left.
					throw new GmpException("Latt is never empty") ;
				}

				bool returnValue = false ;
				if ( stack.Count > 0 )
				{
					Block b = stack.Peek() ;
					{
						if ( !(b.mLatt.IsEmpty) && mLatt.Tail < b.HeadOfLatt )
						{
							returnValue = true ;
						}
					}
				}

				return returnValue ;
			}

			public bool RightInterlace( NgStack<Block> stack )  
			{
				if ( this.mLatt.IsEmpty )
				{
					throw new GmpException("Latt is never empty") ;
				}

				bool returnValue = false ;

				if ( stack.Count > 0 )
				{
					Block b = stack.Peek() ;
					{
						if ( !(b.mRatt.IsEmpty) && mLatt.Tail < b.HeadOfRatt )
						{
							returnValue = true ;
						}
					}
				}

				return returnValue ;
			}

			public void Combine( Block block )
			{
				// Combine the given block into this one
				this.mLatt.Conc( block.mLatt ) ;
				this.mRatt.Conc( block.mRatt ) ;
				this.mLseg.Conc( block.mLseg ) ;
				this.mRseg.Conc( block.mRseg ) ;
			}

			public bool Clean( int dfsNumW, GmpEdgeMap<MPlanarHT.Side> alpha )
			{
				while ( !this.mLatt.IsEmpty && this.mLatt.Head == dfsNumW )
				{
					this.mLatt.Pop() ;
				}

				while ( !this.mRatt.IsEmpty && this.mRatt.Head == dfsNumW )
				{
					this.mRatt.Pop() ;
				}

				if ( !(mLatt.IsEmpty && mRatt.IsEmpty) )
				{
					return false ;
				}

				// alpha[e] = Left for each e in Lseg
				foreach (GmpEdge e in mLseg)
				{
					alpha[e] = Side.Left ;
				}

				foreach (GmpEdge e in mRseg)
				{
					alpha[e] = Side.Right ;
				}
				return true ;
			}

			public void AddToAtt( AttList att, int dfsNumW0, GmpEdgeMap<MPlanarHT.Side> alpha )
			{
				// dfsNumW0 should be the value of w prior to every Block.Clean in
				// the StronglyPlanar function
				//
				// Flip so that the attachments above dfsNumW0 end up on the left
				if ( !mRatt.IsEmpty && mRatt.Head > dfsNumW0 )
				{
					this.Flip() ;
				}

				att.Conc( mLatt ) ;
				att.Conc( mRatt ) ;

				foreach (GmpEdge e in mLseg)
				{
					alpha[e] = Side.Left ;
				}

				foreach (GmpEdge e in mRseg)
				{
					alpha[e] = Side.Right ;
				}
			}
		}

		private enum Side
		{
			Left = 0,
			Right = 1,
			Undefined = 2
		}
	}
}
