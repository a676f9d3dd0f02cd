using System.Linq;
using i2.Notebook.NuGraphJ.Collections;
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.PlanarSubGraph
{
    //-----------------------------
    public class PlanarSubGraphEngine
    //-----------------------------
    {
        //-------------
        // Private data
        //-------------
        private int m_memory;
        /// <summary>
        /// Set only by AllocateWorkspace; nothing in this class reads it back.
        /// </summary>
        private bool m_workspaceAllocated;
        private bool m_embed;

        private int m_look4;
        private int m_m;
        private int m_maxitr; // is the max number of iterations
        private int m_n; // is the number of nodes
        private int m_seed; // set initial seed for random number generator

        private int m_gs; // is the number of arcs constructed up to this point
        private int m_iter; // is the current iteration number
        private int m_m2; // = m * m
        private int m_maxgs; // is the maximum number of arcs (up to all) to be constructed
        private int m_maxux; // is the current length of array ux (= m2 initially)
        private int m_mp1; //  = m + 1
        private int m_mred; // = nred + number of trial arcs
        private int m_mt2; // = 2 * m
        private int m_nblue; // is the current maximum number of distinct blue edges 
        private int m_np1; // = n + 1
        private int m_npale; // No. of pale arcs in current iteration
        private int m_nred; // is the number of red edges to be considered in current iteration

        private int m_errcnd;
        private int m_nopblu; // is the current best counter for number of blue edges
        private int m_noppal; // is the current best counter for number of pale edges
        private int m_nopred; // is the current best counter for number of red arcs
        private int m_nstbl; // is the counter for the stable arcs
        private int m_optitr; // is the iteration number at which the current state of affairs occurred
        private double m_alpha; // stability control number [from global program]
        private double m_maxrun; // the maximum run time to abandon planar subgraph construction
        private double m_avggs; // AVG number of edges examined up to this point
        private double m_runtim; // is the CPU time for the run in seconds

        private int[] m_arc1; // start pts for each edge
        private int[] m_arc2; // end pts for each edge
        private int[] m_adj; // adjacency array
        private int[] m_arc1r; // copy of arc1 to start each iteration
        private int[] m_arc2r; // copy of arc2 to start each iteration
        private int[] m_bigw; // holds the biggest w value on exit
        private int[] m_blue; // each blue edge and pale edge considered this iteration
        private int[] m_currnt; // the set of red edges chosen at this iteration
        private int[] m_deg; // degree of each node
        private int[] m_deg0; // copy of deg to start each iteration
        private int[] m_extrem; // contains successive pairs of p1 and n (see ptrnod)
        private int[] m_iniadj; // initial value to adjacenct array
        private int[] m_iniux; // initial value to unsorted values of w array
        private int[] m_invpi; // inverse of the current permutation used at this iteration
        private int[] m_invred; // inverse of indices of red arcs in sorted order
        private int[] m_kset; // array of boolean values indicate the red edges selected
        private int[] m_lstblu; // list of blue edges from previous and current iterations
        private int[] m_lstpal; // list of pale arcs from previous and current iterations
        private int[] m_mark; // rescaled copy of array w
        private int[] m_nextux; // pointer to next location in the ux array
        private int[] m_numarc; // adjacency array, listing edges incident to each node
        private int[] m_nxtadj; // pointer to next location in the adjacency array
        private int[] m_pale; // set of pale arcs in this iteration
        private int[] m_pi; // current permutation - to be used at this iteration
        private int[] m_point; // the order of the sorted list of red edges in reverse order
        private int[] m_ptrnod; // pointers to adjacency array for each node
        private int[] m_rcl; // the restricted candidate list of red edges used to call procedure dpv
        private int[] m_red; // each red edge used at this stage of the algorithm
        private int[] m_sset; // array of booleans used to sort the red arcs into stability order
        private int[] m_stable; // indicates the arcs responsible for the planarity of the optimal subset
        private int[] m_stack; // an array of pointers used in the embedding proceedure
        private int[] m_stack2; // an auxillary stack used in proceedure dpv
        private int[] m_vrtex; // "vertices", i.e. all the nodes in the graph
        private int[] m_w; // array of full range of bad crossing values
        private int[] m_ux; // unsorted values of w : at least size m2

        // the output variables : size 0..m (i.e. m+1)
        private int[] m_optblu;       // optimal set of blue edges
        private int[] m_optcol;       // optimal edge colouring
        private int[] m_optpal;       // optimal set of pale edges
        private int[] m_optprm;       // optimal node itr
        private int[] m_optred;       // optimal set of red edges

        //-------------------
        // Instance methods...
        //-------------------
        public PlanarSubGraphEngine()
        {
            // Sets the tuning defaults only; no arrays exist until Initialise is called.
            SetDefaultProperties();
        }

        private void SetDefaultProperties()
        {
            m_look4 = 0;
            m_maxitr = 50;
            m_seed = 270001;
            m_alpha = 0.1;
            m_runtim = 0;
            m_maxrun = -1.0;
        }

        /// <summary>
        /// Every array gets one spare slot (see NewIntegerArray), so the working arrays are used
        /// with 1-based indices. The m * m arrays make memory grow with the square of the edge
        /// count. The product also leaves the int range above 46340 edges.
        /// </summary>
        private void AllocateWorkspace(int n, int m)
        {
            m_n = n;
            m_m = m;
            // Example: m = 5 gives m2 = 25, mp1 = 6 and mt2 = 10.
            m_m2 = m_m * m_m;
            m_mp1 = m_m + 1;
            m_mt2 = 2 * m_m;
            m_np1 = m_n + 1;
            m_arc1 = NewIntegerArray(m_m);
            m_arc2 = NewIntegerArray(m_m);
            m_optblu = NewIntegerArray(m_m);
            m_optcol = NewIntegerArray(m_m);
            m_optpal = NewIntegerArray(m_m);
            m_optprm = NewIntegerArray(m_n);
            m_optred = NewIntegerArray(m_m);
            m_adj = NewIntegerArray(m_m2);
            m_arc1r = NewIntegerArray(m_m);
            m_arc2r = NewIntegerArray(m_m);
            m_bigw = NewIntegerArray(m_m);
            m_blue = NewIntegerArray(m_m);
            m_currnt = NewIntegerArray(m_m);
            m_deg = NewIntegerArray(m_n);
            m_deg0 = NewIntegerArray(m_n);
            m_extrem = NewIntegerArray(m_mt2);
            m_iniadj = NewIntegerArray(m_mp1);
            m_iniux = NewIntegerArray(m_mp1);
            m_invpi = NewIntegerArray(m_n);
            m_invred = NewIntegerArray(m_m);
            m_kset = NewIntegerArray(m_m);
            m_lstblu = NewIntegerArray(m_m);
            m_lstpal = NewIntegerArray(m_m);
            m_mark = NewIntegerArray(m_m);
            m_nextux = NewIntegerArray(m_m2);
            m_numarc = NewIntegerArray(m_mt2);
            m_nxtadj = NewIntegerArray(m_m2);
            m_pale = NewIntegerArray(m_m);
            m_pi = NewIntegerArray(m_n);
            m_point = NewIntegerArray(m_m);
            m_ptrnod = NewIntegerArray(m_np1);
            m_rcl = NewIntegerArray(m_n);
            m_red = NewIntegerArray(m_m);
            m_sset = NewIntegerArray(m_m2);
            m_stable = NewIntegerArray(m_m);
            m_stack = NewIntegerArray(m_m2);
            m_stack2 = NewIntegerArray(m_m2);
            m_vrtex = NewIntegerArray(m_m);
            m_w = NewIntegerArray(m_m);
            m_ux = NewIntegerArray(m_m2);
            // Adds up the requested array lengths, grouped by size: 6 of n, 1 of n+1, 22 of m, 2
            // of m+1, 2 of 2m and 7 of m*m. The spare slot in each array is not counted. Example:
            // n = 4, m = 5 gives 24 + 5 + 110 + 12 + 20 + 175 = 346.
            m_memory = (6 * m_n) + m_np1 + (22 * m_m) + (2 * m_mp1) + (2 * m_mt2) + (7 * m_m2);
            m_workspaceAllocated = true;
        }

        /// <summary>
        /// Length n + 1 so that index n is valid and code can run from 1 to n; slot 0 is left
        /// spare.
        /// </summary>
        private int[] NewIntegerArray(int n) { return new int[n + 1]; }

        //-----------------------------------------------
        public void Initialise(int n, int m)
        //-----------------------------------------------
        {
            // Defaults are applied after allocation, so any LookFor, MaxIter, Seed, Alpha or
            // MaxRunTime set before this call is lost. Set them after Initialise.
            AllocateWorkspace(n, m);
            SetDefaultProperties();
        }

        //-----------------------------------------------
        public int EdgeCount
        //-----------------------------------------------
        {
            get { return m_m; }
        }

        //-----------------------------------------------
        public void SetEdge(int k, int tk, int hk)
        //-----------------------------------------------
        {
            // k must lie in 0..m, because arc1 and arc2 have m + 1 slots.
            m_arc1[k] = tk;
            m_arc2[k] = hk;
        }

        //-----------------------------------------------
        public void GetEdge(int k, out int tk, out int hk)
        //-----------------------------------------------
        {
            tk = m_arc1[k];
            hk = m_arc2[k];
        }

        //-----------------------------------------------
        public double Alpha
        //-----------------------------------------------
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }

        //-----------------------------------------------
        public double AvgEdges
        //-----------------------------------------------
        {
            // This is a floating-point division, so before any iteration (m_iter == 0) it gives
            // NaN or Infinity instead of throwing.
            get { return m_avggs / (double)m_iter; }
        }

        //-----------------------------------------------
        public int BlueCount
        //-----------------------------------------------
        {
            get { return m_nopblu; }
        }

        //-----------------------------------------------
        public int[] BlueEdges
        //-----------------------------------------------
        {
            // Returns the live array rather than a copy, so a caller's changes alter the engine's
            // state.
            get { return m_optblu; }
        }

        //-----------------------------------------------
        public int GetBlueEdge(int i)
        //-----------------------------------------------
        {
            return m_optblu[i];
        }

        //-----------------------------------------------
        public int LookFor
        //-----------------------------------------------
        {
            get { return m_look4; }
            set { m_look4 = value; }
        }

        //-----------------------------------------------
        public int MaxEdges
        //-----------------------------------------------
        {
            get { return m_maxgs; }
        }

        //-----------------------------------------------
        public int MaxIter
        //-----------------------------------------------
        {
            get { return m_maxitr; }
            set { m_maxitr = value; }
        }

        //-----------------------------------------------
        public double MaxRunTime
        //-----------------------------------------------
        {
            get { return m_maxrun; }
            set { m_maxrun = value; }
        }

        //-----------------------------------------------
        public int MemUsage
        //-----------------------------------------------
        {
            get { return m_memory; }
        }

        //-----------------------------------------------
        public int NodeCount
        //-----------------------------------------------
        {
            get { return m_n; }
        }

        //-----------------------------------------------
        public int[] NodePerms
        //-----------------------------------------------
        {
            get { return m_optprm; }
        }


        //-----------------------------------------------
        public int GetNodePerm(int i)
        //-----------------------------------------------
        {
            return m_optprm[i];
        }

        //-----------------------------------------------
        public int NumIter
        //-----------------------------------------------
        {
            get { return m_iter; }
        }

        //-----------------------------------------------
        public int OptIter
        //-----------------------------------------------
        {
            get { return m_optitr; }
        }

        //-----------------------------------------------
        public int PaleCount
        //-----------------------------------------------
        {
            get { return m_noppal; }
        }

        //-----------------------------------------------
        public int[] PaleEdges
        //-----------------------------------------------
        {
            get { return m_optpal; }
        }

        //-----------------------------------------------
        public int GetPaleEdge(int i)
        //-----------------------------------------------
        {
            return m_optpal[i];
        }

        //-----------------------------------------------
        public int RedCount
        //-----------------------------------------------
        {
            get { return m_nopred; }
        }

        //-----------------------------------------------
        public int[] RedEdges
        //-----------------------------------------------
        {
            get { return m_optred; }
        }

        //-----------------------------------------------
        public int GetRedEdge(int i)
        //-----------------------------------------------
        {
            return m_optred[i];
        }

        //-----------------------------------------------
        public bool Run()
        //-----------------------------------------------
        {
            // Zero means "no limit given", and it is replaced by the full edge count. The
            // replacement sticks, so a later Run keeps that value until LookFor is set again.
            if (m_look4 == 0)
            {
                m_look4 = m_m;
            }

            // A false return leaves the result arrays and counters in whatever state Execute left
            // them.
            if (!FindPlanarSubGraph.Execute(
                m_adj, m_alpha, m_arc1, m_arc1r, m_arc2, m_arc2r, out m_avggs,
                m_bigw, m_blue, m_currnt, m_deg, m_deg0, out m_errcnd, m_extrem,
                ref m_gs, m_iniadj, m_iniux, m_invpi, m_invred, ref m_iter,
                m_kset, m_look4, m_lstblu, m_lstpal, m_m, m_mark, ref m_maxgs,
                m_maxitr, m_maxrun, ref m_mred, m_n,
                ref m_nblue, m_nextux,
                out m_nopblu, out m_noppal, out m_nopred, ref m_npale,
                ref m_nred, out m_nstbl, m_numarc, m_nxtadj, m_optblu,
                m_optcol, out m_optitr, m_optpal, m_optprm, m_optred, m_pale,
                m_pi, m_point, m_ptrnod, m_rcl, m_red, out m_runtim,
                m_seed, m_sset, m_stable, m_stack, m_stack2,
                m_ux, m_vrtex, m_w))
            {
                return false;
            }

            // The reported iteration count is capped at MaxIter, because the loop may step one
            // past the limit before it stops.
            if (m_iter > m_maxitr)
            {
                m_iter = m_maxitr;
            }

            // The embedding reads optcol and optprm, so it can only run after a successful
            // Execute.
            if (m_embed)
            {
                FindQuasiEmbedding.Execute(
                    m_arc1, m_arc2, m_deg0, m_extrem, m_m, m_n, m_numarc,
                    m_optcol, m_optprm, m_ptrnod);
            }

            return true;
        }

        //-----------------------------------------------
        public double RunTime
        //-----------------------------------------------
        {
            get { return m_runtim; }
        }

        //-----------------------------------------------
        public int Seed
        //-----------------------------------------------
        {
            get { return m_seed; }
            set { m_seed = value; }
        }

        //-----------------------------------------------
        public int[] NodeDegrees
        //-----------------------------------------------
        {
            // These are the degrees from the copy taken at the start of each iteration (deg0), not
            // the working degree array.
            get { return m_deg0; }
        }

        //-----------------------------------------------
        public int GetNodeDegree(int i)
        //-----------------------------------------------
        {
            return m_deg0[i];
        }


        //-----------------------------------------------
        public int GetAdjEdge(int i, int j)
        //-----------------------------------------------
        {
            // j is 1-based within node i's run of the adjacency lists, which starts at ptrnod[i].
            // Example: with ptrnod[i] = 7, j = 1 reads slot 7 and j = 3 reads slot 9.
            return m_numarc[m_ptrnod[i] + j - 1];
        }

        //-----------------------------------------------
        public int GetAdjNode(int i, int j)
        //-----------------------------------------------
        {
            // Uses the same indexing as GetAdjEdge, but reads the node at the other end rather
            // than the edge number.
            return m_extrem[m_ptrnod[i] + j - 1];
        }


        //-----------------------------------------------
        public int[] EdgeColours
        //-----------------------------------------------
        {
            get { return m_optcol; }
        }

        //-----------------------------------------------
        public int GetEdgeColour(int i)
        //-----------------------------------------------
        {
            return m_optcol[i];
        }

        //-----------------------------------------------
        public bool Embed
        //-----------------------------------------------
        {
            get { return m_embed; }
            set { m_embed = value; }
        }
    }
}
