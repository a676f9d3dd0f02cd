using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
	public class GdpSugiyamaOrdering
	{
		private GdpHierarchy mobjHierarchy;
		private int mlngMaxPasses;
		private int mlngMaxTrials;
		private bool mblnConstrainedTwoLayerHeuristic; 
		private bool mblnTransposeHeuristic;
		private int mlngMaxTranspositions;

		public GdpSugiyamaOrdering (GdpHierarchy Hierarchy)
		{
			mobjHierarchy = Hierarchy;

			// At most 16 sweeps in total. lngPass only goes up inside the inner loop, and that
			// loop also ends when lngBestX is 0, so the outer loop always finishes.
			mlngMaxPasses = 16;
			mlngMaxTrials = 4;
			mblnConstrainedTwoLayerHeuristic = false;
			// The two-layer module's default is the weighted median.
			mblnTransposeHeuristic = true;

			// Maximum number of Transpose Operations for the local optimization heuristic
			mlngMaxTranspositions = 1024;
		}

		public GdpHierarchy Hierarchy
		{
			get
			{
				return mobjHierarchy;
			}
		}

		public bool ConstrainedTwoLayerHeuristic
		{
			get
			{
				return mblnConstrainedTwoLayerHeuristic;
			}
			set
			{
				mblnConstrainedTwoLayerHeuristic = value;
			}
		}

		public bool WeightedMedianHeuristic
		{
			get
			{
				return !mblnConstrainedTwoLayerHeuristic;
			}
			set
			{
				mblnConstrainedTwoLayerHeuristic = ! value;
			}
		}

		public bool TransposeHeuristic
		{
			get
			{
				return mblnTransposeHeuristic;
			}
			set
			{
				mblnTransposeHeuristic = value;
			}
		}

		public void DoOrderAssignment()
		{
			// Do this test before running the crossing reduction!
			if (LockedConfig())
			{
				// No further heuristics are needed.
				return;
			}

			DoCrossingReduction();
		}


		private bool LockedConfig()
		{
			// Check if the cp-graph contains only locked nodes.
			// Then, the ordering can not be changed.
			GmpGraph objCpGraph = mobjHierarchy.GraphCopy.CopyGraph;

			bool blnLocked = true;
			foreach (GmpNode objNode in objCpGraph.AllNodes)
			{
				if (!mobjHierarchy.GetNodeLock(objNode))
				{
					blnLocked = false;
					break;
				}
			}

			return blnLocked;
		}

		private void DoCrossingReduction()
		{
			// The starting order counts as the best so far, so a run that finds no improvement
			// puts it back.
			int lngBestX = mobjHierarchy.CrossCount();
			int lngThisX = lngBestX;

			int lngCurX = lngBestX;

			// We store the best sequence of ranks in this map.
			GmpNodeMap<int> gmpBestPositions = null;
			mobjHierarchy.StoreNodePos(ref gmpBestPositions);

			// Do the crossing reduction.
			int lngPass = 0;
			IGdpTwoLayerCrossMinModule objTwoLayerCrossMinModule = LoadTwoLayerCrossMinModule();
			while ( lngPass < mlngMaxPasses && lngBestX > 0 )	// 0 means no crossings.
			{
				int lngTrial = 0;

				while (lngPass < mlngMaxPasses && lngTrial < mlngMaxTrials && lngBestX > 0)
				{
					// The pass number sets the sweep directions. Left-to-right flips every pass
					// and bottom-to-top every two passes. Equal-crossing swaps are made in passes
					// 0-3 and are off in passes 4-7, repeating every 8 passes.
					bool blnLeftToRight = lngPass % 2 == 0;
					bool blnBottomToTop = lngPass % 4 < 2;
					bool blnEqualPass = lngPass % 8 < 4;

					DoTwoLayerCrossMin(blnBottomToTop, objTwoLayerCrossMinModule);
			
					if (mblnTransposeHeuristic)
					{
						bool blnContinue = true;
						for (int i = 0; blnContinue && i < mlngMaxTranspositions; i++)
						{
							// Sweeps repeat until one strict improvement fails to appear, up to
							// 1024 sweeps. Swaps between equal orders do not count as a move, so
							// they cannot keep the loop going.
							blnContinue = DoTransposeHeuristic(blnBottomToTop, blnLeftToRight, blnEqualPass);
						}
					}
			
					lngCurX = mobjHierarchy.CrossCount();
					if (lngCurX < lngBestX)		// Found a better solution.
					{
						mobjHierarchy.StoreNodePos(ref gmpBestPositions);
						lngBestX = lngCurX;

						// Each improvement resets the trial count, so a run stops only after 4
						// passes in a row with no improvement, or when mlngMaxPasses runs out.
						lngTrial = 0; /* resets counter to zero */
					}
					else
					{
						lngTrial++;
					}

					lngPass++;
				}
			
				// The working order can be worse than the stored best once the trials run out, so
				// the best stored order is put back.
				if (lngCurX > lngBestX)
				{
					// Back to best solution.
					mobjHierarchy.RestoreNodePos(gmpBestPositions);
					lngCurX = lngBestX;
				}
			}
		}

		private IGdpTwoLayerCrossMinModule LoadTwoLayerCrossMinModule()
		{
			IGdpTwoLayerCrossMinModule objTwoLayerCrossMinModule = null;

			if (mblnConstrainedTwoLayerHeuristic)
			{
				objTwoLayerCrossMinModule = new GdpConstrainedCrossingReduction(mobjHierarchy);
			}
			else
			{
				objTwoLayerCrossMinModule = new GdpWeightedMedianHeuristic(mobjHierarchy);
			}

			return objTwoLayerCrossMinModule;
		}

		private void DoTwoLayerCrossMin(bool blnBottomToTop, IGdpTwoLayerCrossMinModule objTwoLayerCrossMinModule)
		{
			// Set up direction specific variables for the loop.
			int kBeginning = 2;
			int kEnd = mobjHierarchy.MaxRank;
			int kStep = 1;
			GdpHierarchyDirection enmFixedLayerDir = GdpHierarchyDirection.Downward;
			if (!blnBottomToTop)
			{
				kBeginning = mobjHierarchy.MaxRank - 1;
				kEnd = 1;
				kStep = -1;
				enmFixedLayerDir = GdpHierarchyDirection.Upward;
			}

			// Multiplying by kStep makes this one test cover both an increasing and a decreasing
			// loop.
			for (int k = kBeginning; kStep * (k - kEnd) <= 0; k = k + kStep)
			{
				GdpLayer layer = mobjHierarchy.Layer(k);
				objTwoLayerCrossMinModule.DoCommand(layer, enmFixedLayerDir);
			}
		}

		private bool DoTransposeHeuristic (bool blnBottomToTop, bool blnLeftToRight, bool blnEqualPass)
		{
			// Set up direction specific variables for the loop.
			int kBeginning = 1;
			int kEnd = mobjHierarchy.MaxRank;
			int kStep = 1;
			if ( ! blnBottomToTop)
			{
				kBeginning = mobjHierarchy.MaxRank;
				kEnd = 1;
				kStep = -1;
			}

			bool blnMoved = false;
			for (int k = kBeginning; kStep * (k - kEnd) <= 0; k = k + kStep)		// For each rank (layer) do the following:
			{
				GdpLayer layer = mobjHierarchy.Layer(k);
		
				// Set up nodes' direction specific variables for the loop.
				int lngNodeBeginning = 1;
				// Runs to the next-to-last node so that j + 1 stays inside the layer; a layer of
				// one node has no pairs.
				int lngNodeEnd = layer.Length - 1;				// Last but one node.
				int lngNodeStep = 1;

				if (!blnLeftToRight)
				{	
					lngNodeBeginning = layer.Length - 1;		// Last but one node.
					lngNodeEnd = 1; 
					lngNodeStep = -1;
				}

				for (int j = lngNodeBeginning; lngNodeStep * (j - lngNodeEnd) <= 0; j = j + lngNodeStep)
				{
					int lngFirstIndex = j;
					GmpNode vulFirstNode = layer.Node(lngFirstIndex);
					bool blnLockedFirstNode = mobjHierarchy.GetNodeLock(vulFirstNode);

					int lngSecondIndex = j + 1;
					GmpNode vulSecondNode = layer.Node(lngSecondIndex);
					bool blnLockedSecondNode = mobjHierarchy.GetNodeLock(vulSecondNode);

					// A pair is skipped only when both nodes are locked; one locked node can still
					// change places with an unlocked neighbour.
					if (!(blnLockedFirstNode && blnLockedSecondNode))
					{		// Check for any possible change.
						// The result is the change in the number of crossings caused by swapping the two nodes.
						// Negative means fewer crossings, positive more and zero the same number.
						int lngResult = mobjHierarchy.CrossDelta3(layer,lngFirstIndex);
						if (lngResult < 0)
						{	// There is an improvement with the new arrangement.
							// We interchange the two nodes.
							layer.SwapNodes(lngFirstIndex, lngSecondIndex);
							blnMoved = true;
						}
						else if (lngResult == 0)
						{	// There is no difference between the two arrangements.
							// We interchange the two nodes only on an equal pass.
							if (blnEqualPass)
							{
								// This swap keeps the crossing count the same but changes the
								// order, which lets later sweeps reach other arrangements. It does
								// not set blnMoved, so it cannot make the transpose loop go on for
								// ever.
								layer.SwapNodes(lngFirstIndex, lngSecondIndex);
							}
						}
					}
				}
			}
			return blnMoved;
		}
	}
}
