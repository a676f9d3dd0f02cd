/*
 * Lays out a graph in up to three passes over the same Layout. The first pass is an optional
 * ClassicPeacockLayoutAlgorithm run in classic mode. The second is a conjugate-gradient force
 * simulation that sizes items by RadiusHK, and the third is a second simulation that sizes them by
 * rectangular or ellipsoidal boundaries. InternalCompute clears edge paths, runs the passes in
 * that order and then spreads edge labels along their longest segment. The nested XSimulator is
 * built once, after the classic pass, from the vertex geometry that pass left; it turns each
 * vertex into a ForceItem, adds one vertex–vertex repulsion and one spring per edge, and both
 * solver passes move those same items.
 */
using System;
using System.Collections.Generic;

using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;
using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected
    {
    /// <summary>
    /// A force directed layout algorithm which attempts to find a compact, visually efficient
    /// layout of a graph with labeled vertices and edges.
    /// </summary>
    public sealed class CompactPeacockLayoutAlgorithm< TGraph, TVertex, TEdge > : LayoutAlgorithmBase< TGraph, TVertex, TEdge >
        where TGraph : IVertexListGraph< TVertex, TEdge >, IEdgeListGraph< TVertex, TEdge >
        where TEdge : IEdge< TVertex >
        {
        #region Public fields
        /// <summary>
        /// The target length of the edges in the layout.
        /// </summary>
        public double TargetLength
            {
            // Defaults to 80 and is read only when Compute runs: it goes to the classic pass and
            // to the simulator, which also derives its force cap from it (10 × 80 = 800).
            get { return mTargetLength; }
            set { mTargetLength = value; }
            }

        /// <summary>
        /// Returns whether a vertex is kept from being repositioned by the algorithm.
        /// </summary>
        /// <param name="v">The vertex to query</param>
        /// <returns>True if the vertex is fixed</returns>
        public bool GetFixedVertex( TVertex v )
            {
            // The map is filled when the algorithm is constructed, so a vertex added to the graph
            // later and never passed to SetFixedVertex makes the Dictionary indexer throw
            // KeyNotFoundException.
            return ( mFixedVertex[ v ] );
            }

        /// <summary>
        /// Stops a vertex from being repositioned by the algorithm.
        /// </summary>
        /// <param name="v">The vertex to fix</param>
        /// <param name="fixedVertex">Set to true to fix the vertex</param>
        public void SetFixedVertex( TVertex v, bool fixedVertex )
            {
            // Must be called before Compute; the simulator reads each vertex's flag once, when it
            // is built, and the classic pass receives every entry of the map.
            mFixedVertex[ v ] = fixedVertex;
            }

        /// <summary>
        /// Performs preliminary layout before phase 1 if set to true
        /// </summary>
        public bool RunPhase0
            {
            // Defaults to true; when false, the force passes start from whatever centres the
            // layout already holds.
            get { return (mRunPhase0); }
            set { mRunPhase0 = value; }
            }

        /// <summary>
        /// Performs force directed layout minimizing overlay dependent on labels if true
        /// </summary>
        public bool RunPhase1
            {
            // Defaults to true; in this pass springs and repulsions add the items' RadiusHK to the
            // target length.
            get { return (mRunPhase1); }
            set { mRunPhase1 = value; }
            }

        /// <summary>
        /// Performs force directed layout using the item boundaries if true
        /// </summary>
        public bool RunPhase2
            {
            // Defaults to false; when phase 1 also runs, phase 2 continues from the item positions
            // phase 1 reached, because both use one simulator.
            get { return (mRunPhase2); }
            set { mRunPhase2 = value; }
            }

        /// <summary>
        /// Activates a repulsing force to move vertices away from the edges
        /// </summary>
        public bool VertexEdgeRepulsion
            {
            // Defaults to false and has an effect only when phase 2 runs, since the edge repulsion
            // force is added only there.
            get { return (mVertexEdgeRepulsion); }
            set { mVertexEdgeRepulsion = value; }
            }

        /// <summary>
        /// The shape of the force boundary is ellipsoid if true and rectangular if false
        /// </summary>
        public bool EllipsoidalBoundaries
            {
            // Defaults to false; it selects the radius function that phase 2 uses for springs,
            // vertex repulsion and edge repulsion alike.
            get { return (mEllipsoidalBoundaries); }
            set { mEllipsoidalBoundaries = value; }
            }

        /// <summary>
        /// If set to true, a Barnes-Hut tree is used to speed up the repulsion calculation
        /// </summary>
        public bool UseBarnesHut
            {
            // Defaults to true; when false, repulsion is summed directly over pairs of items
            // instead of through NBodyForce2D cells.
            get { return mUseBarnesHut; }
            set { mUseBarnesHut = value; }
            }

        /// <summary>
        /// Sets the bucketing constant for the Barnes-Hut algorithm
        /// </summary>
        public double BarnesHutTheta
            {
            // Defaults to 0.7 and is passed to NBodyForce2D only when UseBarnesHut is true.
            get { return mBarnesHutTheta; }
            set { mBarnesHutTheta = value; }
            }
        #endregion Public Fields

        #region Constructors and Destructors

        /// <summary>
        /// <para>Constructs a CompactPeacockLayoutAlgorithm</para>
        /// </summary>
        /// <exception cref='ArgumentNullException'><para>
        /// An <see cref="ArgumentNullException"/> is thrown if_
        /// <li><paramref name='visitedGraph'/> is <see langword="null"/>.</li>
        /// <li><paramref name='visitedLayout'/> is <see langword="null"/>.</li>
        /// </para></exception>
        public CompactPeacockLayoutAlgorithm( TGraph visitedGraph, Layout< TVertex, TEdge > visitedLayout ) : this( visitedGraph, visitedLayout, NgCancellationToken.None )
            {
            }

        /// <summary>
        /// <para>Constructs a CompactPeacockLayoutAlgorithm</para>
        /// </summary>
        /// <exception cref='ArgumentNullException'><para>
        /// An <see cref="ArgumentNullException"/> is thrown if_
        /// <li><paramref name='visitedGraph'/> is <see langword="null"/>.</li>
        /// <li><paramref name='visitedLayout'/> is <see langword="null"/>.</li>
        /// </para></exception>
        public CompactPeacockLayoutAlgorithm( TGraph visitedGraph, Layout< TVertex, TEdge > visitedLayout, NgCancellationToken cancelToken ) : base( visitedGraph, visitedLayout, cancelToken )
            {
            mTargetLength = 80;
            mFixedVertex = new Dictionary< TVertex, bool >( );

            TGraph graph = VisitedGraph;

            // Every vertex present now gets an explicit false entry, because the simulator indexes
            // the map directly for each graph vertex.
            foreach ( TVertex v in graph.Vertices )
                {
                mFixedVertex[ v ] = false;
                }

            mRunPhase0 = true;
            mRunPhase1 = true;
            mRunPhase2 = false;
            mVertexEdgeRepulsion = false;
            mEllipsoidalBoundaries = false;
            mUseBarnesHut = true;
            mBarnesHutTheta = 0.7;
            }
        #endregion Constructors and Destructors

        /// <summary>
        /// Runs the layout algorithm. Do not call this method directly; but call it through the <see
        /// cref="IAlgorithm.Compute"/> method.
        /// </summary>
        protected override void InternalCompute( )
            {
            // The steps keep a fixed order: clear edge paths, classic pass, force passes, and then
            // label placement, which works on the edges as they stand after the vertices have
            // moved.
            VisitedLayout.ClearEdgePaths( VisitedGraph.Edges );
            DoPreconditionLayout( );
            DoForceDirectedLayout( );
            VisitedLayout.DistributeLabelsOnLongestSegment( VisitedGraph.Edges );
            }

        private void DoPreconditionLayout( )
            {
            if ( !( mRunPhase0 ) )
                return;

            // The classic algorithm writes into the same VisitedLayout and shares this algorithm's
            // cancellation token, so the force passes below start from its result.
            ClassicPeacockLayoutAlgorithm< TGraph, TVertex, TEdge > classicPeacock = new ClassicPeacockLayoutAlgorithm< TGraph, TVertex, TEdge >( VisitedGraph, VisitedLayout, GetCancellationToken( ) );

            classicPeacock.TargetLength = TargetLength;
            classicPeacock.ClassicMode = true;

            // Each fixed flag is handed over one by one, so the classic pass receives the same
            // fixed flags as the force passes.
            foreach ( KeyValuePair< TVertex, bool > fixedItem in mFixedVertex )
                {
                classicPeacock.SetFixedVertex( fixedItem.Key, fixedItem.Value );
                }

            classicPeacock.Compute( );
            }

        private void DoForceDirectedLayout( )
            {
            // When neither force phase is enabled, the simulator is never built.
            if ( !( RunPhase1 || RunPhase2 ) )
                return;

            // Built here, after phase 0, so each ForceItem starts at the vertex centre the classic
            // pass produced.
            XSimulator simulator = new XSimulator( VisitedGraph, VisitedLayout, mFixedVertex, mTargetLength, mUseBarnesHut, mBarnesHutTheta );
            DoForceDirectedPhase1( simulator );
            DoForceDirectedPhase2( simulator );
            }

        private void DoForceDirectedPhase1( XSimulator simulator )
            {
            if ( !RunPhase1 )
                return;
                
            // A fresh solver drives the simulator while it is still in Phase1 mode, the mode
            // XSimulator starts in, so springs and repulsions add RadiusHK values to the target
            // length.
            ForceDirectedSolver solver = new ConjugateGradientsSolver( simulator, 0.5, 0.2, 200 );

            // Loops until the solver reports convergence and checks for cancellation after each
            // step; item positions reach the layout only through UpdateLayout after the loop.
            while ( !solver.Converged )
                {
                solver.ImproveSolution( );
                ThrowIfCancellationRequested();
                }

            // Writes the item centres back to VisitedLayout; phase 2 keeps working on the items
            // themselves, not on the layout.
            simulator.UpdateLayout( ); 
            }

	    private void DoForceDirectedPhase2( XSimulator simulator )
            {
            if ( !RunPhase2 )
                return;
                
            // Switching the mode makes springs and repulsions use boundary radii from
            // GetItemRadius; BoundaryType is set at the same point because GetItemRadius reads it
            // on every call.
            simulator.ForceMode = XForceMode.Phase2;
            simulator.BoundaryType = ( EllipsoidalBoundaries ) ? ( XBoundaryType.Ellipsoidal ) : ( XBoundaryType.Rectangular );
	        XVertexEdgeRepulsion vertexEdgeRepulsion;

            // The edge repulsion is added for phase 2 only and remains on the simulator
            // afterwards.
            if ( VertexEdgeRepulsion )
                {
                vertexEdgeRepulsion = new XVertexEdgeRepulsion( simulator );
                simulator.AddForce( vertexEdgeRepulsion ); 
                }

            // A new solver over the same simulator, so the items start where phase 1 left them.
            ForceDirectedSolver solver = new ConjugateGradientsSolver( simulator, 50 );

            while ( !solver.Converged )
                {
                solver.ImproveSolution( );
                ThrowIfCancellationRequested();
                }

            simulator.UpdateLayout( );
	        }

        #region Variables
        private double mTargetLength;
        /// <summary>
        /// Shared by reference: XSimulator stores this same dictionary object.
        /// </summary>
        private Dictionary< TVertex, bool > mFixedVertex;
        private bool mRunPhase0;
        private bool mRunPhase1;
        private bool mRunPhase2;
        private bool mVertexEdgeRepulsion;
        private bool mEllipsoidalBoundaries;
        private bool mUseBarnesHut;
        private double mBarnesHutTheta;
        #endregion Variables

        #region Nested Classes
        /// <summary>
        /// Holds one ForceItem per vertex and one spring per edge, together with the mode, boundary
        /// type and force cap that the nested forces read on every evaluation through the simulator
        /// reference they were built with.
        /// </summary>
        private sealed class XSimulator : ForceSimulator
            {
            #region Public Properties
            public TGraph VisitedGraph
                {
                get { return mVisitedGraph; }
                }

            public Layout< TVertex, TEdge > Layout
                {
                get { return mLayout; }
                }

            public Dictionary< TVertex, bool > FixedVertex
                {
                get { return ( mFixedVertex ); }
                }

            public Dictionary< TVertex, ForceItem > VertexItems
                {
                get { return ( mVertexItems ); }
                }

            public Dictionary< TEdge, XSpringAttraction > EdgeSprings
                {
                get { return ( mEdgeSprings ); }
                }

            /// <summary>
            /// Bound used by the repulsions: the vertex–vertex factor is clipped to ForceCap /
            /// dist, and the edge repulsion magnitude to ForceCap.
            /// </summary>
            public double ForceCap
                {
                get { return ( mForceCap ); }
                set { mForceCap = value; }
                }

            public XForceMode ForceMode
                {
                get { return ( mForceMode ); }
                set { mForceMode = value; }
                }

            public XBoundaryType BoundaryType
                {
                get { return ( mBoundaryType ); }
                set { mBoundaryType = value; }
                }

            public bool BarnesHutRepulsions
                {
                get { return ( mBarnesHutRepulsions ); }
                }

            public double BarnesHutTheta
                {
                get { return ( mBarnesHutTheta ); }
                }
            #endregion Public Properties

            public XSimulator( TGraph visitedGraph, Layout< TVertex, TEdge > layout, Dictionary< TVertex, bool > fixedVertex, double targetLength, bool useBarnesHut, double theta ) : base( targetLength )
                {
                mVisitedGraph = visitedGraph;
                mLayout = layout;
                mFixedVertex = fixedVertex;

                mVertexItems = new Dictionary< TVertex, ForceItem >( );

                // Scratch arrays reused for every vertex; all four entries are overwritten before
                // each CreateItem call.
                double[] location = new double[ 2 ];
                double[] size = new double[ 2 ];

                foreach ( TVertex v in mVisitedGraph.Vertices )
                    {
                    VertexGeometry vertexGeom = mLayout.Geometry( v );
                    location[ 0 ] = vertexGeom.CenterX;
                    location[ 1 ] = vertexGeom.CenterY;
                    size[ 0 ] = vertexGeom.Width;
                    size[ 1 ] = vertexGeom.Height;
                    // Every graph vertex must have an entry in the fixed map, or this lookup
                    // throws.
                    bool isFixed = mFixedVertex[ v ];
                    ForceItem item = CreateItem( location, size, isFixed );
                    mVertexItems[ v ] = item;
                    }

                // Set before the repulsion is created, because the XVertexVertexRepulsion
                // constructor reads BarnesHutRepulsions and BarnesHutTheta.
                mBarnesHutRepulsions = useBarnesHut;
                mBarnesHutTheta = theta;

                // Added after all vertex items exist, so this single force instance acts on every
                // item.
                XVertexVertexRepulsion vertexVertexRepulsion = new XVertexVertexRepulsion( this );
                AddForce( vertexVertexRepulsion );

                mEdgeSprings = new Dictionary< TEdge, XSpringAttraction >( );

                // Endpoints are looked up in mVertexItems, so both ends of every edge must be
                // graph vertices; parallel edges each get their own spring.
                foreach ( TEdge e in mVisitedGraph.Edges )
                    {
                    TVertex w = e.Vertex1;
                    ForceItem item1 = mVertexItems[ w ];
                    TVertex x = e.Vertex2;
                    ForceItem item2 = mVertexItems[ x ];
                    XSpringAttraction spring = new XSpringAttraction( this, item1, item2 );
                    AddSpring( spring );
                    mEdgeSprings[ e ] = spring;
                    }

                // With the default TargetLength of 80 the cap is 800.
                mForceCap = 10 * targetLength;
                // Starts in Phase1 mode with rectangular boundaries; the outer algorithm switches
                // both settings for phase 2.
                mForceMode = XForceMode.Phase1;
                mBoundaryType = XBoundaryType.Rectangular;
                }

            /// <summary>
            /// Copies each item's two coordinates back to its vertex centre; vertex sizes are not
            /// written back.
            /// </summary>
            public void UpdateLayout( )
                {
                foreach ( KeyValuePair< TVertex, ForceItem > entry in mVertexItems )
                    {
                    TVertex v = entry.Key;
                    ForceItem item = entry.Value;
                    mLayout.SetCenter( v, item.Location[ 0 ], item.Location[ 1 ] );
                    }
                }

            /// <summary>
            /// Passes the item's centre, its size and the other point to the rectangular or
            /// ellipsoidal radius in ForceUtilities; BoundaryType is read on every call, so
            /// changing it takes effect on the next force evaluation.
            /// </summary>
            public double GetItemRadius( ForceItem item, double[] coords )
                {
                double result = ( BoundaryType == XBoundaryType.Rectangular ) ? ( ForceUtilities.RectangularRadius( item.Location, item.Size, coords ) ) : ( ForceUtilities.EllipsoidalRadius( item.Location, item.Size, coords ) );
                return ( result );
                }

            /// <summary>
            /// Makes the same choice for a Barnes-Hut cell, using its centre of mass com and its
            /// size; there is one overload per cell type.
            /// </summary>
            public double GetCellRadius ( NBodyForceCell cell, double[] coords )
                {
                double result = ( BoundaryType == XBoundaryType.Rectangular ) ? ( ForceUtilities.RectangularRadius( cell.com, cell.size, coords ) ) : ( ForceUtilities.EllipsoidalRadius( cell.com, cell.size, coords ) );
                return ( result );
                }
            
            public double GetCellRadius ( NBodyForceCell2D cell, double[] coords )
                {
                double result = ( BoundaryType == XBoundaryType.Rectangular ) ? ( ForceUtilities.RectangularRadius( cell.com, cell.size, coords ) ) : ( ForceUtilities.EllipsoidalRadius( cell.com, cell.size, coords ) );
                return ( result );
                }

            #region Variables
            private TGraph mVisitedGraph;
            private Layout< TVertex, TEdge > mLayout;
            private Dictionary< TVertex, bool > mFixedVertex;
            private Dictionary< TVertex, ForceItem > mVertexItems;
            private Dictionary< TEdge, XSpringAttraction > mEdgeSprings;
            private double mForceCap;
            private XForceMode mForceMode;
            private XBoundaryType mBoundaryType;
            private bool mBarnesHutRepulsions;
            private double mBarnesHutTheta;
            #endregion Variables
            }

        /// <summary>
        /// Acts on the two endpoint items of one edge along the line between them, scaling each
        /// side by the other item's mass.
        /// </summary>
        private class XSpringAttraction : Spring
            {
            #region Public Members
            public override void GetForce( )
                {
                ForceItem item1 = Item1;
                ForceItem item2 = Item2;
                double factor = SpringAttractionFactor( item1, item2 );
                double amount = factor * item2.Mass;
                double amt2 = factor * item1.Mass;
                int dimension = item1.Dimensions;

                // When the factor is positive, each item is pulled toward the other. Example:
                // factor 2, both masses 1, item1 at (0,0) and item2 at (200,0) give item1 a force
                // of (400,0) and item2 a force of (−400,0).
                for ( int d = 0; d < dimension; ++d )
                    {
                    double dist = ( item2.Location[ d ] - item1.Location[ d ] );
                    item1.Force[ d ] += amount * dist;
                    item2.Force[ d ] -= amt2 * dist;
                    }
                }

            public double TargetLength
                {
                get { return ( mForceSimulator.TargetLength ); }
                }
            #endregion Members

            #region Constructors and Destructors
            public XSpringAttraction( XSimulator fsim, ForceItem item1, ForceItem item2 ) : base( item1, item2 )
                {
                mForceSimulator = fsim;
                }
            #endregion Constructors and Destructors

            private double SpringAttractionFactor( ForceItem item1, ForceItem item2 )
                {
                double item1Radius = 0;
                double item2Radius = 0;

                // In Phase1 the radii are the fixed RadiusHK values; in Phase2 each boundary
                // radius is measured against the other item's centre.
                if ( mForceSimulator.ForceMode == XForceMode.Phase1 )
                    {
                    item1Radius = item1.RadiusHK;
                    item2Radius = item2.RadiusHK;
                    }
                else
                    {
                    item1Radius = mForceSimulator.GetItemRadius( item1, item2.Location );
                    item2Radius = mForceSimulator.GetItemRadius( item2, item1.Location );
                    }

                double radius = item1Radius + item2Radius;
                double targetLength = TargetLength;
                double dist = ForceUtilities.VecDist( item1.Location, item2.Location );
                // Phase1: dist / (target + radii), for example 200 / (80 + 10 + 10) = 2. Phase2:
                // (dist − radii) / target, for example (200 − 20) / 80 = 2.25. In Phase2 the
                // factor turns negative when dist is smaller than the summed radii, so the spring
                // pushes the items apart.
                double fac = ( mForceSimulator.ForceMode == XForceMode.Phase1 ) ? ( dist / ( targetLength + radius ) ) : ( ( dist - radius ) / targetLength );

                return ( fac );
                }

            private XSimulator mForceSimulator;
            }

        /// <summary>
        /// Repels pairs of vertex items, either directly or through a Barnes-Hut tree of cells. The
        /// push scales with the square of (target + radii) / dist inside that distance and with its
        /// cube beyond it.
        /// </summary>
        private class XVertexVertexRepulsion : Force
            {
            #region Public Members
            /// <summary>
            /// Only the tree needs preparing before a step; the direct path needs no setup.
            /// </summary>
            public override void Init( )
                {
                if ( mBarnesHutCalculator != null )
                    {
                    if ( !( mUseForceCache ) || mCacheCounter == 0 )
                        mBarnesHutCalculator.Init( );
                    }
                }

            public override void GetForce( ForceItem item1 )
                {
                if ( mBarnesHutCalculator != null )
                    {
                    if ( !( mUseForceCache ) )
                        {
                        mBarnesHutCalculator.GetForce( item1 );
                        return;
                        }

                    int dimension = mForceSimulator.Dimensions;
                    double[] cachedForce = mForceCache[ item1 ];

                    if ( mCacheCounter == 0 )
                        {
                        // The force is saved before the tree call and subtracted after it, so the
                        // cache holds only this repulsion's share, not the forces already summed
                        // into item1.Force.
                        for ( int d = 0; d < dimension; ++d )
                            cachedForce[ d ] = item1.Force[ d ];

                        mBarnesHutCalculator.GetForce( item1 );

                        for ( int d = 0; d < dimension; ++d )
                            cachedForce[ d ] = item1.Force[ d ] - cachedForce[ d ];

                        mCacheCounter = mCacheFrequency;
                        }
                    else
                        {
                        for ( int d = 0; d < dimension; ++d )
                            item1.Force[ d ] += cachedForce[ d ];

                        --mCacheCounter;
                        }
                    }
                else
                    {
                    int n = item1.Dimensions;
                    double[] deltas = new double[ n ];

                    // The loop stops on reaching item1, so item1 pairs only with items listed
                    // before it; both items of a pair are updated here, so calling GetForce once
                    // for each item handles each pair once.
                    foreach ( ForceItem item2 in mForceSimulator.Items )
                        {
                        if ( item2 == item1 )
                            break;

                        for ( int i = 0; i < n; ++i )
                            deltas[ i ] = ( item2.Location[ i ] - item1.Location[ i ] );

                        double dist = ForceUtilities.VecLen( deltas );

                        // Only the direction used for this pair is randomised; the items' stored
                        // locations stay as they are.
                        if ( dist == 0.0 )
                            {
                            for ( int i = 0; i < n; ++i )
                                deltas[ i ] = ( mForceSimulator.RandomDisplacement( .01 ) );
                                
                            dist = ForceUtilities.VecLen( deltas );
                            }

                        double radius = 0;

                        if ( mForceSimulator.ForceMode == XForceMode.Phase1 )
                            radius = item1.RadiusHK + item2.RadiusHK;
                        else
                            radius = mForceSimulator.GetItemRadius( item1, item2.Location ) + mForceSimulator.GetItemRadius( item2, item1.Location );

                        double totalTargetLength = TargetLength + radius;
                        // Example: target 80, radii 20, so total 100. At dist 50 the factor is 2²
                        // = 4; at dist 200 it is 0.5³ = 0.125, so the push falls off quickly
                        // beyond the total.
                        double factor = ( dist < totalTargetLength ) ? ( ForceUtilities.Square( totalTargetLength / dist ) ) : ( ForceUtilities.Cube( totalTargetLength / dist ) );
                        // Since deltas has length dist, the force magnitude factor × dist × mass
                        // is at most ForceCap × mass. At dist 1 the factor 10000 is clipped to
                        // 800.
                        factor = Math.Min( factor, mForceSimulator.ForceCap / dist );

                        double amount = factor * item2.Mass;
                        double amt2 = factor * item1.Mass;

                        for ( int d = 0; d < n; ++d )
                            {
                            // deltas points from item1 to item2, so subtracting it from item1's
                            // force and adding it to item2's force drives the two items apart.
                            item1.Force[ d ] -= amount * deltas[ d ];
                            item2.Force[ d ] += amt2 * deltas[ d ];
                            }
                        }
                    }
                }

            public double TargetLength
                {
                get { return ( mForceSimulator.TargetLength ); }
                }
            #endregion Public Members

            #region Constructors and Destructors
            public XVertexVertexRepulsion( XSimulator fsim ) 
                {
                mForceSimulator = fsim;
                mBarnesHutCalculator = null;

                // Without Barnes-Hut the calculator stays null and GetForce uses the pairwise
                // loop.
                if ( fsim.BarnesHutRepulsions )
                    {
                    // The tree calls PairwiseRepulsion2D for each item and cell pair it decides to
                    // evaluate, using theta.
                    ItemQTNodeAction action = new ItemQTNodeAction( PairwiseRepulsion2D );
                    mBarnesHutCalculator = new NBodyForce2D( fsim, fsim.BarnesHutTheta, action );

                    mUseForceCache = false;

                    if ( mUseForceCache )
                        {
                        int dimension = fsim.Dimensions;
                        mForceCache = new Dictionary< ForceItem, double[ ] >( fsim.ItemCount );

                        foreach ( ForceItem item in fsim.Items )
                            {
                            mForceCache.Add( item, new double[ dimension ] );
                            }

                        mCacheCounter = 0;
                        mCacheFrequency = 1;
                        }
                    else
                        {
                        mForceCache = null;
                        mCacheCounter = 0;
                        mCacheFrequency = 0;
                        }
                    }
                }
            #endregion Constructors and Destructors

            #region Variables
            private XSimulator mForceSimulator;
            private NBodyForce2D mBarnesHutCalculator;
            private bool mUseForceCache;
            private int mCacheCounter;
            private int mCacheFrequency;
            private Dictionary< ForceItem, double[] > mForceCache;
            #endregion Variables

            #region Private Members

            /// <summary>
            /// Pushes only the item away from the cell's centre of mass, scaled by the cell's total
            /// mass; the items inside the cell are not updated here.
            /// </summary>
            private void PairwiseRepulsion2D( ForceItem item, NBodyForceCell2D cell )
                {
                double deltaX = cell.com[ 0 ] - item.Location[ 0 ];
                double deltaY = cell.com[ 1 ] - item.Location[ 1 ];
                double dist = Math.Sqrt( deltaX * deltaX + deltaY * deltaY );

                // As in the pairwise repulsion, a cell on the item's own point gets a small random
                // offset; without it the direction is undefined and the force not a number.
                if ( dist == 0.0 )
                    {
                    deltaX = mForceSimulator.RandomDisplacement( .01 );
                    deltaY = mForceSimulator.RandomDisplacement( .01 );
                    dist = Math.Sqrt( deltaX * deltaX + deltaY * deltaY );
                    }

                double radius = 0;

                if ( mForceSimulator.ForceMode == XForceMode.Phase1 )
                    {
                    radius = item.RadiusHK;

                    // A cell with a value item uses that item's RadiusHK; otherwise the cell's
                    // radius is (width + height) / 4, so a 40 × 60 cell gives 25.
                    if ( cell.value != null )
                        radius += cell.value.RadiusHK;
                    else
                        radius += ( ( cell.size[ 0 ] + cell.size[ 1 ] ) / 4.0 );
                    }
                else
                    {
                    radius = mForceSimulator.GetItemRadius( item, cell.com ) + mForceSimulator.GetCellRadius( cell, item.Location );
                    }

                double totalTargetLength = TargetLength + radius;
                double tempValue = totalTargetLength / dist;
                // Uses the same square-inside, cube-outside rule and cap as the direct pairwise
                // path.
                double factor = ( dist < totalTargetLength ) ? ( tempValue * tempValue ) : ( tempValue * tempValue * tempValue );

                factor = Math.Min( factor, mForceSimulator.ForceCap / dist );

                double amount = factor * cell.mass;
                item.Force[ 0 ] -= amount * deltaX;
                item.Force[ 1 ] -= amount * deltaY;
                }

            #endregion Private Members
            }

        /// <summary>
        /// Pushes a vertex away from the nearest point of every edge that does not end at it, and
        /// pushes that edge's endpoints the opposite way in proportion to where the nearest point
        /// lies.
        /// </summary>
        private class XVertexEdgeRepulsion : Force
            {
            #region Public Members
            public override void Init( )
                {
                }

            /// <summary>
            /// One pass over all edges for each item, so a full evaluation covers every vertex–edge
            /// pair.
            /// </summary>
            public override void GetForce( ForceItem item )
                {
                TGraph graph = mForceSimulator.VisitedGraph;

                foreach ( TEdge edge in graph.Edges )
                    {
                    ComputeRepulsion( item, edge );
                    }
                }

            private void ComputeRepulsion( ForceItem item, TEdge e )
                {
                TVertex v = e.Vertex1;
                ForceItem item1 = mForceSimulator.VertexItems[ v ];

                TVertex w = e.Vertex2;
                ForceItem item2 = mForceSimulator.VertexItems[ w ];

                // Edges that end at the item are skipped, so a vertex is never pushed by its own
                // edges.
                if ( item1.Equals( item ) || item2.Equals( item ) )
                    return;

                double nearestPointAlpha = ComputeEdgeAlpha( item, item1, item2 );
                int dimension = mForceSimulator.Dimensions;
                double[] nearestPoint = new double[ dimension ];

                // The nearest point is interpolated between the endpoints: alpha 0 is item1's
                // centre and alpha 1 is item2's centre.
                for ( int i = 0; i < dimension; ++i )
                    nearestPoint[ i ] = ( 1 - nearestPointAlpha ) * item1.Location[ i ] + nearestPointAlpha * item2.Location[ i ];

                // Scaled by Strength (1 by default) and capped at ForceCap.
                double force = Math.Min( mStrength * PairwiseRepulsion( item, nearestPoint ), mForceSimulator.ForceCap );

                // The result is zero whenever the item is at least TargetLength plus its radius
                // from the nearest point, and such edges are left alone.
                if ( force == 0 )
                    return;

                double dist1 = ForceUtilities.VecDist( item.Location, item1.Location );
                double dist2 = ForceUtilities.VecDist( item.Location, item2.Location );

                for ( int i = 0; i < dimension; ++i )
                    {
                    // The force is split between the endpoints: (1 − alpha) acts along the unit
                    // vector from item1 to the item and alpha along the one from item2, and each
                    // side is multiplied by the other's mass. With alpha 0.3, the item1 side
                    // carries 70% and the item2 side 30%.
                    double amount1 = ( 1.0 - nearestPointAlpha ) * force * ( ( item.Location[ i ] - item1.Location[ i ] ) / dist1 );
                    double amount2 = nearestPointAlpha * force * ( ( item.Location[ i ] - item2.Location[ i ] ) / dist2 );
                    item.Force[ i ] += amount1 * item1.Mass;
                    item1.Force[ i ] -= amount1 * item.Mass;
                    item.Force[ i ] += amount2 * item2.Mass;
                    item2.Force[ i ] -= amount2 * item.Mass;
                    }
                }

            private double ComputeEdgeAlpha( ForceItem item, ForceItem item1, ForceItem item2 )
                {
                double dot = 0;
                double dist = ForceUtilities.VecDist( item1.Location, item2.Location );
                int dimension = mForceSimulator.Dimensions;

                for ( int d = 0; d < dimension; ++d )
                    {
                    dot += ( item.Location[ d ] - item1.Location[ d ] ) * ( item2.Location[ d ] - item1.Location[ d ] );
                    }

                // Projects the item onto the edge and clamps the result to [0, 1] so the point
                // stays on the segment. Example: item1 (0,0), item2 (100,0), item (30,40) gives
                // 3000 / 10000 = 0.3; an item at (−20,10) gives −0.2, which is clamped to 0.
                double nearestPointAlpha = dot / ( dist * dist );

                if ( nearestPointAlpha < 0 ) nearestPointAlpha = 0;
                if ( nearestPointAlpha > 1 ) nearestPointAlpha = 1;

                return ( nearestPointAlpha );
                }

            private double PairwiseRepulsion( ForceItem item, double[] coords )
                {
                double radius = mForceSimulator.GetItemRadius( item, coords );
                double targetLen = TargetLength + radius;
                double dist = ForceUtilities.VecDist( item.Location, coords );

                // The distance is floored at 0.01 so that targetLen / dist stays finite when the
                // item lies on the edge.
                if ( dist < 0.01 )
                    dist = 0.01;

                // Example: target 80 and radius 20 give targetLen 100. At dist 50 the result is
                // 100 × (2 − 1) = 100, and it falls to 0 at dist 100, with no jump at the
                // boundary.
                double result = ( dist >= targetLen ) ? ( 0 ) : ( targetLen * ( ( targetLen / dist ) - 1 ) );

                return ( result );
                }
            #endregion Public Members

            #region Constructors and Destructors
            public XVertexEdgeRepulsion( XSimulator fsim ) : this( fsim, 1 )
                {
                }

            public XVertexEdgeRepulsion( XSimulator fsim, double strength )
                {
                mForceSimulator = fsim;
                mStrength = strength;
                }
            #endregion Constructors and Destructors

            public double TargetLength
                {
                get { return ( mForceSimulator.TargetLength ); }
                }

            public double Strength
                {
                get { return ( mStrength ); }
                }

            #region Variables
            private XSimulator mForceSimulator;
            private double mStrength;
            #endregion Variables
            }

        /// <summary>
        /// Selects the radius function used by GetItemRadius and GetCellRadius.
        /// </summary>
        private enum XBoundaryType
            {
            Rectangular = 0x00,
            Ellipsoidal = 0x01
            };

        /// <summary>
        /// Phase1 adds RadiusHK values to the target length, while Phase2 uses boundary radii and
        /// lets springs push apart items that overlap.
        /// </summary>
        private enum XForceMode
            {
            Phase1 = 0x00,
            Phase2 = 0x01
            };
        #endregion Nested Classes
        }
    }
