/*
 * Exposes the ranking solver through 1-based node and arc numbers, subtracting one before each
 * call and adding one to the ids it returns. Initialise must run first, because every other member
 * uses the solver it creates. After that, arcs and their values are set, Run is called, and ranks
 * are read back.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex
{
    /// <summary>
    /// Wrapper over the network simplex ranking algorithm that uses 1-based node and arc indices.
    /// </summary>
    public class NetworkSimplexEngine
    {
        private NetworkSimplexAlgorithm m_pNsa;

        public void Initialise( int n, int m )
        {
            m_pNsa = new NetworkSimplexAlgorithm( n, m );
        }

        public int NodeCount
        {
            get { return m_pNsa.GetNodeCount(); }
        }

        public int ArcCount
        {
            get { return m_pNsa.GetArcCount(); }
        }

        public void AddArc( int k, int tk, int hk )
        {
            // Arc 1 from node 1 to node 2 is stored as arc 0 from node 0 to node 1.
            m_pNsa.AddArc( k - 1, tk - 1, hk - 1 );
        }

        public void GetArc( int k, out int tk, out int hk )
        {
            // The solver reports 0-based node ids, so both are shifted back to 1-based.
            m_pNsa.GetArc( k - 1, out tk, out hk );
            ++tk;
            ++hk;
        }

        public int GetNodeRank( int k )
        {
            return m_pNsa.GetNodeRank( k - 1 );
        }

        public void SetNodeRank( int k, int newVal )
        {
            m_pNsa.SetNodeRank( k - 1, newVal );
        }

        public int GetArcWeight( int k )
        {
            return m_pNsa.GetArcWeight( k - 1 );
        }

        public void SetArcWeight( int k, int newVal )
        {
            m_pNsa.SetArcWeight( k - 1, newVal );
        }

        public int GetArcDelta( int k )
        {
            return m_pNsa.GetArcDelta( k - 1 );
        }

        public void SetArcDelta( int k, int newVal )
        {
            m_pNsa.SetArcDelta( k - 1, newVal );
        }

        public void Run()
        {
            m_pNsa.Run();
        }

        /// <summary>
        /// Upper bound on the rank, given by the node count.
        /// </summary>
        public int MaxRank
        {
            // Reads GetNodeCount, so this yields the same value as NodeCount.
            get { return m_pNsa.GetNodeCount(); }
        }
    }
}
