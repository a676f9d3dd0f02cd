using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraph.Algorithms.ShortestPath
{
    /// <summary>
    /// The distance relaxers in use: distances add up along a path and the smaller one is better.
    /// </summary>
    public static class DistanceRelaxers
    {
        /// <summary>
        /// For shortest-path searches: an unreached vertex starts at double.MaxValue.
        /// </summary>
        public static readonly IDistanceRelaxer ShortestDistance = new ShortestDistanceRelaxer(double.MaxValue);

        /// <summary>
        /// For distances along tree edges: the root starts at 0.
        /// </summary>
        public static readonly IDistanceRelaxer EdgeShortestDistance = new ShortestDistanceRelaxer(0);

        private sealed class ShortestDistanceRelaxer : IDistanceRelaxer
        {
            private readonly double mInitialDistance;

            public ShortestDistanceRelaxer(double initialDistance)
            {
                this.mInitialDistance = initialDistance;
            }

            public double InitialDistance
            {
                get { return this.mInitialDistance; }
            }

            public double Combine(double distance, double weight)
            {
                return distance + weight;
            }

            public int Compare(double x, double y)
            {
                return x.CompareTo(y);
            }
        }
    }
}
