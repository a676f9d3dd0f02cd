namespace i2.Notebook.NuGraphJ.Numerics.Netlib
{
    /// <summary>
    /// The constructor stores neither the size nor uplo.
    /// </summary>
    public class FtnSymMatrix
    {
        /// <param name="n">n rows by n columns</param>
        /// <param name="uplo"></param>
        public FtnSymMatrix(int n, FtnSymMatrixUploEnum uplo)
        {
        }
    }
}
