/*
 * Holds the items, forces, springs and constraints of a force-directed system and exposes them as
 * per-item arrays for a solver. GetNegativeGradient accumulates every force and spring and copies
 * each item's total out. UpdateLocation steps all items along a direction, and GetPenaltyVector
 * sums constraint penalties. Every array row follows item creation order. RandomDisplacement draws
 * from a fixed-seed generator, so repeated runs behave identically.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces {
    using System;
    using System.Collections.Generic;

    public class ForceSimulator {
        private int mDimensions;
        private double mTargetLength;

        private List<Force> mForces;
        private List<ForceItem> mItems;
        private List<Spring> mSprings;
        private List<Constraint> mConstraints;
        private Random mRandom;

        public int Dimensions {
            get { return this.mDimensions; }
        }

        /// <summary>
        /// Base distance set at construction and never changed afterward.
        /// </summary>
        public double TargetLength {
            get { return this.mTargetLength; }
        }

        public int ForceCount {
            get { return this.mForces.Count; }
        }

        public List<Force> Forces {
            get { return this.mForces; }
        }

        public int ItemCount {
            get { return this.mItems.Count; }
        }

        public List<ForceItem> Items {
            get { return this.mItems; }
        }

        public int SpringCount {
            get { return this.mSprings.Count; }
        }

        public List<Spring> Springs {
            get { return this.mSprings; }
        }

        /// <summary>
        /// Always false in this class.
        /// </summary>
        public bool Constrained {
            get { return false; }
        }

        public ForceSimulator(double targetLength)
            : this(2, targetLength) {
        }

        public ForceSimulator(int dimensions, double targetLength) {
            this.mDimensions = dimensions;
            this.mTargetLength = targetLength;
            this.mForces = new List<Force>();
            this.mItems = new List<ForceItem>();
            this.mSprings = new List<Spring>();
            this.mConstraints = new List<Constraint>();
            // With a fixed seed, the same sequence of calls yields the same random displacements
            // on every run.
            this.mRandom = new Random(12345678);
        }

        public void AddForce(Force force) {
            this.mForces.Add(force);
        }

        /// <summary>
        /// Items are appended, so an item's index in Items, and its row in the gradient and
        /// direction arrays, is its creation order. New items use the simulator's dimension count.
        /// </summary>
        public ForceItem CreateItem(double[] location, double[] size, bool isFixed) {
            ForceItem item = new ForceItemImpl(this.mDimensions, location, size, isFixed);
            this.mItems.Add(item);
            return item;
        }

        public void AddSpring(Spring spring) {
            this.mSprings.Add(spring);
        }

        public void AddConstraint(Constraint constraint) {
            this.mConstraints.Add(constraint);
        }

        /// <summary>
        /// The order matters. Forces are initialized, then every item's force is zeroed. Next, each
        /// force runs on each item and each spring runs once. Finally, fixed items have their force
        /// cleared, so they report zero regardless of what was added to them.
        /// </summary>
        public void Accumulate() {
            foreach (Force force in this.mForces) {
                force.Init();
            }
            foreach (ForceItem item in this.mItems) {
                for (int i = 0; i < this.mDimensions; i++)
                    item.Force[i] = 0.0;
            }
            foreach (Force force in this.mForces) {
                foreach (ForceItem item in this.mItems) {
                    force.GetForce(item);
                }
            }
            foreach (Spring spring in this.mSprings) {
                spring.GetForce();
            }
            foreach (ForceItem item in this.mItems) {
                if (item.Fixed) {
                    for (int i = 0; i < this.mDimensions; i++)
                        item.Force[i] = 0.0;
                }
            }
        }

        /// <summary>
        /// The caller supplies an ItemCount by Dimensions array; row i receives the accumulated
        /// force on item i, which is the negative gradient.
        /// </summary>
        public void GetNegativeGradient(double[][] negativeGradient) {
            this.Accumulate();
            int n = this.ItemCount;
            int d = this.Dimensions;
            for (int i = 0; i < n; ++i) {
                ForceItem item = this.mItems[i];
                for (int j = 0; j < d; ++j) {
                    negativeGradient[i][j] = item.Force[j];
                }
            }
        }

        /// <summary>
        /// Zeroes the array, then lets each constraint add into it; with no constraints the result
        /// stays all zero.
        /// </summary>
        public void GetPenaltyVector(double[][] penaltyVector) {
            int n = this.ItemCount;
            int d = this.Dimensions;
            for (int i = 0; i < n; ++i) {
                for (int j = 0; j < d; ++j) {
                    penaltyVector[i][j] = 0.0;
                }
            }
            foreach (Constraint constraint in this.mConstraints) {
                constraint.Apply(penaltyVector);
            }
        }

        /// <summary>
        /// Moves each item by alpha times its row of direction. For example, alpha 0.5 and row (4,
        /// -2) shift the item by (2, -1). Fixed items are moved too if their row is nonzero.
        /// </summary>
        public void UpdateLocation(double alpha, double[][] direction) {
            int n = this.ItemCount;
            int d = this.Dimensions;
            for (int i = 0; i < n; ++i) {
                ForceItem item = this.mItems[i];
                for (int j = 0; j < d; ++j) {
                    item.Location[j] += alpha * direction[i][j];
                }
            }
        }

        /// <summary>
        /// Copies each item's current location into PreviousLocation.
        /// </summary>
        public void UpdatePreviousLocation() {
            int n = this.ItemCount;
            int d = this.Dimensions;
            for (int i = 0; i < n; ++i) {
                ForceItem item = this.mItems[i];
                for (int j = 0; j < d; ++j) {
                    item.PreviousLocation[j] = item.Location[j];
                }
            }
        }

        /// <summary>
        /// Uniform in [-d, d). NextDouble lies in [0, 1), so 2x - 1 lies in [-1, 1); with d = 0.01
        /// the offset stays within ±0.01.
        /// </summary>
        public double RandomDisplacement(double d) {
            return d * (2.0 * this.mRandom.NextDouble() - 1.0);
        }

        private class ForceItemImpl : ForceItem {
            public ForceItemImpl(int dimensions, double[] location, double[] size, bool isFixed)
                : base(dimensions, location, size, isFixed) {
            }
        }
    }
}
