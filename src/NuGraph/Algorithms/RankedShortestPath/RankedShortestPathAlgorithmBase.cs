using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Algorithms.Services;
using i2.Notebook.NuGraph.Algorithms.ShortestPath;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Paths;

namespace i2.Notebook.NuGraph.Algorithms.RankedShortestPath
{
    /// <summary>
    /// Base of the algorithms that list paths from the root vertex in order of weight. A run
    /// collects at most ShortestPathCount paths, or only those of the least weight when
    /// ShortestPathsOnly is set; each Compute starts a new list.
    /// </summary>
    public abstract class RankedShortestPathAlgorithmBase<TGraph, TVertex, TEdge> : RootedAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IBidirectionalAdjacencyListGraph<TVertex, TEdge>
        where TEdge : IEdge<TVertex>
    {
        private readonly IDistanceRelaxer mDistanceRelaxer;
        private readonly List<Path<TVertex, TEdge>> mComputedShortestPaths = new List<Path<TVertex, TEdge>>();
        private int mShortestPathCount = 3;
        private bool mShortestPathsOnly;

        protected RankedShortestPathAlgorithmBase(IComputationComponent host, TGraph visitedGraph, IDistanceRelaxer distanceRelaxer)
            : base(host, visitedGraph)
        {
            if (distanceRelaxer == null)
                throw new ArgumentNullException("distanceRelaxer");
            this.mDistanceRelaxer = distanceRelaxer;
        }

        public IDistanceRelaxer DistanceRelaxer
        {
            get { return this.mDistanceRelaxer; }
        }

        /// <summary>
        /// The most paths a run collects; 3 unless set.
        /// </summary>
        public int ShortestPathCount
        {
            get { return this.mShortestPathCount; }
            set { this.mShortestPathCount = value; }
        }

        /// <summary>
        /// When true, only the paths as light as the lightest one are collected.
        /// </summary>
        public bool ShortestPathsOnly
        {
            get { return this.mShortestPathsOnly; }
            set { this.mShortestPathsOnly = value; }
        }

        public int ComputedShortestPathCount
        {
            get { return this.mComputedShortestPaths.Count; }
        }

        /// <summary>
        /// The paths found by the last run, lightest first.
        /// </summary>
        public IEnumerable<Path<TVertex, TEdge>> ComputedShortestPaths
        {
            get { return this.mComputedShortestPaths; }
        }

        protected void AddComputedShortestPath(Path<TVertex, TEdge> path)
        {
            this.mComputedShortestPaths.Add(path);
        }

        protected override void Initialize()
        {
            this.mComputedShortestPaths.Clear();
        }
    }
}
