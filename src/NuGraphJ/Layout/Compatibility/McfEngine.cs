/*
 * Holds a minimum-cost flow problem addressed by 1-based node and arc numbers, solves it with the
 * network simplex algorithm, and keeps the resulting node potentials, arc flows and total cost.
 * Callers size the problem in the constructor, fill supplies and arcs through the 1-based setters,
 * call Run, and then read the results back through the getters. Node and Arc objects live in lists
 * at their 0-based index and serve directly as the vertices and edges of the BGraph handed to the
 * solver. Two dump methods write the current problem as text, one in an sgf attribute/record
 * layout and one in DIMACS min-cost-flow format.
 */
namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    using i2.Notebook.NuGraphJ.Computations;
    using i2.Notebook.NuGraphJ.Graphs.Concepts;
    using i2.Notebook.NuGraphJ.Graphs.Representations;
    using i2.Notebook.NuGraphJ.Graphs.Algorithms.ShortestPath;
    using i2.Notebook.NuGraphJ.Graphs.Algorithms.MinimumCostFlow;

    public class McfEngine
    {
        /// <summary>
        /// Index is 0-based and equals the node's position in mNodeList; the accessors subtract 1
        /// from caller numbers to reach it, and Run relies on it to write results back.
        /// </summary>
        private class Node
        {
            public int Index;

            public int Supply;

            /// <summary>
            /// Set by Run from the solver only when the result is optimal; otherwise it keeps its
            /// earlier value, which starts at 0.
            /// </summary>
            public int Potential;

            public Node(int index)
            {
                this.Index = index;
                this.Supply = 0;
                this.Potential = 0;
            }
        }

        /// <summary>
        /// Implements IEdge so the graph and solver can read the endpoints through Vertex1 and
        /// Vertex2.
        /// </summary>
        private class Arc : IEdge<Node>
        {
            public int Index;

            public Node Source;

            public Node Target;

            public int Cost;

            public int MinFlow;

            public int MaxFlow;

            /// <summary>
            /// Written by Run only on an optimal result, like Potential.
            /// </summary>
            public int Flow;

            public Arc(int index)
            {
                this.Index = index;
                this.Source = null;
                this.Target = null;
                this.Cost = 0;
                this.MinFlow = 0;
                this.MaxFlow = 0;
                this.Flow = 0;
            }

            public Node Vertex1
            {
                get { return this.Source; }
            }

            public Node Vertex2
            {
                get { return this.Target; }
            }
        }

        private List<Node> mNodeList;

        private List<Arc> mArcList;

        /// <summary>
        /// Total cost from the solver after the last optimal Run; it stays 0 until then and is not
        /// reset when a later Run fails.
        /// </summary>
        private long mMinCost;

        /// <summary>
        /// All n nodes and m arcs are created up front with 0-based indices; no method adds or
        /// removes any later, so these counts fix the valid 1-based range 1..n and 1..m.
        /// </summary>
        public McfEngine(int n, int m)
        {
            this.mNodeList = new List<Node>(n);
            for (int k = 0; k < n; ++k)
            {
                Node node = new Node(k);
                this.mNodeList.Add(node);
            }

            this.mArcList = new List<Arc>(m);
            for (int j = 0; j < m; ++j)
            {
                Arc arc = new Arc(j);
                this.mArcList.Add(arc);
            }

            this.mMinCost = 0;
        }

        public int NodeCount
        {
            get { return this.mNodeList.Count; }
        }

        /// <summary>
        /// Adds to the existing supply instead of replacing it, so calling it for node 2 with 3 and
        /// then with -1 leaves a supply of 2.
        /// </summary>
        public void SetNodeSupply(int k, int bk)
        {
            this.mNodeList[k - 1].Supply += bk;
        }

        public int GetNodeSupply(int k)
        {  
            return this.mNodeList[k - 1].Supply;
        } 

        public int GetNodePotential(int k)
        {
            return this.mNodeList[k - 1].Potential;
        }

        public int ArcCount
        {
            get { return this.mArcList.Count; }
        }

        /// <summary>
        /// Arc k runs from node tk to node hk, with flow bounds lk..uk and unit cost ck; all three
        /// numbers are 1-based. For example, SetArc(1, 2, 3, 0, 5, 4) makes arc 1 go from node 2 to
        /// node 3 with capacity 0..5 and cost 4.
        /// </summary>
        public void SetArc(int k, int tk, int hk, int lk, int uk, int ck)
        {
            Arc arc = this.mArcList[k - 1];
            arc.Source = this.mNodeList[tk - 1];
            arc.Target = this.mNodeList[hk - 1];
            arc.MinFlow = lk;
            arc.MaxFlow = uk;
            arc.Cost = ck;
        }

        public void GetArc(int k, out int tk, out int hk, out int lk, out int uk, out int ck)
        {
            Arc arc = this.mArcList[k - 1];
            // Adding 1 turns the stored 0-based node index back into the caller's 1-based number.
            tk = arc.Source.Index + 1;
            hk = arc.Target.Index + 1;
            lk = arc.MinFlow;
            uk = arc.MaxFlow;
            ck = arc.Cost;
        }

        public int GetArcFlow(int k)
        {
            return this.mArcList[k - 1].Flow;
        }

        /// <summary>
        /// Same as the cancellable overload, using a token that never cancels.
        /// </summary>
        public int Run()
        {
            int flag = Run(NgCancellationToken.None);
            return flag;
        }
  
        /// <summary>
        /// Returns 0 when the solver reports an optimal problem and 1 for any other problem type;
        /// results are copied back only in the 0 case.
        /// </summary>
        public int Run(NgCancellationToken cancelToken)
        {
            // A new graph is built on every call from the same Node and Arc objects, so each Run
            // sees supplies and arcs as they stand at that moment.
            BGraph<Node, Arc> pGraph = new BGraph<Node, Arc>(false, true, this.mNodeList.Count);

            foreach(Node v in this.mNodeList)
            {
                pGraph.AddVertex(v);
            }

            foreach(Arc e in this.mArcList)
            {
                pGraph.AddEdge(e);
            }

            // These delegates read the fields live, so the solver uses the values present while
            // Compute runs.
            Func<Node, int> getSupply = (v) => { return v.Supply; };
            Func<Arc, int> getCost = (e) => { return e.Cost; };
            Func<Arc, int> getMinFlow = (e) => { return e.MinFlow; };
            Func<Arc, int> getMaxFlow = (e) => { return e.MaxFlow; };

            NetworkSimplexAlgorithm<BGraph<Node, Arc>, Node, Arc> nsAlg = new NetworkSimplexAlgorithm<BGraph<Node, Arc>, Node, Arc>(
				pGraph, 
                SupplyTypeEnum.GEQ,
				getSupply, 
                getCost, 
                getMinFlow, 
                getMaxFlow, 
                PivotTypeEnum.FirstEligible, 
                false, 
				false,
                cancelToken
                );

            nsAlg.Compute();
            int status;
            if (nsAlg.ProblemType != ProblemTypeEnum.Optimal)
            {
                status = 1;
            }
            else
            {
                status = 0;
                foreach(Node v in this.mNodeList)
                {
                    int yk = nsAlg.NodePotential(v);
                    // Because v.Index matches v's position in the list, this writes the potential
                    // back onto v itself.
                    this.mNodeList[v.Index].Potential = yk;
                }

                foreach(Arc e in this.mArcList)
                {
                    int sk = nsAlg.ArcFlow(e);
                    this.mArcList[e.Index].Flow = sk;
                }

				// The total cost is read only here, on an optimal result, and is left unchanged
				// otherwise.
				this.mMinCost = nsAlg.TotalCost;
            }

            return status;
        }

		public long MinCost
		{
			get { return this.mMinCost; }
		}

        /// <summary>
        /// Writes attribute declarations, then one record per node as "n&lt;k&gt;,supply,potential"
        /// and one per arc as "a&lt;k&gt;,n&lt;tail&gt;,n&lt;head&gt;,min,max,cost,flow".
        /// Potentials and flows come from the last optimal Run or are 0; for example, node 1 with
        /// supply 3 before any Run gives "n1,3,0".
        /// </summary>
        public void DumpMcfToSgf(string sgfFilePath)
        {
            using (var sw = new StreamWriter(sgfFilePath))
            {
                sw.WriteLine("*sgf");
                sw.WriteLine("*graph-attributes");

                sw.WriteLine("Directed,Boolean,true,sgf");
                sw.WriteLine("VertexCount,Integer,"+this.NodeCount+",sgf");
                sw.WriteLine("EdgeCount,Integer,"+this.ArcCount+",sgf");

                sw.WriteLine("*vertex-attributes");
                sw.WriteLine("Supply,Integer,mcf");
                sw.WriteLine("Dual,Double,mcf");

                sw.WriteLine("*edge-attributes");
                sw.WriteLine("MinFlow,Integer,mcf");
                sw.WriteLine("MaxFlow,Integer,mcf");
                sw.WriteLine("Cost,Integer,mcf");
                sw.WriteLine("Flow,Integer,mcf");

                sw.WriteLine("*vertex-records");
                for (int k = 1; k <= this.NodeCount; k++)
                {
                    int bk = this.GetNodeSupply(k);
                    int yk = this.GetNodePotential(k);
                    sw.WriteLine( "n" + k + "," + bk + "," + yk);
                }

                sw.WriteLine("*edge-records");
                for (int k = 1; k <= this.ArcCount; k++)
                {
                    int tk = 0;
                    int hk = 0;
                    int lk = 0;
                    int uk = 0;
                    int ck = 0;
                    this.GetArc(k, out tk, out hk, out lk, out uk, out ck);
                    int sk = this.GetArcFlow(k);
                    sw.WriteLine("a" + k + ",n" + tk + ",n" + hk + "," + lk + "," + uk + "," + ck + "," + sk);
                }

                sw.Close();
            }
        }

        /// <summary>
        /// Writes DIMACS comment lines, the problem line "p min n m", node lines and arc lines;
        /// solved flows and potentials are not included.
        /// </summary>
        public void DumpDimacsMcf( string dimacsFilePath, string headerComment )
        {
            using ( var sw = new StreamWriter(dimacsFilePath) ) {
                #region dump header comment 
                sw.WriteLine("c");
                sw.WriteLine("c DIMACS Minimum Cost Flow Problem");
                sw.WriteLine("c " + headerComment);
                sw.WriteLine("c");
                #endregion

                #region dump problem line
                sw.WriteLine("c Problem line (nodes, arcs)");
                sw.WriteLine("p min "+this.NodeCount.ToString()+" "+this.ArcCount.ToString());
                sw.WriteLine("c");
                #endregion

                #region dump node descriptor lines
                sw.WriteLine("c Node descriptor lines (id, flow)");
                sw.WriteLine("c The flow is positive for a supply and negative for a demand");
                for ( int k = 1; k <= this.NodeCount; ++k )
                {
                   int bk = this.GetNodeSupply(k);
                   // Nodes with zero supply are skipped, since DIMACS treats any node without an
                   // "n" line as having zero supply.
                   if ( bk != 0 )
                   {
                      sw.WriteLine("n "+k.ToString()+" "+bk.ToString());
                   }
                }
                sw.WriteLine("c");
                #endregion
    
                #region dump arc descriptor lines
                sw.WriteLine("c Arc descriptor lines (from, to, minflow, maxflow, cost)");
                for ( int k = 1; k <= this.ArcCount; ++k )
                {
                    int tk = 0;
                    int hk = 0;
                    int lk = 0;
                    int uk = 0;
                    int ck = 0;
                    // The arc from the SetArc example above (tail 2, head 3, bounds 0..5, cost 4)
                    // is written as "a 2 3 0 5 4".
                    this.GetArc(k, out tk, out hk, out lk, out uk, out ck);
                    sw.WriteLine(
                      "a " + tk.ToString() + " " + hk.ToString()+" "+lk.ToString()+" "
                      +uk.ToString()+" "+ck.ToString()
                      );
                }
                sw.WriteLine("c");
                #endregion

                sw.WriteLine("c End of file");
                sw.Close();
            }
        }
    }
}
