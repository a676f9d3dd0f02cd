using System;

namespace i2.Notebook.NuGraphJ.Numerics.Maths {
    /// <summary>
    /// An implementation of a unimodal Fibonacci search with an optional
    /// linear search for small grid sizes.  
    /// 
    /// The search finds the maximum of the function on the integer lattice 
    /// between the StartIndex and EndIndex (i.e., in the inclusive interval
    /// [StartIndex, EndIndex]).  In particular, if f is an arbitrary 
    /// function defined between 0 and 1, then an instance of this class 
    /// finds the integer index, I, such that F(I/N) has the largest value, 
    /// where N is the grid size.  The advantage to this over a grid 
    /// search is that it evaluates roughly log_1.618(N) function calls and
    /// exploits the unimodal property rather than the X_N equal evaluations
    /// required for the grid search.  It is assumed that such an evaluation 
    /// is quite expensive (as is most often the case).
    /// </summary>
    public class LatticeSearch {

        #region private members
        private System.Func<int, double> mFunction;
        private int mEvaluationCount;
        
        private bool mLinearSearch;

        private int mStartIndex;
        private int mEndIndex;
        private int mGridSize;

        private int mBaseIndex;
        private double mEndValue;
        private bool mHaveEndValue;

        private int mMaxIndex;
        private double mMaxValue;
        #endregion

        #region attributes
        /// <summary>
        /// The index of the lower endpoint of the grid.
        /// </summary>
        /// <value>The index of the lower endpoint of the grid.</value>
        public int StartIndex {
            get {
                return mStartIndex;
            }
        }

        /// <summary>
        /// The index of the upper endpoint of the grid.
        /// </summary>
        /// <value>The index of the upper endpoint of the grid.</value>
        public int EndIndex {
            get { 
                return mEndIndex; 
            }
        }

        /// <summary>
        /// The size of the grid [<see cref="StartIndex"/>, <see cref="EndIndex"/>].
        /// </summary>
        /// <value>The size of the grid.</value>
        public int GridSize {
            get { 
                return mGridSize;
            }
        }

        /// <summary>
        /// The index of the grid point of the last maximum computation.
        /// </summary>
        /// <value>The index of the maximum grid point.</value>
        public int MaxIndex {
            get {
                return mMaxIndex;
            }
        }

        /// <summary>
        /// The value of the function computed during the last maximum calculation.
        /// </summary>
        /// <value>The value of the function.</value>
        public double MaxValue {
            get {
                return mMaxValue;
            }
        }

        /// <summary>
        /// The total number of function evaluations during the life of this instance.
        /// </summary>
        /// <value>The total number of function evaluations at a given lattice point.</value>
        public int EvaluationCount {
            get {
                return mEvaluationCount;
            }
        }
        #endregion

        #region public member methods
        /// <summary>
        /// Creates a new instance of a <see cref="LatticeSearch"/>.
        /// </summary>
        /// <param name="function">A function that maps a grid point index to a value.</param>
        /// <param name="startIndex">The index of the start of the grid [<see cref="StartIndex"/>, <see cref="EndIndex"/>].</param>
        /// <param name="endIndex">The index of the end of the grid [<see cref="StartIndex"/>, <see cref="EndIndex"/>].</param>
        public LatticeSearch(System.Func<int,double> function, int startIndex, int endIndex) : this(function, startIndex, endIndex, false) {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LatticeSearch"/> class.
        /// </summary>
        /// <param name="function">A function that maps a grid point index to a value.</param>
        /// <param name="startIndex">The index of the start of the grid [<see cref="StartIndex"/>, <see cref="EndIndex"/>].</param>
        /// <param name="endIndex">The index of the end of the grid [<see cref="StartIndex"/>, <see cref="EndIndex"/>].</param>
        /// <param name="linearSearch">if set to <c>true</c> a linear search for the maximum is used.</param>
        public LatticeSearch(System.Func<int, double> function, int startIndex, int endIndex, bool linearSearch) {
            mFunction = function;
            mEvaluationCount = 0;

            mStartIndex = startIndex;
            mEndIndex = endIndex;
            mGridSize = endIndex - startIndex + 1;

            // The search works on 1-based offsets; adding this base turns offset i into grid index
            // i + StartIndex - 1, so offset 1 is StartIndex.
            mBaseIndex = startIndex - 1;
            mHaveEndValue = false;
            mEndValue = 0;

            mLinearSearch = linearSearch;

            // These sentinels stay in place until FindMaximum runs.
            mMaxIndex = int.MinValue;
            mMaxValue = double.NegativeInfinity;
        }

        /// <summary>
        /// Finds the grid point of the maximum value for the lattice search
        /// on [<see cref="StartIndex"/>, <see cref="EndIndex"/>].
        /// </summary>
        /// <returns>The grid point of the maximum.</returns>
        public int FindMaximum() {
            double maxValue;

            return FindMaximum(out maxValue);
        }
        
        /// <summary>
        /// Finds the grid point of the maximum value for the lattice search
        /// on [<see cref="StartIndex"/>, <see cref="EndIndex"/>].
        /// </summary>
        /// <param name="maxValue">The maximum value.</param>
        /// <returns>The grid point of the maximum.</returns>
        public int FindMaximum(out double maxValue) {
            int gridpoints = (mEndIndex - mStartIndex) + 1;

            // With fewer than four points the Fibonacci bracket cannot be formed, so a linear scan
            // is used instead.
            if (mLinearSearch || gridpoints < 4) {
                DoLinearSearch();
            } else {
                DoFibonacciSearch();
            }

            maxValue = mMaxValue;
            return mMaxIndex;
        }
        #endregion

        #region private member methods
        private void DoLinearSearch() {
            int endIndex = mGridSize;
            mMaxValue = double.NegativeInfinity;

            for (int i = 1; i <= endIndex; ++i) {
                double currentValue = CountedFunctionCall(i);

                // The scan stops at the first drop in value, which finds the peak only when the
                // function is unimodal; on equal values it keeps moving right.
                if (currentValue < mMaxValue)
                    break;

                mMaxIndex = i + mBaseIndex;
                mMaxValue = currentValue;
            }
        }

        private void DoFibonacciSearch() {
            int endIndex = mGridSize;

            int Fm1, Fm, Fm2;
            // Fm is the first Fibonacci number above the grid size and Fm1, Fm2 the two before it;
            // for a grid of 10 that gives 13, 8 and 5 and a return value of 7.
            int newEndIndex = GetFibonacciIndex(endIndex, out Fm, out Fm1, out Fm2);

            int a = 0;
            int b = Fm;
            // Probes sit at Fm2 and Fm1 in [0, Fm], so Fm1 - a equals b - Fm2 and each step reuses
            // one old value.
            int x1 = Fm2;
            double fx1 = CountedFunctionCall(x1);

            int x2 = Fm1;
            double fx2 = CountedFunctionCall(x2);

            // Each pass drops the side that holds the smaller probe and places the new probe
            // symmetrically, so it costs one evaluation per pass.
            for (int k = 1; k <= newEndIndex-4; ++k) {
                if (fx1 < fx2) {
                    a = x1;
                    int x3 = a + (b-x2);

                    // Rounding can put the mirrored point on the wrong side of the kept probe; in
                    // that case the two probes are swapped so that x1 stays below x2.
                    if (x3 < x2) {
                        x1 = x3;
                        fx1 = CountedFunctionCall(x1);
                    } else {
                        x1 = x2;
                        fx1 = fx2;
                        x2 = x3;
                        fx2 = CountedFunctionCall(x2);
                    }
                } else {
                    b = x2;
                    int x3 = b - (x1-a);

                    if (x3 > x1) {
                        x2 = x3;
                        fx2 = CountedFunctionCall(x2);
                    } else {
                        x2 = x1;
                        fx2 = fx1;
                        x1 = x3;
                        fx1 = CountedFunctionCall(x1);
                    }
                }
            }

            // On a tie the lower probe x1 is returned.
            if (fx1 < fx2) {
                mMaxIndex = x2 + mBaseIndex;
                mMaxValue = fx2;
            } else {
                mMaxIndex = x1 + mBaseIndex;
                mMaxValue = fx1;
            }
        }

        private int GetFibonacciIndex(int n, out int Fm, out int Fm1, out int Fm2) {
            Fm1 = 0;
            Fm = 1;
            int k = 1;

            do {
                Fm2 = Fm1;
                // Shifts the pair along one Fibonacci step; the loop ends at the first number
                // larger than n.
                Fm1 = Fm;
                Fm = Fm1 + Fm2;
                k++;
            } while(Fm <= n);

            return k;
        }

        private double CountedFunctionCall(int i) {
            int index = i + mBaseIndex;

            // Offsets that reach or pass EndIndex, which the Fibonacci bracket can produce up to
            // Fm, are clamped to EndIndex; its value is cached so it is evaluated only once.
            if (index < mEndIndex) {
                mEvaluationCount++;
                return mFunction(index);
            } else if (mHaveEndValue) {
                return mEndValue;
            } else {
                mEvaluationCount++;
                mEndValue = mFunction(mEndIndex);
                mHaveEndValue = true;
                return mEndValue;
            }
        }
        #endregion

        #region private members
        private static int[] sFibonacciNumbers = {0, 1, 1, 2, 3, 5, 8, 13, 21, 
                                                  34, 55, 89, 144, 233, 377, 
                                                  610, 987, 1597, 2584, 4181,
                                                  6765, 10946, 17711, 28657,
                                                  46368, 75025, 121393, 196418,
                                                  317811, 514229, 832040,
                                                  1346269, 2178309, 3524578,
                                                  5702887, 9227465, 14930352};
        #endregion
    }
}
