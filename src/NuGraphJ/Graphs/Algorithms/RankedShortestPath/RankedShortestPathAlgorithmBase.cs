/*
 * Base for algorithms that list the shortest paths from a root vertex in order of length. It holds
 * the distance relaxer, how many paths are wanted, whether only paths as short as the first count,
 * and the paths found by the last computation.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Algorithms.ShortestPath;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Paths;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.RankedShortestPath
{
    public abstract class RankedShortestPathAlgorithmBase<TGraph, TVertex, TEdge> :
        RootedAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly IDistanceRelaxer distanceRelaxer;
        private int shortestPathCount = 3;
        private bool shortestPathsOnly;
        private List<Path<TVertex, TEdge>> computedShortestPaths = new List<Path<TVertex, TEdge>>();

        protected RankedShortestPathAlgorithmBase(TGraph visitedGraph, IDistanceRelaxer distanceRelaxer,
                                                  NgCancellationToken cancelToken)
            : base(visitedGraph, cancelToken)
        {
            if (distanceRelaxer == null)
                throw new ArgumentNullException("distanceRelaxer");
            this.distanceRelaxer = distanceRelaxer;
        }

        public IDistanceRelaxer DistanceRelaxer
        {
            get { return distanceRelaxer; }
        }

        /// <summary>
        /// The most paths a computation returns; 3 unless set.
        /// </summary>
        public int ShortestPathCount
        {
            get { return shortestPathCount; }
            set { shortestPathCount = value; }
        }

        /// <summary>
        /// When set, only paths exactly as short as the first one found are returned.
        /// </summary>
        public bool ShortestPathsOnly
        {
            get { return shortestPathsOnly; }
            set { shortestPathsOnly = value; }
        }

        public int ComputedShortestPathCount
        {
            get { return computedShortestPaths.Count; }
        }

        /// <summary>
        /// The paths found by the last computation, shortest first.
        /// </summary>
        public IEnumerable<Path<TVertex, TEdge>> ComputedShortestPaths
        {
            get { return computedShortestPaths; }
        }

        protected void AddComputedShortestPath(Path<TVertex, TEdge> path)
        {
            computedShortestPaths.Add(path);
        }

        protected override void Initialize()
        {
            base.Initialize();
            computedShortestPaths = new List<Path<TVertex, TEdge>>();
        }
    }
}
