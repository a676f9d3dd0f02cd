using Arpack96;

namespace i2.Notebook.NuGraphJ.Numerics.Netlib.Blas
{
    // http://www.netlib.org/blas/
    // netlib for an introduction to BLAS.

    // BLAS Level 1: Vector-Vector operations: vector-vector operations, examples are:
    // dasum, daxpy, dcopy, ddot, dnrm2, dscal, dswap, and idamax.
    public static class BlasLib
    {
        /// <summary>
        /// Netlib.BLAS.dasum(n, x) - Sum magnitudes of vector elements.
        /// </summary>
        /// <param name="n">n is INTEGER. Number of elements in input vector(s)</param>
        /// <param name="x">x is DOUBLE PRECISION array, dimension ( 1 + ( n - 1 )*abs( incx ) ). The vector x. On entry, x must contain the n element vector x.</param>
        /// <param name="ix">_x_ix index into the x array that defines the vector x. Starts at 0, this is different to BLAS DASUM FORTRAN.</param>
        /// <param name="incx">INTEGER Specifies the increment for the elements of x. incx must not be zero.</param>
        /// <remarks>DASUM takes the sum of the absolute values.</remarks>
        public static double Dasum(int n, double[] x, int ix, int incx)
        {
            // ref x[ix] passes a reference to one element, so the routine reads from offset ix
            // onward; the array must hold ix + (n-1)*incx + 1 elements.
            return Arpack96.Blas.Dasum(n, ref x[ix], incx);
        }

        /// <summary>
        /// Netlib.BLAS.daxpy(n, a, x, incx, y, incy) adds scalar multiple of one vector to another: y = a*x + y.
        /// </summary>
        /// <param name="n">
        /// Specifies the number of elements in the vectors x and y.
        /// </param>
        /// <param name="a">
        /// a is the scaling factor for x
        /// </param>
        /// <param name="x">
        /// DOUBLE PRECISION array of DIMENSION at least ( 1 + ( n - 1 )*abs( incx ) ). 
        /// </param>
        /// <param name="ix">_x_ix index into the x array that defines the vector x. Starts at 0, this is different to BLAS DASUM FORTRAN.</param>
        /// <param name="incx">Specifies the increment for the elements of x. incx must not be zero.</param>
        /// <param name="y">
        /// DOUBLE PRECISION array of DIMENSION at least ( 1 + ( n - 1 )*abs( incy ) ). The vector x. On entry, x must contain the n element vector y.
        /// </param>
        /// <param name="iy">_y_iy index into the y array that defines the vector y. Starts at 0, this is different to BLAS DASUM FORTRAN.</param>
        /// <param name="incy">Specifies the increment for the elements of y. incy must not be zero.</param>
        public static void Daxpy(int n, double a, double[] x, int ix, int incx, double[] y, int iy, int incy)
        {
            Arpack96.Blas.Daxpy(n, a, ref x[ix], incx, ref y[iy], incy);
        }

        /// <summary>
        /// Copy x into y.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="x"></param>
        /// <param name="ix">_x_ix index into the x array that defines the vector x.</param>
        /// <param name="incx"></param>
        /// <param name="y"></param>
        /// <param name="iy">_y_iy index into the y array that defines the vector y.</param>
        /// <param name="incy"></param>
        public static void Dcopy(int n, double[] x, int ix, int incx, double[] y, int iy, int incy)
        {
            // Both offsets are 0-based positions within their own arrays.
            Arpack96.Blas.Dcopy(n, ref x[ix], incx, ref y[iy], incy);
        }

        /// <summary>
        /// Return vector dot product.
        /// </summary>
        /// <param name="n">Specifies the number of elements in the vectors x and y.</param>
        /// <param name="x">The vector x. On entry, x must contain the n element vector x.</param>
        /// <param name="ix">_x_ix index into the x array that defines the vector x.</param>
        /// <param name="incx">Specifies the increment for the elements of x. incx must not be zero.</param>
        /// <param name="y">The vector y. On entry, y must contain the n element vector y.</param>
        /// <param name="iy">_y_iy index into the y array that defines the vector y.</param>
        /// <param name="incy">Specifies the increment for the elements of y. incy must not be zero.</param>
        public static double Ddot(int n, double[] x, int ix, int incx, double[] y, int iy, int incy)
        {
            return Arpack96.Blas.Ddot(n, ref x[ix], incx, ref y[iy], incy);
        }

        /// <summary>
        /// DNRM2 returns the euclidean norm of a vector via the function name,
        /// so that
        /// DNRM2 := sqrt( x'*x )
        /// </summary>
        /// <param name="n">N is INTEGER Specifies the number of elements in the vector x.</param>
        /// <param name="x">x is DOUBLE PRECISION array, dimension ( 1 + ( N - 1 ) * ABS( incx ) ) X is DOUBLE PRECISION array, dimension at least ( 1 + ( N - 1 )*abs( INCX ) ). Before Entry, the incremented array X must contain the N element vector x.</param>
        /// <param name="ix">_x_ix index into the x array that defines the vector x.</param>
        /// <param name="incx">INCX is INTEGER On entry, INCX specifies the increment for the elements of X. INCX must not be zero.</param>
        /// <returns>the calculated euclidean norm</returns>
        public static double Dnrm2(int n, double[] x, int ix, int incx)
        {
            // The result is 0 for an all-zero vector, which any caller dividing by it has to
            // handle.
            return Arpack96.Blas.Dnrm2(n, ref x[ix], incx);
        }

        /// <summary>
        /// Scale X by constant F in place.
        /// </summary>
        /// <param name="n">N is INTEGER. Number of elements in input vector x</param>
        /// <param name="a">a is DOUBLE PRECISION. On entry, a specifies the scalar alpha.</param>
        /// <param name="x">X is DOUBLE PRECISION array, dimension ( 1 +( N - 1 )*abs( INCX ) ). Before entry, the incremented array X must contain the vector x.</param>
        /// <param name="ix">_x_ix index into the x array that defines the vector x. Starts at 0, this is different to BLAS DASUM FORTRAN.</param>
        /// <param name="incx">incx is INTEGER On entry, INCX specifies the increment for the elements of X.</param>
        public static void Dscal(int n, double a, double[] x, int ix, int incx)
        {
            Arpack96.Blas.Dscal(n, a, ref x[ix], incx);
        }

        /// <summary>
        /// Netlib.BLAS.dswap(n, x, incx, y, incy) - Interchange x and y.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="x"></param>
        /// <param name="ix">_x_ix index into the x array that defines the vector x.</param>
        /// <param name="incx"></param>
        /// <param name="y"></param>
        /// <param name="iy">_y_iy index into the y array that defines the vector y.</param>
        /// <param name="incy"></param>
        public static void Dswap(int n, double[] x, int ix, int incx, double[] y, int iy, int incy)
        {
            Arpack96.Blas.Dswap(n, ref x[ix], incx, ref y[iy], incy);
        }

        /// <summary>
        /// Netlib.BLAS.idamax(n, x) - Find idx of max abs value element.
        /// </summary>
        /// <param name="n">n is INTEGER Number of elements in input vector(s)</param>
        /// <param name="x">x is DOUBLE PRECISION array, dimension ( 1 + ( n - 1 )*abs( incx ) ) x is DOUBLE PRECISION array, dimension ( 1 + ( n - 1 )*abs( incx ) ). The vector x. On entry, x must contain the n element vector x.</param>
        /// <param name="ix">_x_ix index into the x array that defines the vector x. Starts at 0, this is different to BLAS DASUM FORTRAN.</param>
        /// <param name="incx">incx is INTEGER Specifies the increment for the elements of x. incx must not be zero.</param>
        /// <returns>(zero based index) of the maximum abs valued element in the n-vector, from the ix element.</returns>
        /// <remarks>IDAMAX finds the index of the first element having maximum absolute value.</remarks>
        public static int Idamax(int n, double[] x, int ix, int incx)
        {
            // The index returned by Arpack96.Blas.Idamax is passed back unchanged.
            return Arpack96.Blas.Idamax(n, ref x[ix], incx);
        }
    }
}
