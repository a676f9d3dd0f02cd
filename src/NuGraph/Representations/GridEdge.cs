/*
 * Holds an immutable ordered pair of integer vertex ids, exposes them through IEdge<int>, and
 * compares edges by value so they can serve as set or dictionary keys.
 */
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Representations
{
    public struct GridEdge : IEdge<int>, System.IEquatable<GridEdge>
    {
        #region Variables
        readonly int mVertex1;
        readonly int mVertex2;
        #endregion

        #region Public
        public GridEdge(int v1, int v2)
        {
            mVertex1 = v1;
            mVertex2 = v2;
        }

        /// <summary>
        /// An edge with both endpoints zero counts as a dummy, so default(GridEdge) is always a
        /// dummy.
        /// </summary>
        public bool IsDummy()
        {
            return mVertex1 == 0 && mVertex2 == 0;
        }
        #endregion

        #region IEdge<int> Members
        public int Vertex1
        {
            get { return mVertex1; }
        }
        public int Vertex2
        {
            get { return mVertex2; }
        }
        #endregion

        #region System.Object Overrides
        public override string ToString()
        {
            return string.Format("{0}->{1}", mVertex1, mVertex2);
        }
        #endregion

        #region IEquatable<GridEdge> Members
        public bool Equals(GridEdge other)
        {
            // Endpoint order matters: GridEdge(1,2) does not equal GridEdge(2,1), matching the
            // "1->2" form ToString prints.
            return mVertex1.Equals(other.mVertex1) && mVertex2.Equals(other.mVertex2);
        }	
        public override bool Equals(object obj)
        {
            return obj is GridEdge && Equals((GridEdge) obj);
        }
        public override int GetHashCode()
        {
            // Built from both endpoints, so edges that are equal by Equals also get equal hash
            // codes.
            return HashCodeCombiner.Combine(mVertex1.GetHashCode(), mVertex2.GetHashCode());
        }
        #endregion
    }
}
