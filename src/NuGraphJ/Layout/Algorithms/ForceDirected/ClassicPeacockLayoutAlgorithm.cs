using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Layout.Algorithms;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected
{
   // The Classic Peacock layout algorithm
   public sealed class ClassicPeacockLayoutAlgorithm<TGraph, TVertex, TEdge>
      : LayoutAlgorithmBase<TGraph, TVertex, TEdge>
      where TGraph : IVertexListGraph<TVertex, TEdge>,
                     IEdgeListGraph<TVertex, TEdge>
      where TEdge : IEdge<TVertex>
   {
      #region Subtype Definitions

      // The repulsion computation method
      private enum RepulsionMethodEnum
      {
         /// <summary>
         /// Handles every unordered pair of items directly, n(n-1)/2 interactions per evaluation;
         /// it is also the default branch of the repulsion switch.
         /// </summary>
         Pairwise,
         /// <summary>
         /// Uses a binary hierarchy of clumps built by alternating x/y median splits; exact passes
         /// run only every RepulsionFrequency evaluations (4 by default) and cached leaf repulsions
         /// are reused in between. Classic mode selects this.
         /// </summary>
         ClumpTree,
         /// <summary>
         /// Each item walks a quadtree on its own with opening ratio 0.7 and accumulates force only
         /// on itself.
         /// </summary>
         QuadTree,
         /// <summary>
         /// Cells interact with cells in a quadtree with the stricter ratio 0.4, and cell forces
         /// are pushed down to the items afterwards; the non-classic mode and the four-argument
         /// ForceSimulator constructor select this.
         /// </summary>
         QuadTree2
      }

      // The extent type
      private enum ExtentTypeEnum
      {
         /// <summary>
         /// The ideal distance between two items is just the target length.
         /// </summary>
         None,
         /// <summary>
         /// In the force code any value other than None adds both items' Harel-Koren radii to the
         /// ideal distance, so Ellipse and Rectangle act like this value there; only GetSumRadii
         /// tells the three apart.
         /// </summary>
         CircleHK,
         /// <summary>
         /// In GetSumRadii this uses Utilities.EllipsoidalRadius on each item's Size along the
         /// separation vector.
         /// </summary>
         Ellipse,
         /// <summary>
         /// In GetSumRadii this uses Utilities.RectangularRadius, the distance from a box center to
         /// its edge along the separation.
         /// </summary>
         Rectangle
      }

      // The repulsion type
      private enum RepulsionTypeEnum
      {
         /// <summary>
         /// Repulsion coefficient (k/d)^2 times the separation vector, so the magnitude is k²/d at
         /// every distance; k = 80 and d = 40 give 160.
         /// </summary>
         Inverse,
         /// <summary>
         /// Same as Inverse up to the ideal distance k; beyond it the coefficient becomes (k/d)^3,
         /// a magnitude of k³/d² that falls off faster: k = 80 and d = 160 give 20 instead of 40.
         /// </summary>
         Hybrid,
         /// <summary>
         /// Beyond k this blends the two coefficients as (1 - alpha)·(k/d)² + alpha·(k/d)³; with
         /// alpha 0.0, which ComputeForces() passes, it equals Inverse.
         /// </summary>
         Weighted
      }

      // An item with a size and a Harel-Koren radius
      private interface IRect
      {
         /// <summary>
         /// Width and height of the item; Clump returns null here, so only ForceItem and QuadCell
         /// sizes can be read through it.
         /// </summary>
         double[] Size { get; }
         /// <summary>
         /// Radius of a circle standing in for the item's rectangle, used to widen the ideal
         /// separation when an extent type other than None is set.
         /// </summary>
         double RadiusHK { get; }
      }

      #endregion

      #region Fields

      /// <summary>
      /// Ideal edge length k handed to the simulator, 80 by default; spring strength, repulsion,
      /// the force cap, the solver temperatures and the monitor scaling are all proportional to it.
      /// </summary>
      private double mTargetLength;
      /// <summary>
      /// Pinned flag per vertex, filled with false for every vertex present at construction; the
      /// simulator looks up an entry for every graph vertex, so each vertex must have one when the
      /// layout runs.
      /// </summary>
      private Dictionary<TVertex, bool> mFixedVertex;
      /// <summary>
      /// True runs DoClassicPeacock, false runs DoGEMSolver.
      /// </summary>
      private bool mClassicMode;
      /// <summary>
      /// Iteration cap for the non-classic solver only; zero or less falls back to 3000.
      /// </summary>
      private int mMaxIterations;
      /// <summary>
      /// Threshold on the smoothed, scaled displacement for the non-classic solver only; zero or
      /// less falls back to 1.0.
      /// </summary>
      private double mAccuracy;
      #endregion

      #region Initializing

      public ClassicPeacockLayoutAlgorithm(TGraph visitedGraph,
                                           Layout<TVertex, TEdge> visitedLayout)
         : this(visitedGraph, visitedLayout, NgCancellationToken.None)
      {
      }

      /// <summary>
      /// Sets the defaults and takes a snapshot of the vertex set into mFixedVertex; a vertex added
      /// to the graph later has no entry until SetFixedVertex is called for it.
      /// </summary>
      public ClassicPeacockLayoutAlgorithm(TGraph visitedGraph,
                                           Layout<TVertex, TEdge> visitedLayout,
                                           NgCancellationToken cancelToken)
         : base(visitedGraph, visitedLayout, cancelToken)
      {
         mTargetLength = 80.0;
         mClassicMode = true;
         mMaxIterations = 3000;
         mAccuracy = 1.0;
         mFixedVertex = new Dictionary<TVertex, bool>();

         TGraph graph = this.VisitedGraph;
         foreach (TVertex v in graph.Vertices)
         {
            mFixedVertex[v] = false;
         }
      }

      #endregion

      #region Parameters

      public double TargetLength
      {
         get { return mTargetLength; }
         set { mTargetLength = value; }
      }

      /// <summary>
      /// Reads through the dictionary indexer, so a vertex without an entry throws
      /// KeyNotFoundException instead of returning false.
      /// </summary>
      public bool GetFixedVertex(TVertex v)
      {
         return mFixedVertex[v];
      }

      /// <summary>
      /// Adds or overwrites the entry; a pinned vertex keeps its layout center because its forces
      /// are zeroed and both solvers skip moving it.
      /// </summary>
      public void SetFixedVertex(TVertex v, bool fixedVertex)
      {
         mFixedVertex[v] = fixedVertex;
      }

      public bool ClassicMode
      {
         get { return mClassicMode; }
         set{ mClassicMode = value; }
      }

      public int MaxIterations
      {
         get{ return mMaxIterations; }
         set{ mMaxIterations = value; }
      }

      public double Accuracy
      {
         get { return mAccuracy; }
         set { mAccuracy = value; }
      }

      #endregion

      #region LayoutAlgorithmBase methods

      /// <summary>
      /// Edge paths are cleared before solving so edges run straight between the new centers, and
      /// labels are placed only after the solve because they depend on the final geometry.
      /// UpdateLayout is the only step that writes vertex centers, and it runs only after the
      /// solver loop ends.
      /// </summary>
      protected override void InternalCompute()
      {
         VisitedLayout.ClearEdgePaths(this.VisitedGraph.Edges);
         ThrowIfCancellationRequested();

         if (ClassicMode)
         {
            DoClassicPeacock();
         }
         else
         {
            DoGEMSolver();
         }

         // Update the edge labels
         VisitedLayout.DistributeLabelsOnLongestSegment(this.VisitedGraph.Edges);

         ThrowIfCancellationRequested();
      }

      /// <summary>
      /// Builds the simulator with the clump-tree method, no extents and inverse repulsion, then
      /// steps GEMSolver2D until it converges. That solver keeps its own limit of 175 iterations,
      /// because neither MaxIterations nor Accuracy is passed to it here.
      /// </summary>
      private void DoClassicPeacock()
      {
         ForceSimulator fsim = new ForceSimulator(VisitedGraph, VisitedLayout,
                                                  mFixedVertex, mTargetLength,
                                                  RepulsionMethodEnum.ClumpTree);

         // Set the paramters for the Classic Peacock layout
         fsim.ExtentType = ExtentTypeEnum.None;
         fsim.RepulsionType = RepulsionTypeEnum.Inverse;
         ThrowIfCancellationRequested();

         // Solve the problem the classic way
         GEMSolver2D solver = new GEMSolver2D(fsim);
         // Each pass computes all forces once and moves every unfixed item; Converged cannot
         // become true before the tenth pass.
         while (!solver.Converged)
         {
            solver.ImproveSolution();
            ThrowIfCancellationRequested();
         }

         // Update the layout with the solution
         UpdateLayout(fsim);
      }

      /// <summary>
      /// Uses the dual quadtree with Harel-Koren extents and standard springs. The Hybrid type set
      /// here is replaced by the solver itself, which uses Inverse for its first MinIterations
      /// steps and Hybrid afterwards.
      /// </summary>
      private void DoGEMSolver()
      {
         ForceSimulator fsim = new ForceSimulator(VisitedGraph, VisitedLayout,
                                                  mFixedVertex, mTargetLength,
                                                  RepulsionMethodEnum.QuadTree2);
         ThrowIfCancellationRequested();

         fsim.ModifiedSpring = false;
         fsim.ExtentType = ExtentTypeEnum.CircleHK;
         fsim.RepulsionType = RepulsionTypeEnum.Hybrid;

         GEMSolver2Db solver = new GEMSolver2Db(fsim);
         // MaxIterations and Accuracy must be set before the first ImproveSolution, because the
         // solver copies them into its monitor on that call.
         solver.MaxIterations = (mMaxIterations > 0) ? mMaxIterations : 3000;
         solver.Accuracy = (mAccuracy > 0.0) ? mAccuracy : 1.0;
         while (!solver.Converged)
         {
            solver.ImproveSolution();
            ThrowIfCancellationRequested();
         }

         // Update the layout with the solution
         UpdateLayout(fsim);
      }

      /// <summary>
      /// Copies each item's position to its vertex center; after GEMSolver2Db converges these are
      /// the restored best positions, which need not be those of the last step.
      /// </summary>
      private void UpdateLayout(ForceSimulator fsim)
      {
         foreach (ForceItem item in fsim.ForceItems)
         {
            VisitedLayout.SetCenter(item.Vertex, item.Position[0], item.Position[1]);
         }
      }

      #endregion

      #region Subtypes

      /// <summary>
      /// Simulation state for one vertex. The arrays are allocated once and handed out by
      /// reference, so the simulator, trees and solvers all change Position, Force and the rest in
      /// place.
      /// </summary>
      private sealed class ForceItem : IRect
      {
         #region Fields

         #region Fields - extrinsic

         private TVertex mVertex;

         private bool mFixed;
         /// <summary>
         /// Weight of the item in quadtree masses and centers of mass; ForceSimulator passes 1.0
         /// unless its degree flag is set.
         /// </summary>
         private double mMass;

         #endregion

         #region Fields - intrinsic

         private double[] mPosition = new double[2];
         /// <summary>
         /// Position before the latest solver move; displacement is measured from this to Position.
         /// </summary>
         private double[] mPreviousPosition = new double[2];
         private double[] mSize = new double[2];
         private double mRadiusHK;
         /// <summary>
         /// Net force of the current evaluation; cleared at the start of every ComputeForces and
         /// again for fixed items at its end.
         /// </summary>
         private double[] mForce = new double[2];
         private double[] mVelocity = new double[2];
         /// <summary>
         /// Unit direction of the last move; its dot product with the new unit force tells the
         /// solver how far the direction turned.
         /// </summary>
         private double[] mImpulse = new double[2];
         /// <summary>
         /// Current step length in layout units; every move goes exactly this far along the unit
         /// force.
         /// </summary>
         private double mTemperature;

         #endregion

         #endregion

         #region IRect methods

         /// <summary>
         /// Explicit IRect members returning the same array and value as the public Size and
         /// RadiusHK.
         /// </summary>
         double[] IRect.Size { get { return mSize; } }
         double IRect.RadiusHK { get { return mRadiusHK; } }

         #endregion

         #region Accessing

         #region Accessing - extrinsic

         public TVertex Vertex
         {
            get { return mVertex; }
         }

         public bool Fixed
         {
            get { return mFixed; }
         }

         public double Mass
         {
            get { return mMass; }
         }

         #endregion

         #region Accessing - intrinsic

         public double[] Position
         {
            get { return mPosition; }
         }

         public double[] PreviousPosition
         {
            get { return mPreviousPosition; }
         }

         public double[] Size
         {
            get { return mSize; }
         }

         public double RadiusHK
         {
            get { return mRadiusHK; }
         }

         public double[] Force
         {
            get { return mForce; }
         }

         public double[] Velocity
         {
            get { return mVelocity; }
         }

         public double[] Impulse
         {
            get { return mImpulse; }
         }

         public double Temperature
         {
            get { return mTemperature; }
            set { mTemperature = value; }
         }

         #endregion

         #endregion

         #region Constructor

         /// <summary>
         /// Uses unit mass.
         /// </summary>
         public ForceItem(TVertex v, VertexGeometry vg, bool isFixed, Random rand)
            : this(v, vg, isFixed, 1.0, rand)
         {
         }

         /// <summary>
         /// Fixed items start exactly on the layout center; the others are shifted by a random
         /// vector of nearly unit length, so vertices that share a center start apart. Position and
         /// PreviousPosition both receive the start point, so the first displacement is measured
         /// from it.
         /// </summary>
         public ForceItem(TVertex v, VertexGeometry vg, bool isFixed, double mass, Random rand)
         {
            mVertex = v;
            mFixed = isFixed;

            mPreviousPosition[0] = mPosition[0] = vg.CenterX;
            mPreviousPosition[1] = mPosition[1] = vg.CenterY;
            if (!isFixed)
            {
               double[] diff = new double[2];
               Utilities.VecRandom(diff, rand);
               mPreviousPosition[0] = mPosition[0] = vg.CenterX + diff[0];
               mPreviousPosition[1] = mPosition[1] = vg.CenterY + diff[1];
            }

            mMass = mass;
            mSize[0] = vg.Width;
            mSize[1] = vg.Height;
            // Width and height 80 give a diagonal of about 113.1 and a radius of about 44.9; the
            // radius grows linearly with the box size.
            mRadiusHK = Utilities.HarelKorenRadius(vg.Width, vg.Height);

            mForce[0] = mForce[1] = 0.0;
            mVelocity[0] = mVelocity[1] = 0.0;
            mImpulse[0] = mImpulse[1] = 0.0;
            mTemperature = 0.0;
         }

         #endregion
      }

      /// <summary>
      /// One spring per graph edge, joining the items of its two endpoints; parallel edges give
      /// parallel springs, and a self-loop gives a spring whose two pulls land on the same item and
      /// cancel.
      /// </summary>
      private class SpringItem
      {
         #region Fields

         public ForceItem Item1, Item2;

         #endregion

         #region Constructor

         public SpringItem(ForceItem item1, ForceItem item2)
         {
            this.Item1 = item1;
            this.Item2 = item2;
         }

         #endregion
      }

      //
      // Class ForceSimulator
      //

      private class ForceSimulator
      {
         #region Fields

         #region Fields - extrinsic

         /// <summary>
         /// The item and spring lists below are built from this graph once, in the constructor, and
         /// are not rebuilt afterwards.
         /// </summary>
         private TGraph visitedGraph;
         private List<ForceItem> forceItems;
         private List<SpringItem> springItems;

         #endregion

         #region Fields - intrinsic

         private double targetLength;
         private bool modifiedSpring;
         /// <summary>
         /// Defaults are None and Inverse; DoClassicPeacock keeps them, DoGEMSolver sets CircleHK
         /// and Hybrid, and GEMSolver2Db switches the repulsion type on every step.
         /// </summary>
         private ExtentTypeEnum extentType;
         private RepulsionTypeEnum repulsionType;
         private RepulsionMethodEnum repulsionMethod;
         /// <summary>
         /// Built only for the ClumpTree method; null for every other method.
         /// </summary>
         private ClumpTree clumpTree;
         /// <summary>
         /// Built only for QuadTree and QuadTree2; null for every other method.
         /// </summary>
         private QuadTree quadTree;
         /// <summary>
         /// Seeded with 42 and shared by the initial offsets and every symmetry break, so the same
         /// graph, vertex order and layout give the same result.
         /// </summary>
         private Random rand;
         /// <summary>
         /// Each interaction's coefficient is capped at forceCap/d, so no single repulsion exceeds
         /// forceCap in magnitude.
         /// </summary>
         private double forceCap;
         /// <summary>
         /// Incremented once per ComputeForces call.
         /// </summary>
         private int evaluationCount;

         #endregion

         #endregion

         #region Accessing

         /// <summary>
         /// Fixed at two; all position, force and direction arrays hold two components.
         /// </summary>
         public int Dimensions
         {
            get { return 2; }
         }

         public bool Constrained
         {
            get { return false;   }
         }

         public Random Random
         {
            get { return rand;   }
         }

         public double TargetLength
         {
            get { return targetLength; }
         }

         public bool ModifiedSpring
         {
            get { return modifiedSpring; }
            set { modifiedSpring = value; }
         }

         public ExtentTypeEnum ExtentType
         {
            get { return extentType; }
            set { extentType = value; }
         }

         public RepulsionTypeEnum RepulsionType
         {
            get { return repulsionType; }
            set { repulsionType = value; }
         }

         public RepulsionMethodEnum RepulsionMethod
         {
            get{ return repulsionMethod; }
         }

         public int ForceItemCount
         {
            get { return forceItems.Count; }
         }

         /// <summary>
         /// Index order follows the graph's vertex enumeration at construction; the monitors save
         /// and restore positions in this same order.
         /// </summary>
         public ForceItem ForceItem(int i)
         {
            return forceItems[i];
         }

         public IEnumerable<ForceItem> ForceItems
         {
            get { return forceItems; }
         }

         public int SpringItemCount
         {
            get { return springItems.Count; }
         }

         public SpringItem SpringItem(int i)
         {
            return springItems[i];
         }

         public IEnumerable<SpringItem> SpringItems
         {
            get { return springItems; }
         }

         /// <summary>
         /// Forwards to the clump tree, so it is usable only with the ClumpTree method; setting it
         /// also makes the next evaluation exact.
         /// </summary>
         public int RepulsionFrequency
         {
            get { return clumpTree.RepulsionFrequency; }
            set { clumpTree.RepulsionFrequency = value; }
         }

         public double ForceCap
         {
            get { return forceCap;   }
            set { forceCap = value;   }
         }

         public int EvaluationCount
         {
            get { return evaluationCount; }
         }

         #endregion

         #region Constructor

         /// <summary>
         /// Uses the QuadTree2 repulsion method.
         /// </summary>
         public ForceSimulator(TGraph visitedGraph, Layout<TVertex, TEdge> layout,
                               Dictionary<TVertex, bool> fixedVertex, double targetLength)
            : this(visitedGraph, layout, fixedVertex, targetLength,
                   RepulsionMethodEnum.QuadTree2)
         {
         }

         /// <summary>
         /// Creates one ForceItem per vertex and one SpringItem per edge, in enumeration order,
         /// then the tree that the chosen repulsion method needs. Every vertex must have an entry
         /// in fixedVertex and every edge endpoint must be one of the graph's vertices, or the
         /// dictionary lookups throw.
         /// </summary>
         public ForceSimulator(TGraph visitedGraph, Layout<TVertex, TEdge> layout,
                               Dictionary<TVertex, bool> fixedVertex, double targetLength,
                               RepulsionMethodEnum repulsionMethod)
         {
            this.visitedGraph = visitedGraph;
            this.targetLength = targetLength;
            this.modifiedSpring = false;
            this.extentType = ExtentTypeEnum.None;
            this.repulsionType = RepulsionTypeEnum.Inverse;
            this.rand = new Random(42);

            // Use vertex masses based on vertex degrees?
            bool useDegrees = false;
            // The degree table is built only when the flag is set; otherwise every mass stays 1.0.
            Dictionary<TVertex, int> degrees = null;
            if (useDegrees)
            {
               degrees = GetVertexDegrees(visitedGraph);
            }

            // Create the array of ForceItems
            forceItems = new List<ForceItem>(this.visitedGraph.VertexCount);
            // Maps each vertex to its item so each edge can be turned into a spring between
            // existing items below.
            Dictionary<TVertex, ForceItem> t2f = new Dictionary<TVertex, ForceItem>(this.visitedGraph.VertexCount);
            foreach (TVertex v in this.visitedGraph.Vertices)
            {
               bool isFixed = fixedVertex[v];
               double mass = 1.0;
               if (useDegrees)
               {
                  mass = degrees[v];
               }
               ForceItem item = new ForceItem(v, layout[v], isFixed, mass, rand);
               forceItems.Add(item);
               t2f.Add(v, item);
            }

            // Create the array of SpringItems
            springItems = new List<SpringItem>(this.visitedGraph.EdgeCount);
            foreach (TEdge e in this.visitedGraph.Edges)
            {
               TVertex v1 = e.Vertex1;
               ForceItem forceItem1 = t2f[v1];
               TVertex v2 = e.Vertex2;
               ForceItem forceItem2 = t2f[v2];
               springItems.Add(new SpringItem(forceItem1, forceItem2));
            }

            // Create the necessary structures for any repuslion method
            this.repulsionMethod = repulsionMethod;
            if (this.repulsionMethod == RepulsionMethodEnum.QuadTree)
            {
               // A cell is summarized as one body when its width is below 0.7 times its distance.
               this.quadTree = new QuadTree(this, 0.7);
               this.clumpTree = null;
            }
            else if (this.repulsionMethod == RepulsionMethodEnum.QuadTree2)
            {
               // The cell-to-cell traversal uses the stricter ratio 0.4, so it opens more cells
               // before summarizing.
               this.quadTree = new QuadTree(this, 0.4);
               this.clumpTree = null;
            }
            else if (this.repulsionMethod == RepulsionMethodEnum.ClumpTree)
            {
               this.clumpTree = new ClumpTree(this);
               this.quadTree = null;
            }
            else
            {
               this.clumpTree = null;
               this.quadTree = null;
            }

            // With the default target length 80 the cap is 800.
            this.forceCap = 10.0 * targetLength;
            this.evaluationCount = 0;
         }

         /// <summary>
         /// Counts each edge once at each end, so a self-loop adds 2 to its vertex.
         /// </summary>
         private Dictionary<TVertex, int> GetVertexDegrees(TGraph g)
         {
            Dictionary<TVertex, int> degrees = new Dictionary<TVertex, int>(g.VertexCount);
            foreach (TVertex v in g.Vertices)
            {
               degrees[v] = 0;
            }
            foreach (TEdge e in g.Edges)
            {
               TVertex w;
               w = e.Vertex1;
               degrees[w] = degrees[w] + 1;
               w = e.Vertex2;
               degrees[w] = degrees[w] + 1;
            }
            return degrees;
         }

         #endregion

         #region Public methods

         /// <summary>
         /// Rebuilds the clump hierarchy from the current positions, dropping any regrouping and
         /// the cached repulsions, and restores the default frequency and countdown. The quadtree
         /// methods rebuild their tree on every evaluation, so nothing is needed for them.
         /// </summary>
         public void Reset()
         {
            if (repulsionMethod == RepulsionMethodEnum.ClumpTree)
            {
               clumpTree = new ClumpTree(this);
            }
         }

         /// <summary>
         /// Moves each item by alpha times its row of direction; direction needs one two-element
         /// row per item in ForceItems order, and fixed items move too if their row is non-zero.
         /// </summary>
         public void UpdatePosition(double alpha, double[][] direction)
         {
            int n = this.ForceItemCount;
            int m = this.Dimensions;
            for (int i = 0; i < n; i++)
            {
               ForceItem item = forceItems[i];
               for (int j = 0; j < m; j++)
               {
                  item.Position[j] += alpha * direction[i][j];
               }
            }
         }

         /// <summary>
         /// Copies every position into PreviousPosition so the next displacement is measured from
         /// here.
         /// </summary>
         public void UpdatePreviousPosition()
         {
            int n = this.ForceItemCount;
            int m = this.Dimensions;
            for (int i = 0; i < n; i++)
            {
               ForceItem item = forceItems[i];
               for (int j = 0; j < m; j++)
               {
                  item.PreviousPosition[j] = item.Position[j];
               }
            }
         }

         /// <summary>
         /// Passes alpha 0.0, which makes Weighted repulsion equal to Inverse.
         /// </summary>
         public void ComputeForces()
         {
            ComputeForces(0.0);
         }

         /// <summary>
         /// The order matters: forces are cleared, springs and repulsions add into them, and only
         /// then are fixed items cleared, because both ends of a spring and both sides of a
         /// repulsion receive contributions. On its cached calls the clump-tree path adds stored
         /// repulsions instead of computing new ones.
         /// </summary>
         public void ComputeForces(double alpha)
         {
            evaluationCount++;

            // Reset all force items
            foreach (ForceItem item in forceItems)
            {
               item.Force[0] = item.Force[1] = 0.0;
            }

            // Compute spring forces
            ComputeSpringForces();

            // Compute repulsion forces
            ComputeRepulsionForces(alpha);

            // Don't accumulate for fixed force items
            foreach (ForceItem item in forceItems)
            {
               if (item.Fixed)
               {
                  item.Force[0] = item.Force[1] = 0.0;
               }
            }
         }

         #endregion

         #region Member methods

         /// <summary>
         /// Each spring pulls its ends together along the separation with coefficient dist/(k +
         /// extra), a force of magnitude dist²/(k + extra). With k = 80, no extents and dist 160,
         /// the coefficient is 2 and each end gets 320 toward the other. Against the inverse push
         /// k²/d alone, the pull and the push balance at dist = k.
         /// </summary>
         private void ComputeSpringForces()
         {
            double[] diff = new double[2];

            foreach (SpringItem edge in springItems)
            {
               ForceItem item1 = edge.Item1;
               ForceItem item2 = edge.Item2;

               diff[0] = item2.Position[0] - item1.Position[0];
               diff[1] = item2.Position[1] - item1.Position[1];
               double dist = Utilities.VecLen(diff);

               // Break the symmetry if the two items are in the same spot
               if (dist == 0.0)
               {
                  // A random unit direction with a distance of 1 gives the spring a nonzero pull;
                  // for a self-loop the two updates below hit the same item and cancel.
                  Utilities.VecRandom(diff, rand);
                  dist = 1.0;
               }

               // Estimate the extent of the two items
               double maxSepSq = 0.0;
               if (extentType != ExtentTypeEnum.None)
               {
                  // Sum of the two Harel-Koren radii; two 80 by 80 boxes give about 89.8.
                  maxSepSq = item1.RadiusHK + item2.RadiusHK;
               }

               // Avoid spring flutter (oscillations), use ls(x) = x
               double idealLengthSq = targetLength;
               double dd;
               // The modified spring subtracts the radii from the distance, so it pushes items
               // apart when they are closer than the radii sum; the standard spring adds them to
               // the denominator instead, which weakens the pull between large items.
               if (modifiedSpring)
               {
                  dd = (dist - maxSepSq) / idealLengthSq;
               }
               else
               {
                  dd = dist / (idealLengthSq + maxSepSq);
               }
               // item1 gets +dd·diff and item2 the opposite, so a spring adds no net force to its
               // pair.
               double force = dd * diff[0];
               item1.Force[0] += force;
               item2.Force[0] -= force;
               force = dd * diff[1];
               item1.Force[1] += force;
               item2.Force[1] -= force;
            }
         }

         /// <summary>
         /// Dispatches on the method fixed at construction; the matching tree was built there and
         /// RepulsionMethod has no setter.
         /// </summary>
         private void ComputeRepulsionForces(double alpha)
         {
            switch (repulsionMethod)
            {
               case RepulsionMethodEnum.QuadTree2:
                  {
                     quadTree.ComputeRepulsions2(alpha);
                     break;
                  }
               case RepulsionMethodEnum.QuadTree:
                  {
                     quadTree.ComputeRepulsions(alpha);
                     break;
                  }
               case RepulsionMethodEnum.ClumpTree:
                  {
                     clumpTree.ComputeRepulsions(alpha);
                     break;
                  }
               case RepulsionMethodEnum.Pairwise:
               default:
                  {
                     ComputePairwiseRepulsions(alpha);
                     break;
                  }
            }
         }

         /// <summary>
         /// The inner loop stops on reaching item1, so each item meets only items enumerated before
         /// it and each unordered pair is handled once; four items give six interactions. The du
         /// buffer is reused for every pair.
         /// </summary>
         private void ComputePairwiseRepulsions(double alpha)
         {
            double[] du = new double[2];
            foreach (ForceItem item1 in forceItems)
            {
               foreach (ForceItem item2 in forceItems)
               {
                  if (item2 == item1) break;
                  PairwiseInteraction(item1, item2, alpha, du);
               }
            }
         }

         /// <summary>
         /// Repels item1 and item2 along du = item2 - item1 with coefficient f, a magnitude of f·d.
         /// For Inverse with k = 80, d = 40 gives dd 2, f 4 and a push of 160 on each item; d = 4
         /// gives f 400, capped to 800/4 = 200, a push of 800, which equals forceCap.
         /// </summary>
         public void PairwiseInteraction(ForceItem item1, ForceItem item2, 
                                         double alpha, double[] du)
         {
            for (int j = 0; j < 2; j++)
            {
               du[j] = item2.Position[j] - item1.Position[j];
            }
            double d = Utilities.VecLen(du);

            // Break the symmetry if the two items are in the same spot
            if (d == 0.0)
            {
               // Coinciding items are pushed apart along a random unit direction as if they were 1
               // unit apart.
               Utilities.VecRandom(du, rand);
               d = 1.0;
            }

            // Estimate the extent of the objects
            double maxSeparation = targetLength;
            if (extentType != ExtentTypeEnum.None)
            {
               maxSeparation += item1.RadiusHK + item2.RadiusHK;
            }

            // Compute the ideal distance
            double idealLength = maxSeparation;

            // Find inverse force pow(k/d, 1)
            double dd = idealLength / d;

            // Find inverse force pow(k/d, 2)
            double f = dd * dd;
            // The cube is used only beyond the ideal distance, where dd < 1, so it weakens
            // long-range repulsion; inside k every type uses the square.
            if ((repulsionType != RepulsionTypeEnum.Inverse) && (d > idealLength))
            {
               double g = f * dd;   // inv-sq repulsion
               if (repulsionType == RepulsionTypeEnum.Hybrid)
               {
                  f = g;  // at alpha 0.0 do max(inv, inv-sq)
               }
               else
               {
                  f = (1.0 - alpha) * f + alpha * g;
               }
            }

            // We cut off all forces over a polynomial max
            // Ugly heuristic, but works well in practice
            f = Math.Min(f, forceCap / d);

            // Equal and opposite: item1 is pushed away from item2 and item2 away from item1.
            for (int j = 0; j < 2; j++)
            {
               item1.Force[j] -= f * du[j];
               item2.Force[j] += f * du[j];
            }
         }

         /// <summary>
         /// Uses the same coefficient as the item version, but dSquared arrives as a squared
         /// distance and du points from clump2 to clump1. Each side is scaled by the other side's
         /// item count and lands in the clumps' Repulsion, which GetRepulsions later adds to every
         /// leaf below; for a clump of 3 against a clump of 2, each leaf of the first gets 2f·du.
         /// </summary>
         public void PairwiseInteraction(Clump clump1, Clump clump2,
                                         double alpha, double dSquared, double[] du)
         {
            // Compute the distance
            double d = Math.Sqrt(dSquared);

            // Estimate the extent of the objects
            double maxSeparation = targetLength;
            if (extentType != ExtentTypeEnum.None)
            {
            maxSeparation += clump1.RadiusHK + clump2.RadiusHK;
            }

            // Compute the ideal distance
            double idealLength = maxSeparation;

            // Find inverse force pow(k/d, 1)
            double dd = idealLength / d;

            // Find inverse force pow(k/d, 2)
            double f = dd * dd;
            if ((repulsionType != RepulsionTypeEnum.Inverse) && (d > idealLength))
            {
               double g = f * dd;   // inv-sq repulsion
               if (repulsionType == RepulsionTypeEnum.Hybrid)
               {
                  f = g;  // at alpha 0.0 do max(inv, inv-sq)
               }
               else
               {
                  f = (1.0 - alpha) * f + alpha * g;
               }
            }

            // We cut off all forces over a polynomial max
            // Ugly heuristic, but works well in practice
            f = Math.Min(f, forceCap / d);

            double r1 = f * clump1.Count;
            double r2 = f * clump2.Count;
            clump1.Repulsion[0] += r2 * du[0];
            clump2.Repulsion[0] -= r1 * du[0];
            clump1.Repulsion[1] += r2 * du[1];
            clump2.Repulsion[1] -= r1 * du[1];
         }

         /// <summary>
         /// One-sided: only the item receives force, because every item runs its own traversal in
         /// this method. dir points from the item to the cell's center of mass, so subtracting
         /// pushes the item away, scaled by the cell's mass; a cell of three unit-mass items acts
         /// like three items at one point.
         /// </summary>
         public void PairwiseInteraction(ForceItem item, QuadCell cell,
                                         double alpha, double dSquared, double[] du)
         {
            // Compute the distance
            double d = Math.Sqrt(dSquared);

            // Estimate the extent of the objects
            double maxSeparation = targetLength;
            if (extentType != ExtentTypeEnum.None)
            {
               maxSeparation += item.RadiusHK + cell.RadiusHK;
            }

            // Compute the ideal distance
            double idealLength = maxSeparation;

            // Find inverse force pow(k/d, 1)
            double dd = idealLength / d;
            
            // Find inverse force pow(k/d, 2)
            double f = dd * dd;
            if ((repulsionType != RepulsionTypeEnum.Inverse) && (d > idealLength))
            {
               double g = f * dd;   // inv-sq repulsion
               if (repulsionType == RepulsionTypeEnum.Hybrid)
               {
                  f = g;  // at alpha 0.0 do max(inv, inv-sq)
               }
               else
               {
                  f = (1.0 - alpha) * f + alpha * g;
               }
            }

            // We cut off all forces over a polynomial max
            // Ugly heuristic, but works well in practice
            f = Math.Min(f, forceCap / d);

            f *= cell.mass;
            for (int j = 0; j < 2; j++)
            {
               item.Force[j] -= f * du[j];
            }
         }

         /// <summary>
         /// dir points from n1's center of mass to n2's. The cell forces are per-item values:
         /// n1.force receives the push of all of n2's mass, and PushRepulsionsDownTree2 later adds
         /// it unchanged to each item below n1.
         /// </summary>
         public void PairwiseInteraction(QuadCell n1, QuadCell n2,
                                         double alpha, double dSquared, double[] du)
         {
            // Compute the distance
            double d = Math.Sqrt(dSquared);

            // Estimate the extent of the objects
            double maxSeparation = targetLength;
            if (extentType != ExtentTypeEnum.None)
            {
               maxSeparation += n1.RadiusHK + n2.RadiusHK;
            }

            // Compute the ideal distance
            double idealLength = maxSeparation;

            // Find inverse force pow(k/d, 1)
            double dd = idealLength / d;

            // Find inverse force pow(k/d, 2)
            double f = dd * dd;
            if ((repulsionType != RepulsionTypeEnum.Inverse) && (d > idealLength))
            {
               double g = f * dd;   // inv-sq repulsion
               if (repulsionType == RepulsionTypeEnum.Hybrid)
               {
                  f = g;  // at alpha 0.0 do max(inv, inv-sq)
               }
               else
               {
                  f = (1.0 - alpha) * f + alpha * g;
               }
            }

            // We cut off all forces over a polynomial max
            // Ugly heuristic, but works well in practice
            f = Math.Min(f, forceCap / d);

            double r1 = f * n1.mass;
            double r2 = f * n2.mass;
            n1.force[0] -= r2 * du[0];
            n2.force[0] += r1 * du[0];
            n1.force[1] -= r2 * du[1];
            n2.force[1] += r1 * du[1];
         }

         /// <summary>
         /// Picks the extent sum for ExtentType: Harel-Koren radii for CircleHK, radii along du
         /// from each item's Size for Ellipse and Rectangle, and 0 for None.
         /// </summary>
         private double GetSumRadii(IRect item1, IRect item2, double d, double[] du)
         {
            double sumRadii = 0.0;
            switch (ExtentType)
            {
               case ExtentTypeEnum.CircleHK:
                  {
                     sumRadii = item1.RadiusHK + item2.RadiusHK;
                     break;
                  }
               case ExtentTypeEnum.Ellipse:
                  {
                     double r1 = Utilities.EllipsoidalRadius(item1.Size, d, du);
                     double r2 = Utilities.EllipsoidalRadius(item2.Size, d, du);
                     sumRadii = r1 + r2;
                     break;
                  }
               case ExtentTypeEnum.Rectangle:
                  {
                     double r1 = Utilities.RectangularRadius(item1.Size, d, du);
                     double r2 = Utilities.RectangularRadius(item2.Size, d, du);
                     sumRadii = r1 + r2;
                     break;
                  }
               default:  // ExtentType.None
                  {
                     sumRadii = 0.0;
                     break;
                  }
            }
            return sumRadii;
         }

         #endregion
      }

      // A hierarchy of clumps for the RepulsionMethodEnum.ClumpTree repulsion method
      private class ClumpTree
      {
         #region Fields

         // The force simulator used to compute the position of the vertices
         private ForceSimulator simulator;

         // The clump hierarchy
         private Clump mobjTopClump;  // top dump in a hierarchy of clumps
         /// <summary>
         /// Incremented for every clump created, leaves first, so leaves get ids 1 to n and
         /// internal clumps follow on from there.
         /// </summary>
         private int mlngClumpCount;    // the highest clump id
         /// <summary>
         /// Leaves in the order BuildClumpTree last sorted them; the cached repulsion path walks
         /// this list.
         /// </summary>
         private List<Clump> mobjLeafClumps;  // leaf clumps in clump hierarchy

         // The target length for any edge
         private double mdblTargetLength;
         private double mdblTargetLengthSquared;

         // Characteristic distance
         private double mdblDelta;
         /// <summary>
         /// Squared opening ratio used by Clump.ComputeInteractions; 0.09 by default.
         /// </summary>
         private double mdblDeltaSquared;

         // The repulsion computation frequency
         private int mlngRepulsionFrequency;
         /// <summary>
         /// Countdown to the next exact repulsion pass; reaching zero triggers one.
         /// </summary>
         private int mlngRepulsionCount;
         #endregion

         #region Accessing

         public ForceSimulator Simulator
         {
            get { return simulator; }
         }

         // The target length for any edge
         public double TargetLength
         {
            get { return mdblTargetLength; }
         }
         public double TargetLengthSquared
         {
            get { return mdblTargetLengthSquared; }
         }

         // Characteristic distance
         public double Delta
         {
            get { return mdblDelta; }
            // Keeps the squared value in step, because the opening test compares squares.
            set
            {
               mdblDelta = value;
               mdblDeltaSquared = mdblDelta * mdblDelta;
            }
         }
         public double DeltaSquared
         {
            get { return mdblDeltaSquared; }
         }

         // The repulsion computation frequency
         public int RepulsionFrequency
         {
            get { return this.mlngRepulsionFrequency; }
            // Resetting the countdown to 1 makes the next ComputeRepulsions call exact.
            set
            {
               mlngRepulsionFrequency = value;
               mlngRepulsionCount = 1;
            }
         }

         #endregion

         #region Constructors

         // Constructor
         public ClumpTree(ForceSimulator fsim)
         {
            // Store the associated simulator
            simulator = fsim;

            // Initialize to common values
            mdblTargetLength = fsim.TargetLength;
            mdblTargetLengthSquared = mdblTargetLength * mdblTargetLength;
            mdblDelta = 0.3;
            mdblDeltaSquared = mdblDelta * mdblDelta;
            // Exact repulsions on one call in four; the calls between reuse the leaf repulsions of
            // the last exact pass.
            mlngRepulsionFrequency = 4;
            mlngRepulsionCount = 1;

            // Create a collection of leaf Clumps
            int n = fsim.ForceItemCount;
            mobjLeafClumps = new List<Clump>(n);
            mlngClumpCount = 0;
            // One leaf per item in ForceItems order, each copying its item's current position.
            foreach (ForceItem fitem in fsim.ForceItems)
            {
               mlngClumpCount++;
               Clump cump = new Clump(fitem, mlngClumpCount);
               mobjLeafClumps.Add(cump);
            }

            // Create the tree of clumps
            mobjTopClump = (n > 0) ? BuildClumpTree(0, n - 1, 0, 0) : null;
         }

         #endregion

         #region Member methods

         /// <summary>
         /// Builds a balanced binary tree over leaf slots first..last by sorting that range on one
         /// coordinate and splitting at the middle index, alternating x and y per level. With 5
         /// leaves, slots 0..4 are sorted by x and split at 2 into 0..2 and 3..4; 0..2 is then
         /// sorted by y and split into 0..1 and 2. A two-leaf range becomes one parent directly,
         /// and a single leaf is returned as it is. The sort reorders mobjLeafClumps in place.
         /// </summary>
         private Clump BuildClumpTree(int lngFirstIndex, int lngLastIndex,
                                      int lngClumpLevel, int lngSortCoord)
         {
            Clump cump;

            // Sort
            int n = lngLastIndex - lngFirstIndex + 1;
            NgList.Sort(mobjLeafClumps, lngFirstIndex, n,
                        new ClumpComparer(lngSortCoord));
            if (n == 1)
            {
               cump = mobjLeafClumps[lngFirstIndex];
            }
            else if (n == 2)
            {
               Clump objLeftClump = mobjLeafClumps[lngFirstIndex];
               Clump objRightClump = mobjLeafClumps[lngLastIndex];
               mlngClumpCount++;
               cump = new Clump(objLeftClump, objRightClump, mlngClumpCount);
            }
            else
            {
               // The coordinate alternates 0, 1, 0, ... with depth.
               int lngNextSortCoord = (lngSortCoord + 1) % 2;
               int lngSplitIndex = (lngFirstIndex + lngLastIndex) / 2;
               Clump objLeftClump = BuildClumpTree(lngFirstIndex, lngSplitIndex, 
                                                   lngClumpLevel + 1, lngNextSortCoord);
               Clump objRightClump = BuildClumpTree(lngSplitIndex + 1, lngLastIndex,
                                                    lngClumpLevel + 1, lngNextSortCoord);
               mlngClumpCount++;
               cump = new Clump(objLeftClump, objRightClump, mlngClumpCount);
            }

            return cump;
         }

         /// <summary>
         /// The countdown starts at 1, so the first call is exact; with frequency 4, calls then run
         /// exact, cached, cached, cached, exact and so on. A cached call adds each leaf's
         /// Repulsion from the last exact pass to its item without recomputing, so items that moved
         /// since then keep the old push.
         /// </summary>
         public void ComputeRepulsions(double dblAlpha)
         {
            // For faster time, compute exact repulsions infrequently
            mlngRepulsionCount--;
            if (mlngRepulsionCount == 0)
            {
               // An empty graph has no top clump and no leaves, so no repulsion is added.
               if (mobjTopClump != null)
               {
                  mobjTopClump.ComputeRepulsiveForces(dblAlpha, this);
               }
               mlngRepulsionCount = mlngRepulsionFrequency;
            }
            else
            {
               foreach (Clump cump in mobjLeafClumps)
               {
                  cump.GetRepulsions();
               }
            }
         }

         #endregion
      }

      // A clump of vertices
      private class Clump : IRect
      {
         #region Fields

         private int mlngId;
         private double[] mdblPosition = new double[2];
         private double[] mdblRepulsion = new double[2];
         private int mlngCount;
         /// <summary>
         /// Radius of a circle enclosing the children's circles; 0 for a leaf.
         /// </summary>
         private double mdblRadius;
         private double mdblRadiusSquared;
         /// <summary>
         /// Squared distance to the nearest clump met during the last exact pass; SetPositions
         /// starts it at 1e80 so any real distance is smaller.
         /// </summary>
         private double mdblNearDistSquared;

         /// <summary>
         /// Nearest clump recorded in ComputeInteractions; Grab uses it to regroup the tree.
         /// </summary>
         private Clump mobjNearClump;
         private Clump mobjUpClump;
         private Clump mobjLeftClump;
         private Clump mobjRightClump;
         private ForceItem mobjLeafItem;
         /// <summary>
         /// True on every clump along the path Rearrange is currently walking, and on a parent just
         /// moved by Grab; Grab refuses a near clump that is tagged.
         /// </summary>
         private bool mblnTag;
         private double mdblRadiusHK;
         #endregion

         #region IRect methods

         public double[] Size { get { return null; } }
         public double RadiusHK { get { return mdblRadiusHK; } }

         #endregion

         #region Accessing

         public double[] Position
         {
            get { return mdblPosition; }
         }

         public double[] Repulsion
         {
            get { return mdblRepulsion; }
         }

         public int Count
         {
            get { return mlngCount; }
         }

         public double Radius
         {
            get { return mdblRadius; }
         }

         public double RadiusSquared
         {
            get { return mdblRadiusSquared; }
         }

         public double NearDistSquared
         {
            get { return mdblNearDistSquared; }
            set { mdblNearDistSquared = value;   }
         }

         public Clump NearClump
         {
            get { return mobjNearClump; }
            set { mobjNearClump = value;   }
         }

         public Clump UpClump
         {
            get { return mobjUpClump; }
            set { mobjUpClump = value; }
         }

         public Clump LeftClump
         {
            get { return mobjLeftClump; }
            set { mobjLeftClump = value; }
         }

         public Clump RightClump
         {
            get { return mobjRightClump; }
            set { mobjRightClump = value; }
         }

         public ForceItem LeafItem
         {
            get { return mobjLeafItem; }
         }

         /// <summary>
         /// Counts leaves by walking the subtree, unlike Count, which is stored and refreshed only
         /// by SetPositions.
         /// </summary>
         public int LeafCount
         {
            get
            {
               int n;
               if (IsLeaf)
               {
                  n = 1;
               }
               else
               {
                  n = mobjLeftClump.LeafCount + mobjRightClump.LeafCount;
               }
               return n;
            }
         }

         public bool IsRoot
         {
            get { return mobjUpClump == null; }
         }

         public bool IsLeaf
         {
            get { return mobjLeafItem != null; }
         }

         public bool IsNonLeaf
         {
            get { return mobjLeafItem == null; }
         }

         public bool Tag
         {
            get { return mblnTag; }
            set { mblnTag = value; }
         }

         #endregion

         #region Constructor

         // Constructors

         public Clump(ForceItem vp, int lngId)
         {
            mlngId = lngId;

            // A leaf copies its item's position at creation, links to the item and has count 1 and
            // radius 0.
            mdblPosition[0] = vp.Position[0];
            mdblPosition[1] = vp.Position[1];

            mdblRepulsion[0] = 0.0;
            mdblRepulsion[1] = 0.0;

            mlngCount = 1;
            mdblRadius = 0.0;
            mdblRadiusSquared = mdblRadius * mdblRadius;

            mdblNearDistSquared = 0.0;
            mobjNearClump = null;

            mobjUpClump = null;
            mobjLeftClump = null;
            mobjRightClump = null;

            mobjLeafItem = vp;

            mblnTag = false;
         
            mdblRadiusHK = vp.RadiusHK;
         }

         /// <summary>
         /// Parent of two clumps: its position is the count-weighted mean of the children, its
         /// radius that of the smallest circle enclosing both children's circles, and both children
         /// are linked up to it. Leaves at (0,0) and (10,0) give position (5,0) and radius (10 + 0
         /// + 0)/2 = 5; that clump of 2 joined with a leaf at (20,0) gives position (10,0) and
         /// radius (15 + 5 + 0)/2 = 10.
         /// </summary>
         public Clump(Clump objLeftClump, Clump objRightClump, int lngId)
         {
            mlngId = lngId;

            int n1 = objLeftClump.Count;
            int n2 = objRightClump.Count;
            int n = n1 + n2;
            double r1 = objLeftClump.Radius;
            double r2 = objRightClump.Radius;
            double[] mu1 = objLeftClump.Position;
            double[] mu2 = objRightClump.Position;
            double[] du = new double[2];
            du[0] = mu1[0] - mu2[0];
            du[1] = mu1[1] - mu2[1];

            double dblWeight1 = (double)n1 / n;
            double dblWeight2 = (double)n2 / n;

            mdblPosition[0] = dblWeight1 * mu1[0] + dblWeight2 * mu2[0];
            mdblPosition[1] = dblWeight1 * mu1[1] + dblWeight2 * mu2[1];

            mdblRepulsion[0] = mdblRepulsion[1] = 0.0;

            mlngCount = n;
            mdblRadius = (Utilities.VecLen(du) + r1 + r2)/2.0;
            mdblRadiusSquared = mdblRadius * mdblRadius;

            mdblNearDistSquared = 0.0;
            mobjNearClump = null;

            mobjUpClump = null;

            mobjLeftClump = objLeftClump;
            objLeftClump.UpClump = this;

            mobjRightClump = objRightClump;
            objRightClump.UpClump = this;

            mobjLeafItem = null;

            mblnTag = false;
            
            // Harel-Koren radius averaged by item count, like the position.
            mdblRadiusHK = dblWeight1 * objLeftClump.RadiusHK + dblWeight2 * objRightClump.RadiusHK;
         }

         #endregion

         #region Public methods

         /// <summary>
         /// Unlinks the whole subtree depth first, clearing every link of every clump in it.
         /// </summary>
         public void Destroy()
         {
            if (IsNonLeaf)
            {
               mobjLeftClump.Destroy();
               mobjRightClump.Destroy();
            }
            mobjNearClump = null;
            mobjUpClump = null;
            mobjLeftClump = null;
            mobjRightClump = null;
            mobjLeafItem = null;
         }

         // ComputeRepulsiveForces() is a recursive method that calculates repulsive
         // force on the left clump (mobjLeftClump) and right (mobjRightClump) clumps
         // using a given clump.
         // Parameters :
         // dblAlpha     : Aging factor
         // objClumpTree : ClumpTree

         public void ComputeRepulsiveForces(double dblAlpha,
                                            ClumpTree clumpTree)
         {
            // The four steps must run in this order: positions and counts are refreshed bottom-up
            // and repulsions cleared; pair repulsions are accumulated at the highest level the
            // opening test allows; those values are pushed down to the items; and only then is the
            // tree regrouped, which leaves counts and radii out of date until the next
            // SetPositions.
            SetPositions();
            ComputeRepulsions(dblAlpha, clumpTree);
            GetRepulsions();
            Rearrange();
         }

         #endregion

         #region Member methods

         /// <summary>
         /// Post-order refresh, needed because items have moved and Grab may have changed which
         /// leaves lie under each clump; it also clears repulsion, nearest-clump data and tags for
         /// the coming pass.
         /// </summary>
         private void SetPositions()
         {
            if (IsLeaf)
            {
               mdblPosition[0] = mobjLeafItem.Position[0];
               mdblPosition[1] = mobjLeafItem.Position[1];
               mdblRadius = 0.0;
               mdblRadiusSquared = mdblRadius * mdblRadius;
               mdblRadiusHK = mobjLeafItem.RadiusHK;
            }
            else
            {
               mobjLeftClump.SetPositions();
               mobjRightClump.SetPositions();
               int n1 = mobjLeftClump.Count;
               int n2 = mobjRightClump.Count;
               int n = n1 + n2;
               double r1 = mobjLeftClump.Radius;
               double r2 = mobjRightClump.Radius;
               double[] mu1 = mobjLeftClump.Position;
               double[] mu2 = mobjRightClump.Position;
               double[] du = new double[3];
               du[0] = mu1[0] - mu2[0];
               du[1] = mu1[1] - mu2[1];

               double dblWeight1 = (double)n1 / n;
               double dblWeight2 = (double)n2 / n;

               mdblPosition[0] = dblWeight1 * mu1[0] + dblWeight2 * mu2[0];
               mdblPosition[1] = dblWeight1 * mu1[1] + dblWeight2 * mu2[1];

               mlngCount = n;
               mdblRadius = (Utilities.VecLen(du) + r1 + r2)/2.0;
               mdblRadiusSquared = mdblRadius * mdblRadius;

               // The same count-weighted average as in the constructor.
               mdblRadiusHK = (n1 * mobjLeftClump.RadiusHK + n2 * mobjRightClump.RadiusHK)/(n1 + n2);
            }

            // Clearing leaves here also drops the cached sums that the calls between exact passes
            // reused.
            mdblRepulsion[0] = mdblRepulsion[1] = 0.0;
            mdblNearDistSquared = 1.0e+80;
            mobjNearClump = null;
            mblnTag = false;
         }

         /// <summary>
         /// Each internal clump lets its two subtrees handle their own pairs first, then makes the
         /// left subtree interact with the right, so each pair of leaves is covered through the one
         /// clump where their paths meet.
         /// </summary>
         private void ComputeRepulsions(double dblAlpha,
                                        ClumpTree clumpTree)
         {
            if (IsNonLeaf)
            {
               mobjLeftClump.ComputeRepulsions(dblAlpha, clumpTree);
               mobjRightClump.ComputeRepulsions(dblAlpha, clumpTree);
               mobjLeftClump.ComputeInteractions(mobjRightClump, dblAlpha,
                                                 clumpTree);
            }
         }

         /// <summary>
         /// Compares this clump with clump2 using squared distances: a clump is opened when radius²
         /// &gt; 0.09·dd, that is, when its radius exceeds 0.3 times the distance, and the larger
         /// clump is opened first. Radius 10 at distance 20 opens (100 &gt; 36); at distance 50 it
         /// does not (100 &lt; 225), and if clump2 passes too they interact as wholes. Leaves have
         /// radius 0 and are never opened. Each side also records the other as nearest if it is
         /// closer than any seen so far.
         /// </summary>
         private void ComputeInteractions(Clump clump2, double alpha,
                                          ClumpTree clumpTree)
         {
            Clump clump1 = this;
            double[] vecThis2Clump2 = new double[2];
            vecThis2Clump2[0] = clump1.Position[0] - clump2.Position[0];
            vecThis2Clump2[1] = clump1.Position[1] - clump2.Position[1];
            double dd = Utilities.VecNorm(vecThis2Clump2);
            // Coinciding centers get the vector (1,1), squared length 2, so the interaction has a
            // direction and a nonzero distance.
            if (dd < 1.0e-20)
            {
               vecThis2Clump2[0] = vecThis2Clump2[1] = 1.0;
               dd = Utilities.VecNorm(vecThis2Clump2);
            }

            if (dd < clump1.NearDistSquared)
            {
               clump1.NearClump = clump2;
               clump1.NearDistSquared = dd;
            }
            if (dd < clump2.NearDistSquared)
            {
               clump2.NearClump = clump1;
               clump2.NearDistSquared = dd;
            }

            double deltaSquaredDD = dd * clumpTree.DeltaSquared;
            if ((clump1.RadiusSquared > deltaSquaredDD) &&
                (clump1.RadiusSquared > clump2.RadiusSquared))
            {
               clump1.LeftClump.ComputeInteractions(clump2, alpha, clumpTree);
               clump1.RightClump.ComputeInteractions(clump2, alpha, clumpTree);
            }
            else if (clump2.RadiusSquared > deltaSquaredDD)
            {
               clump1.ComputeInteractions(clump2.LeftClump, alpha, clumpTree);
               clump1.ComputeInteractions(clump2.RightClump, alpha, clumpTree);
            }
            else
            {
               // Left and right openings are transversable, compute
               clumpTree.Simulator.PairwiseInteraction(clump1, clump2, alpha, dd,
                                                       vecThis2Clump2);
            }
         }

         /// <summary>
         /// Adds each clump's accumulated repulsion to both children and recurses, so a leaf ends
         /// with the sum from all its ancestors and adds it to its item's force. The leaf keeps
         /// that sum in Repulsion, which the cached calls of ClumpTree.ComputeRepulsions reuse.
         /// </summary>
         public void GetRepulsions()
         {
            if (IsLeaf)
            {
               mobjLeafItem.Force[0] += mdblRepulsion[0];
               mobjLeafItem.Force[1] += mdblRepulsion[1];
               return;
            }

            // Add repulsion to children
            mobjLeftClump.Repulsion[0] += mdblRepulsion[0];
            mobjLeftClump.Repulsion[1] += mdblRepulsion[1];
            mobjLeftClump.GetRepulsions();

            mobjRightClump.Repulsion[0] += mdblRepulsion[0];
            mobjRightClump.Repulsion[1] += mdblRepulsion[1];
            mobjRightClump.GetRepulsions();
         }

         /// <summary>
         /// Pre-order walk: each clump is tagged while it and its subtree are processed, tries one
         /// Grab, then recurses; the tag is cleared on the way back.
         /// </summary>
         private void Rearrange()
         {
            mblnTag = true;

            Grab();

            if (IsNonLeaf)
            {
               mobjLeftClump.Rearrange();
               mobjRightClump.Rearrange();
            }

            mblnTag = false;
         }

         /// <summary>
         /// If this clump's center is farther (squared) from its parent's center than from its
         /// nearest clump, it moves next to that clump. Its old slot under its parent takes the
         /// near clump's parent, it takes the near clump's sibling's slot, and that sibling moves
         /// up into the slot the near clump's parent left under the grandparent, so this clump and
         /// its near clump become siblings. It declines when a link is missing, the near clump is
         /// tagged, the near clump has no parent or grandparent, or the two are already siblings.
         /// </summary>
         private bool Grab()
         {
            Clump clump = this;
            Clump upClump = clump.UpClump;
            Clump nearClump = clump.NearClump;

            if ((upClump == null) || (nearClump == null))
            {
               return false;
            }
            
            if (nearClump.Tag)
            {
               return false;
            }
            
            // Jump up if the clump is farther away from its down-clump
            // than from its near to jump up to the next grand-down-clump
            double[] dt = new double[2];
            // Both sides of the test are squared: NearDistSquared from this pass against the
            // squared distance to the parent's center.
            dt[0] = clump.Position[0] - upClump.Position[0];
            dt[1] = clump.Position[1] - upClump.Position[1];
            double tt = Utilities.VecNorm(dt);
            if (clump.NearDistSquared < tt)
            {
               Clump upNearClump, upNearUpClump;
               Clump nearSibling;
               upNearClump = nearClump.UpClump;
               if (upNearClump == null)
               {
                  return false;
               }
               upNearUpClump = upNearClump.UpClump;
               if (upNearUpClump == null)
               {
                  return false;
               }

               if (nearClump == upNearClump.RightClump)
               {
                  nearSibling = upNearClump.LeftClump;
               }
               else
               {
                  nearSibling = upNearClump.RightClump;
               }

               if (clump.UpClump == nearClump.UpClump)
               {
                  return false;
               }

               if (clump == upClump.LeftClump)
               {
                  upClump.LeftClump = upNearClump;
               }
               else
               {
                  upClump.RightClump = upNearClump;
               }
               
               upNearClump.UpClump = upClump;

               if (nearClump == upNearClump.RightClump)
               {
                  upNearClump.LeftClump = clump;
               }
               else
               {
                  upNearClump.RightClump = clump;
               }     
               
               clump.UpClump = upNearClump;

               if (upNearClump == upNearUpClump.RightClump)
               {
                  upNearUpClump.RightClump = nearSibling;
               }
               else
               {
                  upNearUpClump.LeftClump = nearSibling;
               }

               nearSibling.UpClump = upNearUpClump;
               // Tagging the moved parent keeps it from being chosen as a near clump again in this
               // pass; counts, radii and positions of the moved clumps stay stale until the next
               // SetPositions.
               upNearClump.Tag = true;

               // The near links of all six clumps are cleared so none of them grabs again using
               // links from before the move.
               clump.NearClump = null;
               nearClump.NearClump = null;
               upClump.NearClump = null;
               upNearClump.NearClump = null;
               upNearUpClump.NearClump = null;
               nearSibling.NearClump = null;
               return true;
            }
            return false;
         }

         public void PrintToFile(String strPathName)
         {
         }

         #endregion
      }

      // A clump comparer class
      private class ClumpComparer : IComparer<Clump>
      {
         #region Fields

         private int mlngSortCoord;

         #endregion

         #region Constructor

         public ClumpComparer(int lngSortCoord)
         {
            mlngSortCoord = lngSortCoord;
         }

         #endregion

         #region IComparer implementation

         // A compare method used by the sorting method
         public int Compare(Clump objClump1, Clump objClump2)
         {
            // Orders clumps by the chosen coordinate, 0 for x and 1 for y; equal values,
            // comparisons involving NaN and any exception all yield 0.
            int lngRetVal = 0;
            try
            {
               if (objClump1.Position[mlngSortCoord] <
                   objClump2.Position[mlngSortCoord])
               {
                  lngRetVal = -1;
               }
               else if (objClump1.Position[mlngSortCoord] >
                        objClump2.Position[mlngSortCoord])
               {
                  lngRetVal = 1;
               }
               else
               {
                  lngRetVal = 0;
               }
            }
            catch (Exception)
            {
               lngRetVal = 0;
            }
            return lngRetVal;
         }

         #endregion
      }

      // A quadtree for the RepulsionMethodEnum.QuadTree repulsion method
      private class QuadTree
      {
         #region Fields

         private ForceSimulator simulator;
         /// <summary>
         /// Opening ratio and its square, compared against the squared cell width over the squared
         /// distance.
         /// </summary>
         private double theta, thetaSquared;
         /// <summary>
         /// Bounds of the root square, set by Init from the current item positions.
         /// </summary>
         private double xMin, xMax;
         private double yMin, yMax;
         private QuadCell root;
         /// <summary>
         /// Pool of reclaimed cells that GetQuadCell reuses, so rebuilding the tree on every
         /// evaluation reuses cells instead of allocating new ones.
         /// </summary>
         private List<QuadCell> nodes;
         /// <summary>
         /// Separate generator used only for the offsets in ForceHelper.
         /// </summary>
         private Random rand;

         #endregion

         #region Properties

         public double Theta
         {
            get { return theta; }
         }

         #endregion

         #region Constructor

         public QuadTree(ForceSimulator fsim) : this(fsim, -1.0)
         {
         }

         /// <summary>
         /// A ratio of zero or less falls back to 0.7; the root made here is replaced by Init
         /// before any use.
         /// </summary>
         public QuadTree(ForceSimulator fsim, double theta)
         {
            simulator = fsim;
            if (theta > 0.0)
            {
               this.theta = theta;
            }
            else
            {
               this.theta = 0.7;
            }
            thetaSquared = this.theta * this.theta;
            nodes = new List<QuadCell>();
            root = GetQuadCell();
            rand = new Random(12345678);
         }

         #endregion

         #region Methods

         /// <summary>
         /// Only the root's width is set here; each child gets half its parent's width when
         /// InsertHelper creates it.
         /// </summary>
         private void SetBounds(double xMin, double yMin, double xMax, double yMax)
         {
            this.xMin = xMin;
            this.yMin = yMin;
            this.xMax = xMax;
            this.yMax = yMax;
            root.cellSize = xMax - xMin;
         }

         /// <summary>
         /// Returns every cell of the current tree to the pool, then takes a fresh root from it.
         /// </summary>
         public void Clear()
         {
            ClearHelper(root);
            root = GetQuadCell();
         }

         /// <summary>
         /// Reclaims the children before the cell itself.
         /// </summary>
         private void ClearHelper(QuadCell n)
         {
            for (int i=0; i < n.children.Length; i++)
            {
               if (n.children[i] != null)
               {
                  ClearHelper(n.children[i]);
               }
            }
            ReclaimQuadCell(n);
         }

         /// <summary>
         /// Rebuilds the tree on every call: clear it, fit a square around all current positions,
         /// insert every item, then compute masses bottom-up. Items spanning 100 wide and 40 high
         /// from (0,0) get the square (0,0)-(100,100).
         /// </summary>
         public void Init()
         {
            Clear();
            double minx = double.MaxValue;
            double miny = double.MaxValue;
            double maxx = double.MinValue;
            double maxy = double.MinValue;

            foreach (ForceItem item in simulator.ForceItems)
            {
               double x = item.Position[0];
               double y = item.Position[1];
               minx = (x < minx) ? x : minx;
               miny = (y < miny) ? y : miny;
               maxx = (x > maxx) ? x : maxx;
               maxy = (y > maxy) ? y : maxy;
            }

            // Squarify the bounds
            double w = maxx - minx;
            double h = maxy - miny;
            // The shorter side is stretched to match the longer, so every split yields square
            // cells, which the opening tests rely on by using a single width.
            if (w > h)
            {
               maxy = miny + w; 
            }
            else
            {
               maxx = minx + h; 
            }
            SetBounds(minx, miny, maxx, maxy);
            
            // Insert all ForceItems
            foreach (ForceItem item in simulator.ForceItems)
            {
               Insert(item);
            }
            
            CalculateMass(root);
         }

         private void Insert(ForceItem item)
         {
            try
            {
               Insert(item, root, xMin, yMin, xMax, yMax);
            }
            catch (StackOverflowException)
            {
            }
         }

         /// <summary>
         /// An empty leaf takes the item. An occupied leaf either keeps its item and sends the new
         /// one into a child, when the two lie within 0.01 on both axes, or sends both down, which
         /// repeats until they reach different quadrants. A cell that already has children forwards
         /// the item, so a cell can hold an item and also have children.
         /// </summary>
         private void Insert(ForceItem p, QuadCell n, double x1, double y1, double x2, double y2)
         {
            if (n.hasChildren)
            {
               InsertHelper(p, n, x1, y1, x2, y2);
               return;
            }
            if (n.value != null)
            {
               if (IsSameLocation(n.value, p))
               {
                  InsertHelper(p, n, x1, y1, x2, y2);
               }
               else
               {
                  ForceItem v = n.value;
                  n.value = null;
                  InsertHelper(v, n, x1, y1, x2, y2);
                  InsertHelper(p, n, x1, y1, x2, y2);
               }
            }
            else
            {
               n.value = p;
            }
         }

         /// <summary>
         /// Items closer than 0.01 on both axes share a cell chain, which keeps near-coinciding
         /// items from splitting cells without end.
         /// </summary>
         private bool IsSameLocation(ForceItem f1, ForceItem f2)
         {
            double ff = 0.01;
            double dx = Math.Abs(f1.Position[0] - f2.Position[0]);
            double dy = Math.Abs(f1.Position[1] - f2.Position[1]);
            return dx < ff && dy < ff;
         }

         /// <summary>
         /// Picks quadrant index 0 to 3 as the x bit plus twice the y bit, narrows the bounds to
         /// that quadrant, creates the child if needed and recurses. With bounds (0,0)-(100,100),
         /// an item at (70,20) gets index 1 and bounds x 50..100, y 0..50 in a new cell of width
         /// 50; points on a split line go to the upper half.
         /// </summary>
         private void InsertHelper(ForceItem p, QuadCell n, double x1, double y1, double x2, double y2)
         {
            double px = p.Position[0];
            double py = p.Position[1];
            double splitX = (x1 + x2)/2;
            double splitY = (y1 + y2)/2;
            int i = (px >= splitX ? 1 : 0) + (py >= splitY ? 2 : 0);
            if (i == 1 || i == 3)
            {
               x1 = splitX;
            }
            else
            {
               x2 = splitX;
            }
            if (i > 1)
            {
               y1 = splitY;
            }
            else
            {
               y2 = splitY;
            }
            if (n.children[i] == null)
            {
               n.children[i] = GetQuadCell(x2 - x1);
               n.hasChildren = true;
            }
            Insert(p, n.children[i], x1, y1, x2, y2);
         }

         /// <summary>
         /// Post-order: sums mass and the mass-weighted center, counts items, and averages Size and
         /// Harel-Koren radius by count, combining the children with the cell's own item if it has
         /// one. Two unit-mass items at (0,0) and (10,0) give mass 2, center (5,0) and count 2.
         /// </summary>
         private void CalculateMass(QuadCell n)
         {
            n.mass = 0.0;
            double sx = 0.0;
            double sy = 0.0;
            n.count = 0.0;
            double wx = 0.0;
            double wy = 0.0;
            n.RadiusHK = 0.0;
            if (n.hasChildren)
            {
               for (int i = 0; i < n.children.Length; ++i)
               {
                  if (n.children[i] != null)
                  {
                     CalculateMass(n.children[i]);
                     n.mass += n.children[i].mass;
                     sx += n.children[i].mass * n.children[i].com[0];
                     sy += n.children[i].mass * n.children[i].com[1];

                     n.count += n.children[i].count;
                     wx += n.children[i].count * n.children[i].Size[0];
                     wy += n.children[i].count * n.children[i].Size[1];

                     n.RadiusHK += n.children[i].count * n.children[i].RadiusHK;
                  }
               }
            }
            if (n.value != null)
            {
               n.mass += n.value.Mass;
               sx += n.value.Mass * n.value.Position[0];
               sy += n.value.Mass * n.value.Position[1];

               n.count++;
               wx += n.value.Size[0];
               wy += n.value.Size[1];

               n.RadiusHK += n.value.RadiusHK;
            }
            n.com[0] = sx / n.mass;
            n.com[1] = sy / n.mass;

            n.Size[0] = wx / n.count;
            n.Size[1] = wy / n.count;
            n.RadiusHK = n.RadiusHK / n.count;
         }

         /// <summary>
         /// Rebuilds the tree from the current positions, then runs one traversal per item, each
         /// adding only to that item's force.
         /// </summary>
         public void ComputeRepulsions(double alpha)
         {
            Init();
            foreach (ForceItem item in simulator.ForceItems)
            {
               GetForce(item, alpha);
            }
         }

         private void GetForce(ForceItem item, double alpha)
         {
            try
            {
               ForceHelper(item, root, 
                           alpha, 
                           xMin, yMin, xMax, yMax);
            }
            catch (StackOverflowException)
            {
            }
         }

         /// <summary>
         /// Summarizes a cell as one body when it is a leaf holding another item, or when its
         /// squared width is below theta² times the squared distance to its center of mass; width
         /// 50 at distance 100 with theta 0.7 gives 2500 &lt; 4900. Otherwise it recurses into the
         /// child quadrants, rebuilding each child's bounds from the split lines.
         /// </summary>
         private void ForceHelper(ForceItem item, QuadCell n, double alpha, double x1, double y1, double x2, double y2)
         {
            double[] dir = new double[2];
            dir[0] = n.com[0] - item.Position[0];
            dir[1] = n.com[1] - item.Position[1];
            double distSquared = (dir[0] * dir[0] + dir[1] * dir[1]);
            bool randomized = false;
            // When the item sits exactly on the center of mass, a random offset of at most 0.01
            // per axis supplies a direction, and the cell must then be opened instead of
            // summarized; a leaf holding only the item itself ends here with no force.
            if (distSquared == 0.0)
            {
               // randomize a bit
               dir[0] = (rand.NextDouble() - 0.5) / 50.0;
               dir[1] = (rand.NextDouble() - 0.5) / 50.0;
               distSquared = (dir[0] * dir[0] + dir[1] * dir[1]);
               randomized = true;
            }

            double size = (x2 - x1) * (x2 - x1);
            if ((!n.hasChildren && n.value != item) ||
                (!randomized && size < thetaSquared * distSquared))
            {
               simulator.PairwiseInteraction(item, n, alpha, distSquared, dir);
               return;
            }

            // If the item is not this node's value (if this node has one)
            // recurse through the children, accumulating forces.
            if (n.hasChildren)
            {
               double splitx = (x1 + x2)/2.0;
               double splity = (y1 + y2)/2.0;
               for (int i = 0; i < n.children.Length; ++i)
               {
                  if (n.children[i] != null)
                  {
                     ForceHelper(item,
                                 n.children[i],
                                 alpha,
                                 (i == 1 || i == 3) ? splitx : x1,
                                 (i > 1) ? splity : y1,
                                 (i == 1 || i == 3) ? x2 : splitx,
                                 (i > 1) ? y2 : splity);
                  }
               }

               // If this node is internal, check the value as well.
               // If this interior node is a leaf, then force got
               // computed twice above.
               if (n.value != null && n.value != item)
               {
                  simulator.PairwiseInteraction(item, n, alpha, distSquared, dir);
               }
            }
         }

         private QuadCell GetQuadCell()
         {
            return GetQuadCell(0.0);
         }

         /// <summary>
         /// Pops the last pooled cell or allocates one; pooled cells were reset by ReclaimQuadCell,
         /// so only the width needs setting.
         /// </summary>
         private QuadCell GetQuadCell(double cellSize)
         {
            QuadCell cell = null;
            if (nodes.Count > 0)
            {
               int count = nodes.Count - 1;
               cell = nodes[count];
               NgList.RemoveAt(nodes, count);
            }
            else
            {
               cell = new QuadCell();
            }
            cell.cellSize = cellSize;
            return cell;
         }

         /// <summary>
         /// Resets every field and clears the child links before pooling, so a reused cell starts
         /// empty.
         /// </summary>
         private void ReclaimQuadCell(QuadCell n)
         {
            n.cellSize = 0.0;
            n.mass = 0.0;
            n.com[0] = 0.0;
            n.com[1] = 0.0;
            n.force[0] = 0.0;
            n.force[1] = 0.0;
            n.count = 0.0;
            n.Size[0] = 0.0;
            n.Size[1] = 0.0;
            n.RadiusHK = 0.0;
            n.value = null;
            n.hasChildren = false;
            for (int i = 0; i < 4; ++i)
            {
               n.children[i] = null;
            }
            nodes.Add(n);
         }

         /// <summary>
         /// Rebuilds the tree, accumulates cell-against-cell forces into QuadCell.force, then adds
         /// each cell's force to its descendants until it reaches the items; item forces are
         /// changed only in that final push.
         /// </summary>
         public void ComputeRepulsions2(double alpha)
         {
            Init();
            ComputeRepulsions2(root, alpha);
            PushRepulsionsDownTree2(root);
         }

         /// <summary>
         /// Post-order: each internal cell first settles pairs inside each child, then each pair of
         /// its non-null children. A cell's force is cleared on entry, before any ancestor can add
         /// to it, because ancestors handle their child pairs only after recursing.
         /// </summary>
         private void ComputeRepulsions2(QuadCell n, double alpha)
         {
            n.force[0] = 0.0;
            n.force[1] = 0.0;
            if (n.hasChildren)
            {
               for (int i = 0; i < 4; i++)
               {
                  if (n.children[i] != null)
                  {
                     ComputeRepulsions2(n.children[i], alpha);
                  }
               }
               for (int k = 0; k < 4; k++)
               {
                  if (n.children[k] != null)
                  {
                     for (int l = k + 1; l < 4; l++)
                     {
                        if (n.children[l] != null)
                        {
                           ComputeInteractions2(n.children[k],
                                                n.children[l], alpha);
                        }
                     }
                  }
               }
            }
         }

         /// <summary>
         /// A cell can act as a whole when it is childless or its squared width is below theta²
         /// times the squared distance between centers. If both can, they interact directly;
         /// otherwise the cell that cannot is split, or, when neither can, the wider one, with n2
         /// split on a tie. With theta 0.4, two cells of width 10 whose centers are 30 apart
         /// interact directly (100 &lt; 144); at 20 apart the test fails (100 &gt; 64) and one is
         /// split.
         /// </summary>
         private void ComputeInteractions2(QuadCell n1, QuadCell n2, double alpha)
         {
            double[] dir = new double[2];
            dir[0] = n2.com[0] - n1.com[0];
            dir[1] = n2.com[1] - n1.com[1];
            double distSquared = (dir[0] * dir[0] + dir[1] * dir[1]);
            bool n1Opens = !n1.hasChildren || n1.cellSize * n1.cellSize <
                                              thetaSquared * distSquared;
            bool n2Opens = !n2.hasChildren || n2.cellSize * n2.cellSize <
                                              thetaSquared * distSquared;
            if (n1Opens && n2Opens)
            {
               simulator.PairwiseInteraction(n1, n2, alpha, distSquared, dir);
            }
            else if (n1Opens)
            {
               for (int i = 0; i < 4; i++)
               {
                  if (n2.children[i] != null)
                  {
                     ComputeInteractions2(n1, n2.children[i], alpha);
                  }
               }
            }
            else if (n2Opens)
            {
               for (int i = 0; i < 4; i++)
               {
                  if (n1.children[i] != null)
                  {
                     ComputeInteractions2(n1.children[i], n2, alpha);
                  }
               }
            }
            else
            {
               if (n1.cellSize > n2.cellSize)
               {
                  for (int i = 0; i < 4; i++)
                  {
                     if (n1.children[i] != null)
                     {
                        ComputeInteractions2(n1.children[i], n2, alpha);
                     }
                  }
               }
               else
               {
                  for (int i = 0; i < 4; i++)
                  {
                     if (n2.children[i] != null)
                     {
                        ComputeInteractions2(n1, n2.children[i], alpha);
                     }
                  }
               }
            }
         }

         /// <summary>
         /// Pre-order: a cell's force is added to each child before the child passes its total on,
         /// so a leaf's item receives the sum of the forces of all cells on its path from the root.
         /// </summary>
         private void PushRepulsionsDownTree2(QuadCell n)
         {
            if (n.hasChildren)
            {
               for (int i = 0; i < 4; i++)
               {
                  QuadCell c = n.children[i];
                  if (c != null)
                  {
                     c.force[0] += n.force[0];
                     c.force[1] += n.force[1];
                     PushRepulsionsDownTree2(c);
                  }
               }
            }
            else if (n.value != null)
            {
               // Childless cells hold a value after Init, except the root of a graph with no
               // vertices, so the accumulated cell force lands on exactly one item.
               n.value.Force[0] += n.force[0];
               n.value.Force[1] += n.force[1];
            }
         }

         #endregion
      }

      // A QuadCell in a QuadTree
      private class QuadCell : IRect
      {
         #region Fields

         /// <summary>
         /// Width of the square cell; the root's comes from SetBounds and each child's is half its
         /// parent's.
         /// </summary>
         public double cellSize;
         
         public double mass;
         /// <summary>
         /// Mass-weighted center of mass set by CalculateMass.
         /// </summary>
         public double[] com;
         /// <summary>
         /// Per-item repulsion accumulated by the cell-to-cell method and pushed down to the items.
         /// </summary>
         public double[] force;

         /// <summary>
         /// Number of items in the subtree, kept as a double for the averages.
         /// </summary>
         public double count;
         private double[] size;
         private double radiusHK;

         /// <summary>
         /// The item stored in this cell, or null; a cell with children may still hold one.
         /// </summary>
         public ForceItem value;
         public bool hasChildren;
         /// <summary>
         /// Children by quadrant, the x bit plus twice the y bit: 0 low x low y, 1 high x low y, 2
         /// low x high y, 3 high x high y.
         /// </summary>
         public QuadCell[] children;

         #endregion

         #region Constructor

         public QuadCell()
         {
            cellSize = 0.0;
            mass = 0.0;
            com = new double[2];
            force = new double[2];
            count = 0.0;
            size = new double[2];
            radiusHK = 0.0;
            value = null;
            hasChildren = false;
            children = new QuadCell[4];
         }

         #endregion

         #region IRect methods

         public double[] Size { get { return size; }}
         public double RadiusHK { get { return radiusHK; } set { radiusHK = value; } }

         #endregion
      }

      private static class Utilities
      {
         #region Vector methods

         // Compute Euclidean distance between two vectors.
         public static double VecDist(double[] v1, double[] v2)
         {
            double d = 0.0;
            for (int i = 0; i < 2; i++)
            {
               double df = v2[i] - v1[i];
               d += df * df;
            }
            return Math.Sqrt(d);
         }

         // Compute Euclidean norm of a vector v.
         public static double VecLen(double[] v)
         {
            return Math.Sqrt(v[0] * v[0] + v[1] * v[1]);
         }

         // Compute squared Euclidean norm of a vector v.
         public static double VecNorm(double[] v)
         {
            return v[0] * v[0] + v[1] * v[1];
         }

         // Compute dot product of vectors v1 and v2.
         public static double VecDot(double[] v1, double[] v2)
         {
            return v1[0] * v2[0] + v1[1] * v2[1];
         }

         // Compute the z component of the cross product of two vectors.
         public static double VecProd(double[] v1, double[] v2)
         {
            return v1[0] * v2[1] - v1[1] * v2[0];
         }

         // Multiply a vector by a scaler
         public static void VecScale(double dblScale, double[] v)
         {
            v[0] = dblScale * v[0];
            v[1] = dblScale * v[1];
         }

         // Copy v1 into v2.
         public static void VecCopy(double[] v1, double[] v2)
         {
            v2[0] = v1[0];
            v2[1] = v1[1];
         }

         // Create unit vector
         public static double VecUnit(double[] v1, double[] v2)
         {
            // The added 1e-16 avoids division by zero: a zero vector yields (0,0) and a returned
            // length of 1e-16, below the solvers' 1e-10 zero-force test.
            double n = Math.Sqrt(v1[0] * v1[0] + v1[1] * v1[1]) + 1.0e-16;
            v2[0] = v1[0] / (n);
            v2[1] = v1[1] / (n);
            return n;
         }

         // Add a scaled vector to a vector.
         public static void VecIncr(double[] y, double dblScale, double[] x)
         {
            y[0] = y[0] + dblScale * x[0];
            y[1] = y[1] + dblScale * x[1];
         }

         // Compute a random vector of unit length
         public static void VecRandom(double[] v, Random objRandom)
         {
            // Both components are uniform in [-1, 1) before normalizing, so the direction is
            // random and the length is 1 within rounding.
            v[0] = 2.0 * (objRandom.NextDouble()) - 1.0;
            v[1] = 2.0 * (objRandom.NextDouble()) - 1.0;
            //Normalize it
            double n = Math.Sqrt(v[0] * v[0] + v[1] * v[1]) + 1.0e-16;
            v[0] /= n;
            v[1] /= n;
         }

         /// <summary>
         /// With a the diagonal, u = h/a and v = w/a, r = (w·ln((1+u)/(1-u)) +
         /// h·ln((1+v)/(1-v)))/(2π). A unit square has u = v ≈ 0.7071, each log ≈ 1.763, so r ≈
         /// 0.561.
         /// </summary>
         public static double HarelKorenRadius(double w, double h)
         {
            const double TWO_PI = 6.283185307179586;

            double a = Math.Sqrt(w * w + h * h);

            double u = h / a;
            double v = w / a;
            double r_hk = (w * Math.Log((1 + u) / (1 - u)) +
                           h * Math.Log((1 + v) / (1 - v))) / (TWO_PI);

            return r_hk;
         }

         /// <summary>
         /// Distance from a box center to its edge along du: the smaller of |w/dx| and |h/dy|,
         /// times d/2. For size (40,20), du (3,4) and d 5: 40/3 ≈ 13.3 and 20/4 = 5, so r = 5·5/2 =
         /// 12.5, where the direction meets the top edge.
         /// </summary>
         public static double RectangularRadius(double[] size, double d, double[] du)
         {
            double minr = double.MaxValue;
            for (int j = 0; j < 2; j++)
            {
               minr = Math.Min(minr, Math.Abs(size[j] / du[j]));
            }
            double r = d * (minr / 2.0);
            return r;
         }

         /// <summary>
         /// The same radius, with du taken from the center to point p.
         /// </summary>
         public static double RectangularRadius(double[] center, double[] size, double[] p)
         {
            double d = 0.0;
            double[] du = new double[2];
            for (int j = 0; j < 2; j++)
            {
               du[j] = p[j] - center[j];
               d += du[j] * du[j];
            }
            d = Math.Sqrt(d);
            double r = RectangularRadius(size, d, du);
            return r;
         }

         /// <summary>
         /// Distance from an ellipse center to its boundary along du, with semi-axes half of size:
         /// r = d / (2·sqrt((dx/w)² + (dy/h)²)). For size (40,20), du (3,4) and d 5 this gives
         /// about 11.7.
         /// </summary>
         public static double EllipsoidalRadius(double[] size, double d, double[] du)
         {
            double n = 0.0;
            for (int j = 0; j < 2; j++)
            {
               double m = (du[j]/size[j]);
               n += m * m;
            }
            n = 1.0 / (2.0 * Math.Sqrt(n));
            double r = n * d;
            return r;
         }

         /// <summary>
         /// The same radius, with du taken from the center to point p.
         /// </summary>
         public static double EllipsoidalRadius(double[] center, double[] size, double[] p)
         {
            double d = 0.0;
            double[] du = new double[2];
            for (int j = 0; j < 2; j++)
            {
               du[j] = p[j] - center[j];
               d += du[j] * du[j];
            }
            d = Math.Sqrt(d);
            double r = EllipsoidalRadius(size, d, du);
            return r;
         }
         #endregion
      }

      // Solver based class
      private abstract class Solver
      {
         #region Fields

         ForceSimulator mSimulator;
         private bool mConverged;

         #endregion

         #region Abstract methods

         /// <summary>
         /// Performs one step and returns Converged; callers loop until it is true.
         /// </summary>
         public abstract bool ImproveSolution();

         #endregion

         #region Constructor

         protected Solver(ForceSimulator fsim)
         {
            mSimulator = fsim;
            mConverged = false;
         }

         #endregion

         #region Accessing

         public ForceSimulator Simulator
         {
            // The force simulator
            get{ return mSimulator; }
         }

         public bool Converged
         {
            // Has the solver coverged to a solution
            get { return mConverged; }
            // Only subclasses decide convergence.
            protected set { mConverged = value; }
         }

         public int ForceItemCount
         {
            // Gets the number of force items in the solution
            get { return mSimulator.ForceItemCount; }
         }

         public IEnumerable<ForceItem> ForceItems
         {
            // Gets the force items in the solution
            get { return mSimulator.ForceItems; }
         }

         protected int Dimensions
         {
            // Gets the dimensions in the solution
            get { return mSimulator.Dimensions; }
         }

         #endregion
      }

      // IterationMonitor class
      private class IterationMonitor
      {
         #region Fields

         private ForceSimulator mSimulator;
         /// <summary>
         /// Length of the moving-average window for residuals and displacements.
         /// </summary>
         private int mSmoothCount;
         private int mMaxIterations;
         private int mIterationCount;
         private double mInitialResidual;
         private List<double> mResidualArray;
         private List<double> mSmoothedResiduals;
         private List<double> mDisplacementArray;
         private List<double> mSmoothedDisplacements;
         private int mMinimumIteration;
         private double mMinimumResidual;
         private double mMinimumDisplacement;
         /// <summary>
         /// Positions of the best iteration, with x and y interleaved in ForceItems order.
         /// </summary>
         private double[] mMinimumSolution;

         #endregion

         #region Accessing

         public ForceSimulator Simulator
         {
            get { return mSimulator; }
         }

         public int MaxIterations
         {
            get { return mMaxIterations; }
         }

         public int IterationCount
         {
            get { return mIterationCount; }
         }

         public double InitialResidual
         {
            get { return mInitialResidual; }
         }

         public List<double> Residuals
         {
            get { return mResidualArray; }
         }

         public List<double> SmoothedResiduals
         {
            get { return mSmoothedResiduals; }
         }

         public List<double> Displacements
         {
            get { return mDisplacementArray; }
         }

         public List<double> SmoothedDisplacements
         {
            get { return mSmoothedDisplacements; }
         }

         #endregion

         #region Constructor

         /// <summary>
         /// Seeds the best solution with the current positions, so RestoreBestSolution has
         /// positions to restore even before any iteration is recorded.
         /// </summary>
         public IterationMonitor(ForceSimulator fsim, int maxIterations, double initialResidual)
         {
            mSimulator = fsim;
            mSmoothCount = 10;
            mMaxIterations = maxIterations;
            mIterationCount = 0;
            mInitialResidual = initialResidual;
            mResidualArray = new List<double>(maxIterations);
            mSmoothedResiduals = new List<double>(maxIterations);
            mDisplacementArray = new List<double>(maxIterations);
            mSmoothedDisplacements = new List<double>(maxIterations);
            mMinimumIteration = 0;
            mMinimumResidual = initialResidual;
            mMinimumDisplacement = double.MaxValue;
            mMinimumSolution = new double[2 * fsim.ForceItemCount];

            int i = 0;
            foreach (ForceItem item in fsim.ForceItems)
            {
               mMinimumSolution[i++] = item.Position[0];
               mMinimumSolution[i++] = item.Position[1];
            }
         }

         #endregion

         #region Main methods

         // Report next iteration
         public void NextIteration(double residual)
         {
            // Count, histories and best snapshot advance together, so index n of each list refers
            // to the same iteration.
            mIterationCount++;
            AddResidual(residual);
            AddDisplacement();
            UpdateBestSolution();
         }

         // Compute residual
         private void AddResidual(double residual)
         {
            // The residual per item becomes a percentage of the target length capped at 10, and is
            // then averaged with up to nine earlier values; with 20 items, residual 40 and length
            // 80, that is 2 per item, or 2.5.
            double r = residual / mSimulator.ForceItemCount;
            double l = mSimulator.TargetLength;
            r = Math.Min(100.0 * (r / l), 10.0);
            mResidualArray.Add(r);
            int n = mResidualArray.Count;
            int b = Math.Max(0, n - mSmoothCount);
            double s = 0.0;
            for (int i = b; i < n; i++)
            {
               s += mResidualArray[i];
            }
            double sr = s / (n - b);
            mSmoothedResiduals.Add(sr);
         }

         // Compute displacement
         private void AddDisplacement()
         {
            // Same scaling for the mean displacement: with 20 items moving 8 in total and length
            // 80, each moved 0.4 on average, which becomes 0.5.
            double d = CalculateTotalDisplacement();
            double di = d / mSimulator.ForceItemCount;
            double l = mSimulator.TargetLength;
            di = Math.Min(100.0 * (di / l), 10.0);
            mDisplacementArray.Add(di);
            int n = mDisplacementArray.Count;
            int b = Math.Max(0, n - mSmoothCount);
            double s = 0.0;
            for (int i = b; i < n; i++)
            {
               s += mDisplacementArray[i];
            }
            double sr = s / (n - b);
            mSmoothedDisplacements.Add(sr);
         }

         // Calculates displacement of every force item and returns the sum of
         // these displacements.
         private double CalculateTotalDisplacement()
         {
            // Sum of the distances each item moved from PreviousPosition to Position.
            double d = 0.0;
            foreach (ForceItem item in mSimulator.ForceItems)
            {
               double[] prevPt = item.PreviousPosition;
               double[] currPt = item.Position;
               double beh = Utilities.VecDist(prevPt, currPt);
               d += beh;
            }
            return d;
         }

         // Keeps the solution with minimum displacement in arrays
         // minimumResidual          : minimum residual value for the duration of the run
         // minimumDisplacement      : corresponding displacement value
         private void UpdateBestSolution()
         {
            // Compares the latest single-iteration displacement, not the smoothed value; ≤ lets a
            // later iteration with equal displacement replace the saved one.
            int n = mDisplacementArray.Count - 1;
            double di = mDisplacementArray[n];
            if (di <= mMinimumDisplacement)
            {
               mMinimumIteration = mIterationCount;
               mMinimumDisplacement = di;
               mMinimumResidual = mResidualArray[n];
               int i = 0;
               foreach (ForceItem item in mSimulator.ForceItems)
               {
                  mMinimumSolution[i++] = item.Position[0];
                  mMinimumSolution[i++] = item.Position[1];
               }
            }
         }

         // Restores the best solution found during the run.
         public void RestoreBestSolution()
         {
            // Relies on ForceItems enumerating in the same order as when the solution was saved.
            int i = 0;
            foreach (ForceItem item in mSimulator.ForceItems)
            {
               item.Position[0] = mMinimumSolution[i++];
               item.Position[1] = mMinimumSolution[i++];
            }
         }

         // Check convergence critea
         // iteration > maxIterations || (iteration > minConvergedIterations && smoothDisplt < 1.0)
         public bool CheckConvergence()
         {
            // Requires more than 50 iterations for graphs of up to 50 items, and more than 20 for
            // larger ones, before a smoothed displacement of 1.0 or less can end the run; reaching
            // MaxIterations ends it regardless.
            int n = mDisplacementArray.Count - 1;
            double sr = mSmoothedDisplacements[n];

            int minConvergedIterations = (mSimulator.ForceItemCount <= 50) ? 50 : 20;
            bool done = (mIterationCount >= mMaxIterations ||
                         (sr <= 1.0 && mIterationCount > minConvergedIterations));
            return done;
         }

         #endregion
      }

      // A two dimensional solver for Classic Peacock layout problem
      private class GEMSolver2D : Solver
      {
         #region Fields

         const double PI = 3.141592653589793;
         const double TWO_PI = 6.283185307179586;
         double mTargetLength;
         double mTargetLengthSquared;
         double mInitialTemperature;
         double mMinTemperature;
         double mMaxTemperature;
         double mCurrentTemperature;
         int mMinIterations;
         int mMaxIterations;
         int mIterationCount;
         /// <summary>
         /// cos 22.5° ≈ 0.924: a dot product of unit directions above it means the direction turned
         /// by less than 22.5°, and one below its negative means it reversed to within 22.5°.
         /// </summary>
         readonly double CRITICAL_VALUE = Math.Cos(0.39269908175);  // PI/8 --- 22.5 degrees

         #endregion

         #region Accessing

         public double TargetLength
         {
            get { return mTargetLength; }
         }

         public int MaxIterations
         {
            get { return mMaxIterations; }
            set { mMaxIterations = value; }
         }

         public int IterationCount
         {
            get { return mIterationCount; }
         }

         #endregion

         #region Constructor

         /// <summary>
         /// Temperatures scale with the target length: with 80 the floor is 1.6, the ceiling starts
         /// at 240 and items start at 8. Fixed items get temperature 0, and all impulses and forces
         /// are cleared.
         /// </summary>
         public GEMSolver2D(ForceSimulator fsim) : base(fsim)
         {
            mTargetLength = fsim.TargetLength;
            mTargetLengthSquared = mTargetLength * mTargetLength;

            Converged = false;
            mMinIterations = 10;
            mMaxIterations = 175;
            mIterationCount = 0;

            mMinTemperature = 0.02 * mTargetLength;
            mMaxTemperature = 3.0 * mTargetLength;
            mInitialTemperature = 0.1 * mTargetLength;
            mCurrentTemperature = 0.0;

            foreach (ForceItem item in fsim.ForceItems)
            {
               item.Temperature = (item.Fixed) ? 0.0 : mInitialTemperature;
               item.Impulse[0] = item.Impulse[1] = 0.0;
               item.Force[0] = item.Force[1] = 0.0;
            }
         }

         #endregion

         #region Methods

         // Makes one move toward a better solution. Returns true if
         // the solution converged or terminated otherwise.
         public override bool ImproveSolution()
         {
            // Forces first, then moves, then the hottest temperature, which drives the convergence
            // test.
            Simulator.ComputeForces();
            UpdateVertices();
            mCurrentTemperature = ComputeTemperature();

            Converged = false;
            mIterationCount++;
            // The run cannot end before ten iterations; afterwards it ends once every unfixed item
            // has cooled to the floor, or after 175 iterations.
            if (mIterationCount >= mMinIterations)
            {
               Converged = ((mCurrentTemperature <= mMinTemperature) ||
                            !(mIterationCount < mMaxIterations));
            }
            return Converged;
         }

         // Loop over all ForceItems in the layout
         private void UpdateVertices()
         {
            foreach (ForceItem item in ForceItems)
            {
               UpdateVertex(item);
            }
            
            // The ceiling for the next call is the larger of 3·length and 2 percent of the
            // layout's diagonal, so spread-out layouts allow longer steps; it is recomputed after
            // all moves and takes effect on the next call.
            double extent = ComputeExtent();
            double candidate = 3.0 * mTargetLength;
            double candidate2 = 0.02 * extent;
            if (candidate > candidate2)
            {
               mMaxTemperature = candidate;
            }
            else
            {
               mMaxTemperature = candidate2;
            }
         }

         // Move the vertex based on current temperature and the angle between the force
         // at the current location (force) and the last applied force (impulse)
         private void UpdateVertex(ForceItem vp)
         {
            // Fixed items have their state cleared and are not moved.
            if (vp.Fixed)
            {
               vp.Temperature = 0.0;
               vp.Impulse[0] = vp.Impulse[1] = 0.0;
               vp.Force[0] = vp.Force[1] = 0.0;
               return;
            }

            double[] unitForce = new double[2];
            double lenForce = Utilities.VecUnit(vp.Force, unitForce);
            // Impulse is the previous unit direction, so this is the cosine of the turn; on the
            // first move it is zero and the 0.9 branch applies. At temperature 8, an item keeping
            // its direction goes to 9.6, one reversing drops to 4 and others to 7.2, each clamped
            // to the floor and ceiling.
            double impulseDotUnitForce = Utilities.VecDot(vp.Impulse, unitForce);

            // A vanishing force halves the temperature, and the move below uses the zero unit
            // vector, so the item stays where it is.
            if (lenForce < 1.0e-10)
            {
               vp.Temperature *= 0.5;
               if (vp.Temperature < mMinTemperature)
               {
                  vp.Temperature = mMinTemperature;
               }
            }
            else if (impulseDotUnitForce >  CRITICAL_VALUE)
            {
               // if direction hasn't change much, we can afford to move faster
               vp.Temperature *= 1.2;
               if (vp.Temperature > mMaxTemperature)
               {
                  vp.Temperature = mMaxTemperature;
               }
            }
            else if (impulseDotUnitForce < -CRITICAL_VALUE)
            {
               // if direction changed a lot, slow down
               vp.Temperature *= 0.5;
               if (vp.Temperature < mMinTemperature)
               {
                  vp.Temperature = mMinTemperature;
               }
            }
            else
            {

               // slow down because the direction has changed somewhat
               vp.Temperature *= 0.9;
               if (vp.Temperature < mMinTemperature)
               {
                  vp.Temperature = mMinTemperature;
               }
            }

            // Save off the current position
            vp.PreviousPosition[0] = vp.Position[0];
            vp.PreviousPosition[1] = vp.Position[1];

            // The output vertex position vp is computed as the sum of the input
            // vertex position vp0 and a multiple t of the unit-length force vector vinc
            vp.Position[0] = vp.Position[0] + vp.Temperature * unitForce[0];
            vp.Position[1] = vp.Position[1] + vp.Temperature * unitForce[1];
            // The new direction is kept for the next turn test; a zero force stores (0,0), so the
            // next dot product is 0.
            vp.Impulse[0] = unitForce[0];
            vp.Impulse[1] = unitForce[1];
         }

         /// <summary>
         /// Diagonal of the bounding box of all item positions; 0 with no items or one.
         /// </summary>
         private double ComputeExtent()
         {
            double dx = 0.0;
            double dy = 0.0;
            double minx = 0.0;
            double maxx = 0.0;
            double miny = 0.0;
            double maxy = 0.0;
            bool first = true;
            foreach (ForceItem fitem in ForceItems)
            {
               dx = fitem.Position[0];
               dy = fitem.Position[1];
               if (first)
               {
                  minx = dx;
                  maxx = dx;
                  miny = dy;
                  maxy = dy;
                  first = false;
               }
               else
               {
                  minx = (dx < minx) ? dx : minx;
                  maxx = (dx > maxx) ? dx : maxx;
                  miny = (dy < miny) ? dy : miny;
                  maxy = (dy > maxy) ? dy : maxy;
               }
            }
            dx = maxx - minx;
            dy = maxy - miny;
            double extent = Math.Sqrt(dx * dx + dy * dy);
            return extent;
         }

         // Returns maximum temperature
         private double ComputeTemperature()
         {
            // Highest item temperature; 0 when there are no items.
            double t = 0.0;
            foreach (ForceItem item in ForceItems)
            {
               t = Math.Max(t, item.Temperature);
            }

            return t;
         }

         #endregion
      }

      // A two dimensional solver for PairedGraphLayout problem
      private class GEMSolver2Db : Solver
      {
         #region Fields

         const double PI = 3.141592653589793;
         const double TWO_PI = 6.283185307179586;
         readonly double CRITICAL_VALUE = Math.Cos(0.39269908175);  // PI/8 --- 22.5 degrees

         double mTargetLength;
         double mInitialTemperature;
         double mMaximumTemperature;
         double mCurrentTemperature;
         double mCurrentDisplacement;
         int mMinIterations;
         int mMaxIterations;
         int mIterationCount;
         double mAccuracy;
         GEMMonitor mMonitor;

         #endregion

         #region Accessing

         public double TargetLength
         {
            get { return mTargetLength; }
         }

         public double Accuracy
         {
            get { return mAccuracy; }
            set { mAccuracy = value; }
         }

         public int MinIterations
         {
            get { return mMinIterations; }
            set { mMinIterations = value; }
         }

         public int MaxIterations
         {
            get { return mMaxIterations; }
            set { mMaxIterations = value; }
         }

         public int IterationCount
         {
            get { return mIterationCount; }
         }

         public double CurrentTemperature
         {
            get { return mCurrentTemperature; }
         }

         public double CurrentDisplacement
         {
            get { return mCurrentDisplacement; }
         }

         #endregion

         #region Constructor

         /// <summary>
         /// Uses the same temperature scaling as GEMSolver2D, but without a floor, so temperatures
         /// may decay toward zero, and the ceiling is recomputed every step. The monitor is created
         /// on the first step so that limits set after construction are used.
         /// </summary>
         public GEMSolver2Db(ForceSimulator fsim)
            : base(fsim)
         {
            mTargetLength = fsim.TargetLength;

            Converged = false;
            mAccuracy = 1.0; // On a systel with known convergence properties
            mMinIterations = 10;
            mMaxIterations = 1000;
            mIterationCount = 0;

            mMaximumTemperature = 3.0 * mTargetLength;
            mInitialTemperature = 0.1 * mTargetLength;
            mCurrentTemperature = 0.0;
            mCurrentDisplacement = 0.0;

            foreach (ForceItem item in fsim.ForceItems)
            {
               item.Temperature = (item.Fixed) ? 0.0 : mInitialTemperature;
               item.Impulse[0] = item.Impulse[1] = 0.0;
               item.Force[0] = item.Force[1] = 0.0;
            }

            mMonitor = null;
         }

         #endregion

         #region Methods

         // Makes one move toward a better solution. Returns true if
         // the solution converged or terminated otherwise.
         public override bool ImproveSolution()
         {
            // Create the monitor
            if (mMonitor == null)
            {
               // The monitor copies the accuracy and iteration limits once; changing them after
               // the first step does not change convergence.
               mMonitor = new GEMMonitor(Simulator, mAccuracy, mMinIterations, mMaxIterations);
            }

            // Set the repulsion type based on number of iterations
            Simulator.RepulsionType = (mIterationCount < mMinIterations) ?
                                       RepulsionTypeEnum.Inverse : 
                                       RepulsionTypeEnum.Hybrid;

            Simulator.ComputeForces();
            UpdateVertices();
            // The new ceiling applies to the next step's moves; the system temperature and mean
            // displacement go to the monitor.
            mMaximumTemperature = ComputeMaximumTemperature();
            mCurrentTemperature = ComputeTemperature();
            mCurrentDisplacement = ComputeDisplacement();

            mIterationCount++;
            mMonitor.NextIteration(mCurrentTemperature, mCurrentDisplacement);
            // On convergence the positions are replaced by those of the iteration with the
            // smallest recorded displacement.
            Converged = mMonitor.CheckConvergence();
            if (Converged)
            {
               mMonitor.RestoreBestSolution();
            }
            return Converged;
         }

         // Show the solver history
         public void ShowHistory()
         {
            mMonitor.ShowHistory();
         }

         #endregion

         #region Member methods

         // Loop over all ForceItems in the layout
         private void UpdateVertices()
         {
            foreach (ForceItem item in ForceItems)
            {
               UpdateVertex(item);
            }
         }

         // Move the vertex based on current temperature and the angle between the force
         // at the current location (force) and the last applied force (impulse)
         private void UpdateVertex(ForceItem vp)
         {
            if (vp.Fixed)
            {
               vp.Temperature = 0.0;
               vp.Impulse[0] = vp.Impulse[1] = 0.0;
               vp.Force[0] = vp.Force[1] = 0.0;
               return;
            }

            double[] unitForce = new double[2];
            double lenForce = Utilities.VecUnit(vp.Force, unitForce);
            double impulseDotUnitForce = Utilities.VecDot(vp.Impulse, unitForce);

            // Only the ceiling is enforced here; the halving and 0.9 reductions have no floor, so
            // temperatures keep shrinking while directions keep turning.
            if (lenForce < 1.0e-10)
            {
               vp.Temperature *= 0.5;
            }
            else if (impulseDotUnitForce > CRITICAL_VALUE)
            {
               // The direction hasn't changed much, so move faster
               vp.Temperature *= 1.2;
               if (vp.Temperature > mMaximumTemperature)
               {
                  vp.Temperature = mMaximumTemperature;
               }
            }
            else if (impulseDotUnitForce < -CRITICAL_VALUE)
            {
               vp.Temperature *= 0.5;
            }
            else
            {
               vp.Temperature *= 0.9;
            }

            // Save off the current position
            vp.PreviousPosition[0] = vp.Position[0];
            vp.PreviousPosition[1] = vp.Position[1];

            // The output vertex position vp is computed as the sum of the input
            // vertex position vp0 and a multiple t of the unit-length force vector vinc
            vp.Position[0] = vp.Position[0] + vp.Temperature * unitForce[0];
            vp.Position[1] = vp.Position[1] + vp.Temperature * unitForce[1];
            vp.Impulse[0] = unitForce[0];
            vp.Impulse[1] = unitForce[1];
         }

         // Calculates temperature of the system
         private double ComputeTemperature()
         {
            // Square root of the sum of squared temperatures, divided by the item count rather
            // than its square root: four items at 8 give sqrt(256)/4 = 4.
            double t = 0.0;
            foreach (ForceItem item in ForceItems)
            {
               t += item.Temperature * item.Temperature;
            }
            t = Math.Sqrt(t) / Simulator.ForceItemCount;
            return t;
         }

         // Calculates total displacement of the system.
         private double ComputeDisplacement()
         {
            // Mean distance moved in the last step, from the PreviousPosition saved in
            // UpdateVertex; fixed items never move and count as zero.
            double d = 0.0;
            foreach (ForceItem item in Simulator.ForceItems)
            {
               double[] prevPt = item.PreviousPosition;
               double[] currPt = item.Position;
               double beh = Utilities.VecDist(prevPt, currPt);
               d += beh;
            }
            d /= Simulator.ForceItemCount;
            return d;
         }

         // Calculates maximum allowable movement per timestep. 
         // This is based on the PREFUSE implementation.
         private double ComputeMaximumTemperature()
         {
            // With length 80 and a layout diagonal of 20000, the ceiling is max(240, 400) = 400.
            double extent = ComputeExtent();
            double candidate = 3.0 * mTargetLength;
            double candidate2 = 0.02 * extent;
            double maxT = Math.Max(candidate, candidate2);
            return maxT;
         }

         // Calculates extent of the graph.
         private double ComputeExtent()
         {
            double dx = 0.0;
            double dy = 0.0;
            double minx = 0.0;
            double maxx = 0.0;
            double miny = 0.0;
            double maxy = 0.0;
            bool first = true;

            foreach (ForceItem item in ForceItems)
            {
               dx = item.Position[0];
               dy = item.Position[1];
               if (first)
               {
                  minx = dx;
                  maxx = dx;
                  miny = dy;
                  maxy = dy;
                  first = false;
               }
               else
               {
                  minx = (dx < minx) ? dx : minx;
                  maxx = (dx > maxx) ? dx : maxx;
                  miny = (dy < miny) ? dy : miny;
                  maxy = (dy > maxy) ? dy : maxy;
               }
            }

            dx = maxx - minx;
            dy = maxy - miny;
            double extent = Math.Sqrt(dx * dx + dy * dy);
            return extent;
         }

         #endregion
      }

      // GEMMonitor class
      private class GEMMonitor
      {
         #region Fields

         private ForceSimulator mSimulator;
         private int mSmoothCount;
         private int mMinIterations;
         private int mMaxIterations;
         private int mIterationCount;
         /// <summary>
         /// Temperatures as a percentage of the target length capped at 10, exposed as Residuals.
         /// </summary>
         private List<double> mTemperatureArray;
         private List<double> mSmoothedTemperatures;
         private List<double> mDisplacementArray;
         private List<double> mSmoothedDisplacements;
         private double mAccuracy;
         private int mMinimumIteration;
         private double mMinimumTemperature;
         private double mMinimumDisplacement;
         private double[] mMinimumSolution;

         #endregion

         #region Accessing

         public ForceSimulator Simulator
         {
            get { return mSimulator; }
         }

         public double Accuracy
         {
            get { return mAccuracy; }
         }

         public int MinIterations
         {
            get { return mMinIterations; }
         }

         public int MaxIterations
         {
            get { return mMaxIterations; }
         }

         public int IterationCount
         {
            get { return mIterationCount; }
         }

         public List<double> Residuals
         {
            get { return mTemperatureArray; }
         }

         public List<double> SmoothedResiduals
         {
            get { return mSmoothedTemperatures; }
         }

         public List<double> Displacements
         {
            get { return mDisplacementArray; }
         }

         public List<double> SmoothedDisplacements
         {
            get { return mSmoothedDisplacements; }
         }

         #endregion

         #region Constructor

         public GEMMonitor(ForceSimulator fsim, double accuracy,
                           int minIterations, int maxIterations)
         {
            // Seeds the best solution with the starting positions; the first recorded iteration
            // replaces it, since any displacement is at most double.MaxValue.
            mSimulator = fsim;
            mSmoothCount = 10;
            mAccuracy = accuracy;
            mMinIterations = minIterations;
            mMaxIterations = maxIterations;
            mIterationCount = 0;
            mTemperatureArray = new List<double>(maxIterations);
            mSmoothedTemperatures = new List<double>(maxIterations);
            mDisplacementArray = new List<double>(maxIterations);
            mSmoothedDisplacements = new List<double>(maxIterations);
            mMinimumIteration = 0;
            mMinimumTemperature = double.MaxValue;
            mMinimumDisplacement = double.MaxValue;
            mMinimumSolution = new double[2 * fsim.ForceItemCount];

            int i = 0;
            foreach (ForceItem item in fsim.ForceItems)
            {
               mMinimumSolution[i++] = item.Position[0];
               mMinimumSolution[i++] = item.Position[1];
            }
         }

         #endregion

         #region Main methods

         // Report next iteration
         public void NextIteration(double temperature, double displacement)
         {
            // Count, histories and best snapshot advance together, so index n of each list refers
            // to the same iteration.
            mIterationCount++;
            AddTemperature(temperature);
            AddDisplacement(displacement);
            UpdateBestSolution();
         }

         // Adds the given temperature to the recorded list of temperatures.
         private void AddTemperature(double temperature)
         {
            // Scales to a percentage of the target length capped at 10, then appends the mean of
            // the latest up to ten values; with length 80, a temperature of 4 gives 5.
            double r = temperature;
            double l = mSimulator.TargetLength;
            r = Math.Min(100.0 * (r / l), 10.0);
            mTemperatureArray.Add(r);
            int n = mTemperatureArray.Count;
            int b = Math.Max(0, n - mSmoothCount);
            double s = 0.0;
            for (int i = b; i < n; i++)
            {
               s += mTemperatureArray[i];
            }
            double sr = s / (n - b);
            mSmoothedTemperatures.Add(sr);
         }

         // Adds the given displacement value to the recorded list of
         // displacements.
         private void AddDisplacement(double displacement)
         {
            // Same scaling: with length 80, a mean displacement of 0.4 gives 0.5, and anything of
            // 8 or more counts as 10.
            double r = displacement;
            double l = mSimulator.TargetLength;
            r = Math.Min(100.0 * (r / l), 10.0);
            mDisplacementArray.Add(r);
            int n = mDisplacementArray.Count;
            int b = Math.Max(0, n - mSmoothCount);
            double s = 0.0;
            for (int i = b; i < n; i++)
            {
               s += mDisplacementArray[i];
            }
            double sr = s / (n - b);
            mSmoothedDisplacements.Add(sr);
         }

         // Keeps the solution with minimum displacement in instance arrays.
         private void UpdateBestSolution()
         {
            // Chooses by the latest single scaled displacement; early steps are often capped at
            // 10, and ties go to the later iteration through ≤.
            int n = mDisplacementArray.Count - 1;
            double di = mDisplacementArray[n];
            if (di <= mMinimumDisplacement)
            {
               mMinimumIteration = mIterationCount;
               mMinimumDisplacement = di;
               mMinimumTemperature = mTemperatureArray[n];
               int i = 0;
               foreach (ForceItem item in mSimulator.ForceItems)
               {
                  mMinimumSolution[i++] = item.Position[0];
                  mMinimumSolution[i++] = item.Position[1];
               }
            }
         }

         // Restores the best solution found during the run.
         public void RestoreBestSolution()
         {
            // Relies on ForceItems enumerating in the same order as when the solution was saved.
            int i = 0;
            foreach (ForceItem item in mSimulator.ForceItems)
            {
               item.Position[0] = mMinimumSolution[i++];
               item.Position[1] = mMinimumSolution[i++];
            }
         }

         // Check convergence critea
         // iteration > maxIterations || 
         //    (iteration > minConvergedIterations && smoothDisplt < accuracy)
         public bool CheckConvergence()
         {
            // Accuracy is compared with the smoothed percentage: with accuracy 1.0 and length 80,
            // the run may stop once the mean displacement over the last ten steps is at most 0.8,
            // but only after more than MinIterations steps; MaxIterations stops it regardless.
            int n = mDisplacementArray.Count - 1;
            double sr = mSmoothedDisplacements[n];
            bool done = (mIterationCount >= mMaxIterations ||
                        (sr <= mAccuracy && mIterationCount > mMinIterations));
            return done;
         }

         public void ShowHistory()
         {
            ShowHistory("");
         }

         public void ShowHistory(string labelText)
         {
         }

         #endregion
      }

      #endregion
   }
}
