/*
 * Puts the arcs around each vertex into a fixed rotation order, driven by an arc colouring optcol
 * (0 pale, 1 red, 2 blue, as CompleteEdgeColouring writes them) and vertex positions optprm.
 * Execute_Main sorts each vertex's adjacency slice in numarc with EdgesComparer, pivoting on that
 * vertex, and then rewrites extrem so it still names the other endpoint of each sorted arc. Around
 * a vertex, red arcs come first, then blue, then pale.
 */
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.PlanarSubGraph
{
    /// <summary>
    /// Conversion of the Planar Subgraph algorithm PLANS.
    /// </summary>
    internal sealed class FindQuasiEmbedding
    {
        /// <summary>
        /// A static entry point that runs the work on a private instance.
        /// </summary>
        public static void Execute(
            int[] arc1,
            int[] arc2,
            int[] deg0,
            int[] extrem,
            int m,
            int n,
            int[] numarc,
            int[] optcol,
            int[] optprm,
            int[] ptrnod)
        {
            var qe = new FindQuasiEmbedding();
            qe.Execute_Main(
                arc1,
                arc2,
                deg0,
                extrem,
                m,
                n,
                numarc,
                optcol,
                optprm,
                ptrnod
            );
        }

        private FindQuasiEmbedding()
        {
        }

        private void Execute_Main(
            int[] arc1,
            int[] arc2,
            int[] deg0,
            int[] extrem,
            int m,
            int n,
            int[] numarc,
            int[] optcol,
            int[] optprm,
            int[] ptrnod)
        {
            // One comparer serves every vertex; PivotNode must be set before each sort, because
            // Compare reads it to find each arc's far endpoint.
            var comparer = new EdgesComparer(arc1, arc2, optcol, optprm);
            int extremNode;
            for (int i = 1; i <= n; i++)
            {
                comparer.PivotNode = i;
                NgArray.SortArray(
                    numarc,
                    ptrnod[i],
                    deg0[i],
                    comparer
                );
                // extrem has to be rebuilt because sorting numarc breaks its alignment with the
                // old extrem entries.
                for (int l = ptrnod[i]; l < ptrnod[i + 1]; l++)
                {
                    var edge = numarc[l];
                    extremNode = arc1[edge] == i ? arc2[edge] : arc1[edge];
                    extrem[l] = extremNode;
                }
            }
        }

        private class EdgesComparer : System.Collections.Generic.IComparer<int>
        {
            private int[] m_arc1;
            private int[] m_arc2;
            private int[] m_optcol;
            private int[] m_optprm;
            private int m_pivotNode;
            /// <summary>
            /// Indexed [colour of e1][colour of e2] when the colours differ. A red arc sorts before
            /// blue and pale, and a blue arc sorts before pale.
            /// </summary>
            private readonly int[][] m_compareColours = new int[][] 
            {
                new int[] { 0, 1, 1 },
                new int[] { -1, 0, -1 },
                new int[] { -1, 1, 0 }
            };        
        
            public EdgesComparer(
                int[] arc1,
                int[] arc2,
                int[] optcol,
                int[] optprm)
            {
                m_arc1 = arc1;
                m_arc2 = arc2;
                m_optcol = optcol;
                m_optprm = optprm;
            }

            public int PivotNode
            {
                get { return m_pivotNode; }
                set { m_pivotNode = value; }
            }

            /// <summary>
            /// Compares two arcs at the pivot by colour, then by their far endpoints' positions.
            /// With the pivot at 5, red arcs to far ends 1, 3, 6, 7 and 9 sort as 6, 7, 9, 1, 3:
            /// the right side ascending, then the left side ascending. Blue arcs to 2, 4, 7 and 9
            /// sort as 4, 2, 9, 7. Pale arcs sort by position ascending.
            /// </summary>
            public int Compare(int e1, int e2)
            {
                int result = 0;
                int eb = m_pivotNode;
                int pb = m_optprm[eb];
                int ea = m_arc1[e1] == eb ? m_arc2[e1] : m_arc1[e1];
                int pa = m_optprm[ea];
                int colouringA = m_optcol[e1];
                int ec = m_arc1[e2] == eb ? m_arc2[e2] : m_arc1[e2];
                int pc = m_optprm[ec];
                int colouringB = m_optcol[e2];

                if (colouringA == colouringB)
                {
                    if (colouringA == 1)
                    {
                        // A positive product means both far endpoints lie on the same side of the
                        // pivot in the order.
                        if ((pa - pb) * (pc - pb) > 0)
                        {
                            result = (pa < pc) ? -1 : 1;
                        }
                        else
                        {
                            result = (pa > pc) ? -1 : 1;
                        }
                    }
                    else if (colouringA == 2)
                    {
                        if ((pa - pb) * (pc - pb) > 0)
                        {
                            result = (pa > pc) ? -1 : 1;
                        }
                        else
                        {
                            result = (pa < pc) ? -1 : 1;
                        }
                    }
                    else
                    {
                        result = (pa < pc) ? -1 : 1;
                    }
                }
                else
                {
                    result = m_compareColours[colouringA][colouringB];
                }
                return result;
            }
        }
    }
}
