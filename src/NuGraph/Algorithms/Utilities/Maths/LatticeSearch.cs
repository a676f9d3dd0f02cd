using System;

namespace i2.Notebook.NuGraph.Algorithms.Utilities.Maths
{
	// Lattice Search for one-dimensional univariate functions for maximisation.
	//
	public class LatticeSearch
	{
		// Callback to user API. Yields double from signed 32-bit integer.
		//
		private Func<int, double> mFunction;

		// Count times we evaluated the userland function within this object.
		//
		private int mEvaluationCount;

		// Grid is the index set [start, ..., end] where start < end.
		// Grid has cardinality grid size and constitutes an arithmetic progression.
		//
		// Can call for linear search too.
		//
		private bool mLinearSearch;

		// Start index can be anything.
		//
		private int mStartIndex;

		// This signed index must be greater than the start index.
		//
		private int mEndIndex;

		// Grid size is strictly positive, so the grid cannot be empty.
		//
		private int mGridSize;

		// Offset that maps a position within the grid to an absolute index.
		//
		private int mBaseIndex;

		// Cache of the function value at the end index, which is returned for
		// every position at or beyond the end of the grid.
		//
		private double mEndValue;
		private bool mHaveEndValue;

		// The index of the last value sampled that maximised the function.
		//
		private int mMaxIndex;

		// Last maximum sampled value.
		//
		private double mMaxValue;

		public int StartIndex { get { return mStartIndex; } }
		public int EndIndex { get { return mEndIndex; } }
		public int GridSize { get { return mGridSize; } }

		public int MaxIndex { get { return mMaxIndex; } }
		public double MaxValue { get { return mMaxValue; } }
		public int EvaluationCount { get { return mEvaluationCount; } }

		// Construct an object to conduct a lattice/grid/step search in order to maximise
		// the value of a function over an arithmetic progression.
		//
		public
			LatticeSearch(Func<int, double> function,
				int startIndex,
				int endIndex)
			: this(function, startIndex, endIndex, false)
		{
		}

		// If linearSearch is set, user forcing linear search because this the body of
		// the loop is very short making the overhead of calculating Fibonacci numbers
		// inefficient.
		//
		public
			LatticeSearch(Func<int, double> function,
				int startIndex,
				int endIndex,
				bool linearSearch)
		{
			mFunction = function;

			mEvaluationCount = 0;

			mStartIndex = startIndex;
			mEndIndex = endIndex;
			// Inclusive count of grid points, for example start 5 and end 9 give 5. Nothing
			// rejects end < start, so a value of zero or less is possible.
			mGridSize = endIndex - startIndex + 1;

			// Grid positions are 1-based, so position i maps to index i + start - 1; position 1 is
			// the start index.
			mBaseIndex = startIndex - 1;

			mHaveEndValue = false;
			mEndValue = 0;

			mLinearSearch = linearSearch;

			mMaxIndex = int.MinValue;
			mMaxValue = Double.NegativeInfinity;
		}

		// Find the index that yields the maximum sampled value of the function.
		// May not be the user-defined maximum of the function.
		//
		public int FindMaximum()
		{
			double maxValue;

			return FindMaximum(out maxValue);
		}

		// Here we return the maximum value we encountered too, to save the user
		// calling the function again.
		//
		public int FindMaximum(out double maxValue)
		{
			// Adapt search depending on the size of each iteration's routine.
			//
			int gridSize = mEndIndex - mStartIndex + 1;

			// Check *user-supplied* sample grid size and choose between linear and Fibonacci index search.
			//
			if (mLinearSearch || (gridSize < 4))
			{
				DoLinearSearch();
			}
			else
			{
				DoFibonacciSearch();
			}

			maxValue = mMaxValue;

			return mMaxIndex;
		}

		// Invoke the user's callback for grid positions from 1 to gridSize inclusive,
		// stopping as soon as the function starts to descend.
		//
		private void DoLinearSearch()
		{
			// Step over the grid with index least = 1 and up to gridsize where
			// gridSize = (end index) - (start index) + 1, whenever start index < end index.
			//
			int gridSize = mGridSize;

			mMaxValue = Double.NegativeInfinity;

			// Stops at the first value strictly below the best so far. This finds the true maximum
			// only when the function rises and then falls; ties move the maximum index forward.
			for (int i = 1; i <= gridSize; i++)
			{
				double value = CountedFunctionCall(i);

				// Terminate search if we should descend
				//
				if (value < mMaxValue)
				{
					break;
				}

				mMaxIndex = i + mBaseIndex;
				mMaxValue = value;
			}
		}

		// The Fibonacci sequence: an integer sequence in which each element after the second is the
		// sum of the two preceding ones: 1,1,2,3,5... The ratio of consecutive elements tends to
		// the golden section.
		//
		// The search narrows a window of grid positions, sampling at points placed at
		// Fibonacci-proportioned distances within it.
		//
		private void DoFibonacciSearch()
		{
			// Step over the grid with index least = 1 and up to gridsize where
			// gridSize = (end index) - (start index) + 1, whenever start index < end index.
			//
			int gridSize = mGridSize;

			// Find the smallest Fibonacci number Fm such that Fm > gridSize,
			// together with its two predecessors.
			//
			int Fm;
			int Fm_1;
			int Fm_2;

			// Index of Fm within the Fibonacci sequence; governs the number of steps.
			//
			int F =
				GetFibonacciIndex(gridSize, out Fm, out Fm_1, out Fm_2);

			// The window is (b_min, b_hi], with two sample points b_lo and b_b1 inside it.
			//
			int b_min = 0;

			int b_lo = Fm_2;
			int b_hi = Fm;

			double f_lo = CountedFunctionCall(b_lo);
			int b_b1 = Fm_1;
			double f_b1 = CountedFunctionCall(b_b1);

			for (int i = 1; i <= F - 4; i++)
			{
				// If the value at b_b1 is larger, the maximum cannot lie at or below b_lo,
				// so move the bottom of the window up to b_lo.
				//
				if (f_lo < f_b1)
				{
					b_min = b_lo;

					// The new probe mirrors b_b1 within the shrunk window, so the two samples keep
					// their Fibonacci spacing and each step costs only one new evaluation.
					int b_b2 = b_min + (b_hi - b_b1);

					if (b_b2 < b_b1)
					{
						b_lo = b_b2;
						f_lo = CountedFunctionCall(b_lo);
					}
					else
					{
						b_lo = b_b1;
						f_lo = f_b1;
						b_b1 = b_b2;

						f_b1 = CountedFunctionCall(b_b1);
					}
				}
				// Otherwise the maximum cannot lie at or above b_b1, so move the
				// top of the window down to b_b1.
				//
				else
				{

					b_hi = b_b1;

					int b_b2 = b_hi - (b_lo - b_min);

					if (b_b2 > b_lo)
					{
						b_b1 = b_b2;
						f_b1 = CountedFunctionCall(b_b1);
					}
					else
					{
						b_b1 = b_lo;
						f_b1 = f_lo;
						b_lo = b_b2;

						f_lo = CountedFunctionCall(b_lo);
					}
				} // if

			} // FOR i = 1, F - 4 inclusive


			// Report the larger of the two remaining samples.
			//
			if (f_lo < f_b1)
			{
				mMaxIndex = b_b1 + mBaseIndex;
				mMaxValue = f_b1;
			}
			else
			{
				mMaxIndex = b_lo + mBaseIndex;
				mMaxValue = f_lo;
			}

		} // DoFibonacciSearch()

		// Calculate the three consecutive Fibonacci numbers, the largest of which is
		// the first to exceed n, using integer arithmetic.
		//
		// Set out parameters:
		//
		//   Fm := F(m) (Largest)
		//   Fm1 := F(m-1)
		//   Fm2 := F(m-2)
		//
		// Returns the index m.
		//
		private int GetFibonacciIndex(int n, out int Fm, out int Fm1, out int Fm2)
		{
			// Starts from F(0) = 0 and F(1) = 1, then advances until the number passes n; for
			// example n = 4 returns Fm = 5, Fm1 = 3, Fm2 = 2 and index 5.
			Fm1 = 0;
			Fm = 1;

			int index = 1;

			do
			{
				Fm2 = Fm1;
				Fm1 = Fm;
				Fm = Fm1 + Fm2;

				index++;

			} while (Fm <= n);

			return index;
		}


		// Keep track of how many calls we have made to monitor termination conditions.
		//
		private double CountedFunctionCall(int i)
		{
			// i + base yields the absolute grid index or "position."
			//
			int pos = i + mBaseIndex;

			// At or beyond the end of the grid, use the cached end value instead of
			// re-invoking the userland API.
			//
			if (pos >= mEndIndex)
			{
				if (!mHaveEndValue)
				{
					mEvaluationCount++;
					mEndValue = mFunction(mEndIndex);
					mHaveEndValue = true;
				}

				return mEndValue;
			}

			// Call the userland API in the common case...
			//
			mEvaluationCount++;
			return mFunction(pos);
		}

		// The first 37 Fibonacci numbers.
		//
		private static int[] sFibonacciNumbers =
		{
			0,
			1,
			1,
			2,
			3,
			5,
			8,
			13,
			21,
			34,
			55,
			89,
			144,
			233,
			377,
			610,
			987,
			1597,
			2584,
			4181,
			6765,
			10946,
			17711,
			28657,
			46368,
			75025,
			121393,
			196418,
			317811,
			514229,
			832040,
			1346269,
			2178309,
			3524578,
			5702887,
			9227465,
			14930352
		};

	} // END CLASS: LatticeSearch
} // END NAMESPACE:i2.Notebook.NuGraph.Algorithms.Utilities.Maths
