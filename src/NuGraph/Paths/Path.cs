/*
 * A path in a graph: a source vertex and a list of edges, each leaving the vertex the previous
 * one reached, so the vertices are found by walking the edges from the source. The path keeps its
 * target and the sum of its edge weights up to date as edges are added at the end or inserted at
 * the front. Without a weight function every edge weighs 1.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;
using i2.Notebook.NuGraph.Exceptions;

namespace i2.Notebook.NuGraph.Paths
{
    public class Path<TVertex, TEdge> where TEdge : IEdge<TVertex>
    {
        private double mWeight;
        private TVertex mSource;
        private TVertex mTarget;
        private readonly List<TEdge> mPathEdges;
        private readonly Func<TEdge, double> mEdgeWeightFunc;

        /// <summary>
        /// An empty path at v: source and target are v and the weight is 0.
        /// </summary>
        public Path(TVertex v, Func<TEdge, double> edgeWeightFunc)
        {
            this.mSource = v;
            this.mTarget = v;
            this.mPathEdges = new List<TEdge>();
            this.mEdgeWeightFunc = edgeWeightFunc;
        }

        public double Weight
        {
            get { return this.mWeight; }
        }

        public TVertex Source
        {
            get { return this.mSource; }
        }

        public TVertex Target
        {
            get { return this.mTarget; }
        }

        public int EdgeCount
        {
            get { return this.mPathEdges.Count; }
        }

        public IEnumerable<TEdge> Edges
        {
            get { return this.mPathEdges; }
        }

        public IEnumerable<TVertex> Vertices
        {
            get
            {
                yield return this.mSource;
                TVertex v = this.mSource;
                foreach (TEdge e in this.mPathEdges)
                {
                    v = GraphUtilities.Opposite(e, v);
                    yield return v;
                }
            }
        }

        /// <summary>
        /// Appends an edge leaving the target.
        /// </summary>
        public void Add(TEdge e)
        {
            this.mPathEdges.Add(e);
            this.mTarget = GraphUtilities.Opposite(e, this.mTarget);
            this.mWeight += this.GetEdgeWeight(e);
        }

        /// <summary>
        /// Appends the edges of a path that starts at this path's target.
        /// </summary>
        public void Add(Path<TVertex, TEdge> path)
        {
            foreach (TEdge e in path.Edges)
                this.Add(e);
        }

        /// <summary>
        /// Puts an edge reaching the source in front of the path.
        /// </summary>
        public void Insert(TEdge e)
        {
            this.mPathEdges.Insert(0, e);
            this.mSource = GraphUtilities.Opposite(e, this.mSource);
            this.mWeight += this.GetEdgeWeight(e);
        }

        /// <summary>
        /// Follows the map from the target and appends each edge, up to the first vertex without
        /// an entry.
        /// </summary>
        public void AddSuccessors(IDictionary<TVertex, TEdge> successors)
        {
            TEdge e;
            while (successors.TryGetValue(this.mTarget, out e))
                this.Add(e);
        }

        /// <summary>
        /// Follows the map from the source and inserts each edge, up to the first vertex without an
        /// entry, so the path grows backwards.
        /// </summary>
        public void InsertPredecessors(IDictionary<TVertex, TEdge> predecessors)
        {
            TEdge e;
            while (predecessors.TryGetValue(this.mSource, out e))
                this.Insert(e);
        }

        /// <summary>
        /// The position of the first occurrence of v, counting the source as 0, or -1.
        /// </summary>
        public int IndexOf(TVertex v)
        {
            int index = -1;
            foreach (TVertex vp in this.Vertices)
            {
                index++;
                if (vp.Equals(v))
                    return index;
            }
            return -1;
        }

        /// <summary>
        /// Splits the path at the first occurrence of v into new paths: Item1 runs from the source
        /// to v, Item2 from v to the target.
        /// </summary>
        public Tuple<Path<TVertex, TEdge>, Path<TVertex, TEdge>> Split(TVertex v)
        {
            int index = this.IndexOf(v);
            if (index == -1)
                throw new VertexNotFoundException("Split vertex is not on path.");
            Path<TVertex, TEdge> leftPath = new Path<TVertex, TEdge>(this.mSource, this.mEdgeWeightFunc);
            for (int i = 0; i < index; i++)
                leftPath.Add(this.mPathEdges[i]);
            Path<TVertex, TEdge> rightPath = new Path<TVertex, TEdge>(v, this.mEdgeWeightFunc);
            for (int i = index; i < this.mPathEdges.Count; i++)
                rightPath.Add(this.mPathEdges[i]);
            return Tuple.Create(leftPath, rightPath);
        }

        private double GetEdgeWeight(TEdge edge)
        {
            if (this.mEdgeWeightFunc != null)
                return this.mEdgeWeightFunc(edge);
            return 1;
        }
    }
}
