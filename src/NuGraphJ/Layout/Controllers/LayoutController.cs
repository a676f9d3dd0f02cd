/*
 * Base for layout controllers that run layout algorithms on a graph and a shared layout. It keeps
 * the vertex comparer, the optional vertex and edge selections and the vertical inversion flag
 * that the subclasses read in their InternalCompute. It also offers helpers that split a selection
 * by component index using a vertex-to-component map.
 */
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Layout.Algorithms;
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Layout.Controllers
{
    public abstract class 
      LayoutController<TGraph, TVertex, TEdge> : 
      LayoutAlgorithmBase<TGraph, TVertex, TEdge>
        where TGraph : IVertexListGraph<TVertex, TEdge>, IEdgeListGraph<TVertex, TEdge>
        where TVertex : class
        where TEdge : IEdge<TVertex>
    {
        /// <summary>
        /// The caller's lists are stored as given, not copied, and may be null.
        /// </summary>
        private readonly List<TVertex> mSelectedVertices;
        private readonly List<TEdge> mSelectedEdges;

        private readonly IComparer<TVertex> mVertexComparer;
        /// <summary>
        /// False by default. Callers set it before computing, and the subclasses flip the y axis
        /// when it is true.
        /// </summary>
        private bool mVerticalInversionRequired;


        public IComparer<TVertex> VertexComparer
        {
            get
            {
                return this.mVertexComparer;
            }
        }
        public List<TVertex> SelectedVertices
        {
            get
            {
                return this.mSelectedVertices;
            }
        }
        public List<TEdge> SelectedEdges
        {
            get
            {
                return this.mSelectedEdges;
            }
        }
        public bool VerticalInversionRequired
        {
            get
            {
                return this.mVerticalInversionRequired;
            }
            set
            {
                this.mVerticalInversionRequired = value;
            }
        }


        public LayoutController(
            TGraph visitedGraph,
            Layout<TVertex, TEdge> visitedLayout,
            IComparer<TVertex> vertexComparer,
            List<TVertex> selectedVertices,
            List<TEdge> selectedEdges,
            NgCancellationToken cancelToken
            )
            : base(visitedGraph, visitedLayout, cancelToken)
        {
            this.mVertexComparer = vertexComparer;
            this.mSelectedVertices = selectedVertices;
            this.mSelectedEdges = selectedEdges;

            // Set the default.
            this.mVerticalInversionRequired = false;
        }

        /// <summary>
        /// Returns the selected vertices whose component index equals compIndex, keeping selection
        /// order, or an empty list when there is no selection. Every selected vertex must be a key
        /// of componentMap, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        protected List<TVertex> GetComponentVertexSelection(int compIndex, Dictionary<TVertex, int> componentMap)
        {
            List<TVertex> _List = new List<TVertex>();
            if (this.SelectedVertices != null)
            {
                int _ComponentIndex;
                foreach (TVertex _Vertex in this.SelectedVertices)
                {
                    _ComponentIndex = componentMap[_Vertex];
                    if (_ComponentIndex == compIndex)
                    {
                        _List.Add(_Vertex);
                    }
                }
            }
            return _List;
        }
        protected List<TEdge> GetComponentEdgeSelection(int compIndex, Dictionary<TVertex, int> componentMap)
        {
            List<TEdge> _List = new List<TEdge>();
            if (this.SelectedEdges != null)
            {
                TVertex _Vertex;
                int _ComponentIndex;
                foreach (TEdge _Edge in this.SelectedEdges)
                {
                    // An edge is assigned to the component of its Vertex1 alone. With a
                    // connected-component map both ends share that index, so Vertex2 is not
                    // checked.
                    _Vertex = _Edge.Vertex1;
                    _ComponentIndex = componentMap[_Vertex];
                    if (_ComponentIndex == compIndex)
                    {
                        _List.Add(_Edge);
                    }
                }
            }
            return _List;
        }
    }
}
