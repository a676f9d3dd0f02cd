/*
 * Linear spring between two items: it pulls them together when longer than its rest length and
 * pushes them apart when shorter, adding equal and opposite forces.
 */
using System;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
{
    public class StandardSpring : Spring
    {

        private double mLength;
        private double mCoeff;

        public static double DefaultSpringCoeff = 0.0001;
        public static double DefaultSpringLength = 50;

        public double Length
        {
            get { return mLength; }
        }

        public double Coeff
        {
            get { return mCoeff; }
        }

        System.Random mRandom = new Random();

        public StandardSpring(ForceItem item1, ForceItem item2, double springCoeff, double springLength)
            : base(item1, item2)
        {
            // Negative arguments fall back to the defaults; zero is kept.
            mCoeff = (springCoeff < 0) ? DefaultSpringCoeff : springCoeff;
            mLength = (springLength < 0) ? DefaultSpringLength : springLength;
        }

        public StandardSpring(ForceItem item1, ForceItem item2)
            : this(item1, item2, DefaultSpringCoeff, DefaultSpringLength)
        {
        }

        public override void GetForce()
        {
            ForceItem item1 = Item1;
            ForceItem item2 = Item2;
            int dimensionality = item1.Dimensions;

            double[] v = new double[dimensionality];
            for (int d = 0; d < dimensionality; d++)
            {
                v[d] = item2.Location[d] - item1.Location[d];
            }

            double r = ForceUtilities.VecLen(v);
            // Items at the same spot get a tiny random offset, each component in [-0.01, 0.01), so
            // the direction is defined and the division by r stays finite.
            if (r == 0)
            {
                for (int d = 0; d < dimensionality; d++)
                {
                    v[d] = (mRandom.NextDouble() - 0.5) / 50;
                }
                r = ForceUtilities.VecLen(v);
            }

            double d1 = r - mLength;
            // With r = 100, L = 50 and k = 0.0001, v2 is 0.00005, so an x-offset of 100 adds 0.005
            // to item1 and -0.005 to item2.
            double v2 = (mCoeff * d1) / r;
            for (int d = 0; d < dimensionality; d++)
            {
                item1.Force[d] += v2 * v[d];
                item2.Force[d] -= v2 * v[d];
            }
        }
    }
}
