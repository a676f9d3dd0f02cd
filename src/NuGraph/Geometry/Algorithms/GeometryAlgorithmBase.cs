namespace i2.Notebook.NuGraph.Geometry.Algorithms
{
    /// <summary>
    /// Base class for algorithms on point sets: the constructor takes the input, Compute runs the
    /// algorithm and the subclass exposes the results.
    /// </summary>
    public abstract class GeometryAlgorithmBase
    {
        public void Compute()
        {
            InternalCompute();
        }

        protected abstract void InternalCompute();
    }
}
