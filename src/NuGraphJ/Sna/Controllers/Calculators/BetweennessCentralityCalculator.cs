/*
 * Runs betweenness centrality on each component in ComponentList and then normalizes the combined
 * result over the whole visited graph. Every per-component run gets the same two caller-supplied
 * dictionaries, so the results for all components end up in one place. The DistanceScaling,
 * BoundedDistance and MaxDistance options are copied onto each component's algorithm before it
 * runs. Normalization is applied once, only after every component has finished.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Sna.Centrality;

namespace i2.Notebook.NuGraphJ.Sna.Controllers.Calculators
{
    /// <summary>
    /// Class for betweenness centrality calculation.
    /// </summary>
    public class BetweennessCentralityCalculator<TGraph, TComp, TVertex, TEdge> : 
        CalculatorBase<TGraph, TComp, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TComp : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>, IAdjacencyListGraph<TVertex, TEdge>
        where TVertex : class, INgIdentifiable
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// Supplied by the caller and filled in place rather than created here, so the caller reads
        /// the results from its own dictionary objects.
        /// </summary>
        private Dictionary<TVertex, double> mVertexBetweenness;
        /// <summary>
        /// May be null; normalization then skips edges.
        /// </summary>
        private Dictionary<TEdge, double> mEdgeBetweenness;
        private CentralityNormalization mNormalization;
        private bool mDistanceScaling;
        private bool mBoundedDistance;
        private double mMaxDistance;

        /// <summary>
        /// Vertex betweenness dictionary.
        /// </summary>
        public Dictionary<TVertex, double> VertexBetweenness
        {
            get { return mVertexBetweenness; }
        }

        /// <summary>
        /// Edge betweenness dictionary.
        /// </summary>
        public Dictionary<TEdge, double> EdgeBetweenness
        {
            get { return mEdgeBetweenness; }
        }

        public CentralityNormalization Normalization
        {
            get { return mNormalization ; }
			set { mNormalization = value ; }
        }

        public bool DistanceScaling
        {	
			get { return mDistanceScaling ;}
			set { mDistanceScaling = value;}
        }

        public bool BoundedDistance
        {
			get { return mBoundedDistance;}
			set { mBoundedDistance = value;}
		}

        public double MaxDistance
        {	
			get { return mMaxDistance;}
			set { mMaxDistance = value;}
    	}

        /// <summary>
        /// Creates a new instance of betweenness centrality calculator.
        /// </summary>
        /// <param name="visitedGraph">graph to be analyzed.</param>
        /// <param name="componentList">list of components.</param>
        /// <param name="vertexBetweenness">out - vertex betweenness dictionary.</param>
        /// <param name="edgeBetweenness">out - edge betweenness dictionary.</param>
        /// <param name="edgeLength">edge length function.</param>
        /// <param name="edgeWeight">edge weight function.</param>
        /// <param name="cancelToken">cancel token used to cancel operation.</param>
        public BetweennessCentralityCalculator( TGraph visitedGraph,
			IList<TComp> componentList,
			Dictionary<TVertex, double> vertexBetweenness,
			Dictionary<TEdge, double> edgeBetweenness,
			Func<TEdge, double> edgeLength,
			Func<TEdge, double> edgeWeight,
			NgCancellationToken cancelToken)
            : base(visitedGraph, componentList, edgeLength, edgeWeight, cancelToken)
        {
			mVertexBetweenness = vertexBetweenness;
			mEdgeBetweenness = edgeBetweenness;
			// Defaults are no normalization, no distance scaling and no distance bound;
			// MaxDistance is double.MaxValue, so nothing is cut off.
			mNormalization = CentralityNormalization.None;
			mDistanceScaling = false;
			mBoundedDistance = false;
			mMaxDistance = double.MaxValue;
		}

		protected override void InternalCompute()
		{
			ThrowIfCancellationRequested();
			// Cancellation is checked between components, so a long run can stop after any
			// component.
			foreach (TComp comp in ComponentList)
			{
				this.ComputeBetweennessCentrality(comp);
				this.ThrowIfCancellationRequested();
			}
			// Runs only after all components are done, so Maximum and Sum scale against values
			// from the whole graph rather than from one component.
			NormalizeBetweennessCentrality();
		}

		/// <summary>
		/// Virtual so that BlockBetweennessCentralityCalculator can swap in its own per-component
		/// algorithm while reusing the loop and normalization.
		/// </summary>
		protected virtual void ComputeBetweennessCentrality(TComp comp)
		{
			BetweennessCentralityAlgorithm<TComp, TVertex, TEdge> alg;
			alg = new BetweennessCentralityAlgorithm<TComp, TVertex, TEdge>(comp, 
				mVertexBetweenness, mEdgeBetweenness,
				this.EdgeLength,
				this.EdgeWeight, this.GetCancellationToken());
			// Option values are read here for each component, so they must be set before Compute
			// is called.
			alg.DistanceScaling = DistanceScaling;
			alg.BoundedDistance = BoundedDistance;
			alg.MaxDistance = MaxDistance;
			alg.Compute();
			this.ThrowIfCancellationRequested();
		}

        private void NormalizeBetweennessCentrality()
        {
			// Normalization iterates the full visited graph's vertices and edges, not a single
			// component's.
			TGraph graph = VisitedGraph;
			if (Normalization == CentralityNormalization.Sum)
			{
				SnaUtilities.NormalizeToSum(mVertexBetweenness, graph.Vertices);
			}
			else if (Normalization == CentralityNormalization.Maximum)
			{
				SnaUtilities.NormalizeToMaximum(mVertexBetweenness, graph.Vertices);
			}
			else if (Normalization == CentralityNormalization.Standard)
			{
				double vCount = graph.VertexCount;
				// The number of pairs of other vertices a vertex can lie between, for example 5
				// vertices gives 4 × 3 / 2 = 6.
				double maxVStraMean = (vCount - 1.0) * (vCount - 2.0) / 2.0;
				SnaUtilities.NormalizeToValue(mVertexBetweenness, graph.Vertices, maxVStraMean);
			}
			// Edge normalization is skipped when no edge dictionary was supplied.
			if (mEdgeBetweenness != null)
			{
				if (Normalization == CentralityNormalization.Sum)
				{
					SnaUtilities.NormalizeToSum(mEdgeBetweenness, graph.Edges);
				}
				else if (Normalization == CentralityNormalization.Maximum)
				{
					SnaUtilities.NormalizeToMaximum(mEdgeBetweenness, graph.Edges);
				}
				else if (Normalization == CentralityNormalization.Standard)
				{
					double vCount = graph.VertexCount;
					// All vertex pairs are counted here, because an edge can lie on the path
					// between its own endpoints; for example 5 vertices gives 5 × 4 / 2 = 10.
					double maxVStraMean = vCount * (vCount - 1.0) / 2.0;
					SnaUtilities.NormalizeToValue(mEdgeBetweenness, graph.Edges, maxVStraMean);
				}
			}
		}
    }
}
