/*
 * Ready-made distance relaxers for the shortest-path searches. The class sits in
 * Graphs.Algorithms so that both the ranked shortest-path algorithms and the connecting network
 * see it.
 */
using System;

using i2.Notebook.NuGraphJ.Graphs.Algorithms.ShortestPath;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms
{
    public static class DistanceRelaxers
    {
        /// <summary>
        /// Path length is the sum of the edge weights, and the shorter path is preferred; an
        /// unreached vertex is infinitely far.
        /// </summary>
        public static readonly IDistanceRelaxer ShortestDistance = new ShortestDistanceRelaxer();

        private sealed class ShortestDistanceRelaxer : IDistanceRelaxer
        {
            public double InitialDistance
            {
                get { return double.PositiveInfinity; }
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
