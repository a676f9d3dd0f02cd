/*
 * Base for views that hide the vertices and edges of a wrapped graph that fail caller-supplied
 * tests. Vertex members filter the wrapped graph's vertices on the fly through TestVertex, and the
 * protected TestEdge helpers let derived views apply the same rules to edges. Nothing is copied:
 * every query re-runs the predicates, so results follow the wrapped graph and the predicates as
 * they are at that moment.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Representations.Adaptors
{
   public abstract class FilteredAdaptorGraphBase<TGraph, TVertex, TEdge>
    : IVertexListGraph<TVertex, TEdge>
    where TGraph : IGraph<TVertex, TEdge>,
    IVertexListGraph<TVertex, TEdge>
    where TEdge : IEdge<TVertex>
    {
     private TGraph mVisitedGraph;
        private EdgePredicate<TVertex, TEdge> mEdgePredicate;
        private VertexPredicate<TVertex> mVertexPredicate;

        /// <summary>
        /// Either predicate may be null, which means that kind of element is never filtered out.
        /// </summary>
        protected FilteredAdaptorGraphBase(TGraph visitedGraph, VertexPredicate<TVertex> vertexPredicate, EdgePredicate<TVertex, TEdge> edgePredicate)
        {
            if (visitedGraph == null)
                throw new ArgumentNullException("visitedGraph");

            mVisitedGraph = visitedGraph;
            mVertexPredicate = vertexPredicate;
            mEdgePredicate = edgePredicate;
        }
       #region Extension
        public TGraph VisitedGraph
        {
            get { return mVisitedGraph; }
        }

        public EdgePredicate<TVertex, TEdge> EdgePredicate
        {
            get { return mEdgePredicate; }
        }

        public VertexPredicate<TVertex> VertexPredicate
        {
            get { return mVertexPredicate; }
        }
        #endregion

       

        #region IGraph<TVertex,TEdge> Members

        public bool IsDirected
        {
            get { return mVisitedGraph.IsDirected; }
        }

        public bool AllowSelfLoops
        {
            get { return mVisitedGraph.AllowSelfLoops; }
        }

        public bool AllowParallelEdges
        {
            get { return mVisitedGraph.AllowParallelEdges; }
        }

        public TVertex Source(TEdge e)
        {
            return mVisitedGraph.Source(e);
        }

        public TVertex Target(TEdge e)
        {
            return mVisitedGraph.Target(e);
        }

        public TVertex Opposite(TEdge e, TVertex v)
        {
            return GraphUtilities.Opposite(e, v);
        }

        #endregion

        #region IVertexListGraph<TVertex,TEdge> Members

        /// <summary>
        /// Counts by walking the filtered vertices, so each read costs a full pass; with 5 wrapped
        /// vertices of which the predicate accepts 3, the result is 3.
        /// </summary>
        public int VertexCount
        {
            get { 
                int count=0;
                foreach(TVertex v in Vertices) {
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Stops at the first vertex that passes, so it can return without a full pass.
        /// </summary>
        public bool IsVerticesEmpty
        {
            get { 
                foreach(TVertex v in Vertices) 
                    return false;
                return true;
            }
        }

        public IEnumerable<TVertex> Vertices
        {
            get { 
                foreach(TVertex v in mVisitedGraph.Vertices) {
                    if (TestVertex(v))
                        yield return v;
                }
            yield break;
            }
        }

        /// <summary>
        /// Checks membership in the wrapped graph first, so the predicate only ever sees vertices
        /// the wrapped graph holds.
        /// </summary>
        public bool ContainsVertex(TVertex v)
        {
            if (!mVisitedGraph.ContainsVertex(v))
                return false;
            return TestVertex(v);
        }

        #endregion

        #region Helpers
        protected bool TestVertex(TVertex v)
        {
            if (mVertexPredicate == null)
                return true;
            return mVertexPredicate(v);
        }

        /// <summary>
        /// An edge passes only if both of its ends pass the vertex predicate and it then passes the
        /// edge predicate; for an edge a–b with b rejected, the edge predicate is never called.
        /// </summary>
        protected bool TestEdge(TEdge e)
        {
            if (mVertexPredicate != null
                && (!mVertexPredicate(e.Vertex1)
                || !mVertexPredicate(e.Vertex2))) {
                return false;
            }

            return mEdgePredicate == null || mEdgePredicate(e);
        }

        /// <summary>
        /// Tests only the end opposite v, plus the edge predicate, and leaves v itself unchecked;
        /// the opposite end is found through the wrapped graph's Opposite.
        /// </summary>
        protected bool TestEdge(TEdge e, TVertex v)
        {
            if (mVertexPredicate != null) {
                TVertex w = mVisitedGraph.Opposite(e, v);
                if (!mVertexPredicate(w))
                    return false;
            }

            return mEdgePredicate == null || mEdgePredicate(e);
        }

        /// <summary>
        /// Ignores the vertex predicate entirely.
        /// </summary>
        protected bool TestEdgePredicate(TEdge e)
        {
            return mEdgePredicate == null || mEdgePredicate(e);
        }

        #endregion
    }
}
