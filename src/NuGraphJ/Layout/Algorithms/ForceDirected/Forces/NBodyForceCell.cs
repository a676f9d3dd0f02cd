/*
 * Holds the data of each n-body tree cell: its bounds, total mass, center of mass, item count,
 * mean item size and at most one item.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
{
    // Helper class.
    public abstract class NBodyForceCell
    {
        public double[] min;
        public double[] max;
        public double mass;
        public double[] com;
        public double count;
        public double[] size;
        public ForceItem value;

        public NBodyForceCell(int m)
        {
            min = new double[m];
            max = new double[m];
            mass = 0;
            com = new double[m];
            count = 0;
            size = new double[m];
            value = null;
        }


        /// <summary>
        /// Uses only the first dimension, which matches the cube-shaped cells NBodyForce builds.
        /// </summary>
        public double CellSize { get { return max[0] - min[0]; } }
        /// <summary>
        /// Zeroes every value and bound so a pooled cell can be reused.
        /// </summary>
        public virtual void Reset()
        {
            mass = 0;
            count = 0;
            value = null;

            for (int i = 0; i < com.Length; i++)
            {
                com[i] = 0;
                size[i] = 0;
                min[i] = 0;
                max[i] = 0;
            }
        }
    }

    /// <summary>
    /// Fixed two-dimensional variant with no bounds. Its arrays always have length 2.
    /// </summary>
    public abstract class NBodyForceCell2D
    {
        public double mass;
        public double[] com;
        public double count;
        public double[] size;
        public ForceItem value;

        public NBodyForceCell2D()
        {
            mass = 0;
            com = new double[2];
            count = 0;
            size = new double[2];
            value = null;
        }
    }
}
