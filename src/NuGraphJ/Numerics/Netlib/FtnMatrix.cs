namespace i2.Notebook.NuGraphJ.Numerics.Netlib
{
    /// <summary>
    /// Reads and exposes the elements of a matrix in Fortran style from within a possibly bigger matrix, using indices. Element arrangement is by column.
    /// </summary>
    /// <remarks>
    /// Index from 0 to n-1, 0 to m-1, rather than 1 .. n, 1 .. m. 
    /// FSM simulates a double dimensional array with dimension m rows x n columns, _a[1..m x 1..n] or _a[0..m-1 x 0..n-1].
    /// The actual Matrix _a array is stored in memory as a single dimension array of lda rows x ncols columns: _a([1..lda x 1..ncols] or _a[0..lda-1 x 0..ncols-1].
    /// 
    /// Since the Matrix array is in column form it is much quicker to access single column elements than single row ones.
    /// </remarks>
    public class FtnMatrix
    {
        // Matrix as a simple linear array.
        // The Matrix is stored in column major order.
        private double[] _a;

        // Total length of matrix, i.e., number of stored elements of Matrix a.
        private int _len;

        // Leading dimension lda >= number of rows actually in the Matrix. May contain multiple matrices arranged in column sequence.
        // Also lda == distance between any element in a column to the equivalent element in an adjacent column, i.e., lda = offset to next column.
        private int _lda;

        // Zero based index from start of array to the start of the Matrix (i.e., element [0,0])
        private int _ida;

        // Number of accessable rows for the user. NOTE that _lda may be > _nrows.
        private int _nrows;

        // Number of accessable columns for the user.
        private int _ncols;

        /// <summary>
        /// The actual Matrix _a array is stored in memory as a single dimension array of lda rows x ncols columns.
        /// </summary>
        public double[] A
        {
            get => _a;
        }

        /// <summary>
        /// The dimension of distance to next column.
        /// </summary>
        public int LDA
        {
            get => _lda;
        }

        /// <param name="n">n rows</param>
        /// <param name="m">m columns</param>
        public FtnMatrix(int n, int m)
        {
            // Column-major layout: element (i, j) sits at j*n + i, and columns are contiguous.
            _len = n * m;
            _a = new double[_len];
            _lda = n;

            _ida = 0;

            _nrows = n;
            _ncols = m;
        }

        /// <summary>
        /// Fortran style Matrix [0..n-1, 0..m-1]
        /// </summary>
        public double this[int i, int j]
        {
            // There are no bounds checks, so an i outside the row range silently lands in a
            // neighbouring column.
            get => _a[_ida + j * _lda + i];
            set => _a[_ida + j * _lda + i] = value;
        }

        /// <summary>
        /// Add delta to matrix[i,j]
        /// </summary>
        /// <returns>matrix[i,j]</returns>
        public double Incr(int i, int j, double delta)
        {
            int idx = _ida + j * _lda + i;
            // The compound assignment gives back the updated value.
            return _a[idx] += delta;
        }

        /// <summary>
        /// Subtract delta from matrix[i,j] 
        /// </summary>
        /// <returns>matrix[i,j]</returns>
        public double Decr(int i, int j, double delta)
        {
            int idx = _ida + j * _lda + i;
            _a[idx] -= delta;
            return _a[idx];
        }

        /// <summary>
        /// Set the entire row i to rowval, i.e., matrix[i, j] = rowval for all j.
        /// </summary>
        public void SetRow(int i, double rowval)
        {
            int start = _ida + i;
            // Walks one row by stepping _lda per column. For 3 rows and 2 columns, row 1 is at
            // offsets 1 and 4.
            int end = start + _ncols * _lda;

            int p = start;

            while (p < end)
            {
                _a[p] = rowval;
                p += _lda;
            }
        }

        /// <summary>
        /// Set the entire column j to rowval, i.e., matrix[i,j] = colval for all i.
        /// </summary>
        public void SetCol(int j, double colval)
        {
            int start = _ida + j * _lda;
            int end = start + _nrows;

            for (int p = start; p < end; ++p)
            {
                _a[p] = colval;
            }
        }
    }   // Class FtnMatrix
}
