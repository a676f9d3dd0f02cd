using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using i2.Notebook.NuGraphJ.Graphs.Compatibility;

namespace i2.Notebook.NuGraphJ.Layout.Compatibility
{
    /// <summary>
    /// Counts crossings between adjacent layers using a bucket pass plus an accumulator tree.
    /// Arrays are sized once from the hierarchy's per-layer maxima.
    /// </summary>
    public class GdpCrossingCounter
    {
        private GdpHierarchy mobjHierarchy;
        private int mlngMaxLayerNodes;
        private int mlngMaxLayerEdges;
        private List<NorthSouthRecord> mlngNorthSouthArray;
        private int[] mlngBucketPointer;
        private int mlngMaxTreeSize;
        private int[] mlngTree;

        //*************************************************************************
        //* Constructor
        //* Hierarchy = the hierarchy containing the nodes for which to count crossings
        //*************************************************************************
        public GdpCrossingCounter(GdpHierarchy Hierarchy)
        {
            mobjHierarchy = Hierarchy;
            mlngMaxLayerNodes = mobjHierarchy.MaxLayerNodes;
            mlngMaxLayerEdges = mobjHierarchy.MaxLayerEdges;
            // Index 0 is never used. Records are 1-based to match layer positions.
            mlngNorthSouthArray
                = NgArray.CreateArrayList<NorthSouthRecord>(mlngMaxLayerEdges + 1,
                null);
            {
                for (int i = 0; i < mlngMaxLayerEdges; i++)
                {
                    mlngNorthSouthArray[i + 1] = new NorthSouthRecord();
                }
            }
            //***** Initialise bucket pointer array
            mlngBucketPointer = new int[mlngMaxLayerNodes + 2];
            //***** Calculate the size of the accumulator tree necessary
            int lngPowerOfTwo = 1;
            // Rounded up to a power of two, so the tree fits any southern layer up to
            // MaxLayerNodes. Example: 5 nodes give 8 leaves and 15 tree slots.
            while (lngPowerOfTwo < mlngMaxLayerNodes)
            {
                lngPowerOfTwo = lngPowerOfTwo * 2;
            }
            mlngMaxTreeSize = 2 * lngPowerOfTwo - 1;
            mlngTree = new int[mlngMaxTreeSize];
        }

        #region "High level Crossing procedures"

        //*************************************************************************
        //* Name:          CrossCount
        //*
        //* Purpose:       Count the number of edge crossings in the current
        //*                node ordering of the graph's hierarchy. May be used as a control
        //*                measure of CrossDelta3.
        //*
        //* Globals:       <None>
        //*
        //* Parameters:    <None>
        //*
        //* Invokes:       CrossCount2
        //*
        //* Assumptions:   Node orders are in a satisfactory state
        //*
        //* Returns:       The total crossing count over all adjacent layer pairs
        //*
        //* Modifications: 29 July 2005
        //**************************************************************************
        public int CrossCount()
        {
            // Each layer from 1 to MaxRank-1 is paired with the layer above it, so every adjacent
            // pair is counted once.
            int lngCC = 0;
            // Iterate through the free layers of the hierarchy from the top
            for (int lngLayerNum = 1; lngLayerNum <= mobjHierarchy.MaxRank - 1;
                lngLayerNum++)
            {
                GdpLayer objLayer = mobjHierarchy.Layer(lngLayerNum);
                lngCC += CrossCount2(objLayer, GdpHierarchyDirection.Upward);
            }

            return lngCC;
        }

        //*************************************************************************
        //* Name:          CrossCount3
        //*
        //* Purpose:       Calculate the number of edge crossings between a free layer
        //*                and the two layers adjacent to it.
        //*
        //* Globals:       <none>
        //*
        //* Parameters:    Layer - The hierachy layer to count crossings for.
        //*
        //* Assumptions:   Node orders are in a satisfactory state
        //*
        //* Returns:       <number of crossings>
        //*
        //* Modifications: 12 August 2005
        //**************************************************************************
        public int CrossCount3(GdpLayer Layer)
        {
            int lngCC
                = CrossCount2(Layer, GdpHierarchyDirection.Upward)
                + CrossCount2(Layer, GdpHierarchyDirection.Downward);
            return lngCC;
        }

        //*************************************************************************
        //* Name:          CrossCount2
        //*
        //* Purpose:       Calculate the number of edge crossings between a pair
        //*                of adjacent hierarchy layers
        //*
        //* Globals:       <None>
        //*
        //* Parameters:    Layer   - The hierarchy layer to start the count from.
        //*                AdjDir  - The layer below or above.
        //*
        //* Invokes:       BiLayerCrossCount
        //*
        //* Assumptions:   Node orders are in a satisfactory state
        //*
        //* Returns:       <A count of the edge crossings in a layer pair>
        //*
        //* Modifications: 19 May 2005
        //**************************************************************************
        public int CrossCount2(GdpLayer Layer, GdpHierarchyDirection AdjDir)
        {
            GdpLayer objFreeLayer = Layer;
            int lngFreeCount = objFreeLayer.Length;
            // The free direction is not used below. BiLayerCrossCount takes it only as a
            // parameter.
            GdpHierarchyDirection lngFreeDir = mobjHierarchy.OppositeDirection(AdjDir);

            GdpLayer objFixedLayer = objFreeLayer.AdjLayer(AdjDir);
            if (objFixedLayer == null)
            {
                return 0;
            }
            int lngFixedCount = objFixedLayer.Length;
            GdpHierarchyDirection lngFixedDir = AdjDir;

            int lngBiCC = 0;
            //Make objFreeLayer the longer layer for straightforward sweeping
            if (lngFreeCount > lngFixedCount)
            {
                lngBiCC = BiLayerCrossCount(objFreeLayer, lngFreeCount, lngFreeDir,
                    objFixedLayer, lngFixedCount, lngFixedDir);
            }
            else
            {
                lngBiCC = BiLayerCrossCount(objFixedLayer, lngFixedCount, lngFixedDir,
                    objFreeLayer, lngFreeCount, lngFreeDir);
            }

            return lngBiCC;
        }

        //*************************************************************************
        //* Name:          BiLayerCrossCount
        //*
        //* Purpose:       Calculate the number of edge crossings between two layers both
        //*                of which are free.
        //*
        //* Globals:       <None>
        //*
        //* Parameters:    objNorthLayer - The longer of the North-South layer pair.
        //*                lngNorthCount - The length of objNorthLayer.
        //*                lngNorthDir   - The search direction from objNorthLayer.
        //*                objSouthLayer - The shorter of the North-South layer pair.
        //*                lngSouthCount - The length of objSouthLayer.
        //*                lngSouthDir   - The search direction from objSouthLayer.
        //*
        //* Invokes:       DoAccumulatorTreeCount - Performs crossings count using the
        //*                                         accumulator tree method.
        //*
        //* Assumptions:   <None>
        //*
        //* Returns:       Count of edge crossings between the two layers.
        //*
        //* Modifications: 19 May 2005
        //**************************************************************************
        private int BiLayerCrossCount(GdpLayer objNorthLayer, int lngNorthCount,
            GdpHierarchyDirection lngNorthDir, GdpLayer objSouthLayer, int lngSouthCount,
            GdpHierarchyDirection lngSouthDir)
        {
            int lngEdgeCount = 0;
            // This is a prefix sum giving each north node's first slot in the edge array. Example:
            // degrees 2, 0 and 3 give pointers 1, 3, 3 and 6.
            mlngBucketPointer[1] = 1;
            for (int lngPos = 1; lngPos <= lngNorthCount; lngPos++)
            {
                //* Copy the positions of the southerly neighbours of nodes in
                //* objNorthLayer into an indexed array
                GmpNode objNorthNode = objNorthLayer.Node(lngPos);
                INgCursor<GmpEdge> northNeighbours
                    = objNorthLayer.AdjEdges(objNorthNode, lngSouthDir);

                int lngNeighbourCount = northNeighbours.Count;
                mlngBucketPointer[lngPos + 1] = mlngBucketPointer[lngPos] + lngNeighbourCount;
                lngEdgeCount += lngNeighbourCount;
            }

            // Walking south nodes in order leaves each north bucket filled with south positions in
            // ascending order. That is the edge order the tree count needs, without a sort.
            for (int lngPos = 1; lngPos <= lngSouthCount; lngPos++)
            {
                //* Access the positions of the neighbours of the node one pos along
                //* objSouthLayer in the array
                GmpNode objSouthNode = objSouthLayer.Node(lngPos);
                INgCursor<GmpEdge> cAdjEdges
                    = objSouthLayer.AdjEdges(objSouthNode, lngNorthDir);
                foreach (GmpEdge edge in cAdjEdges)
                {
                    GmpNode objNorthNode = edge.Opposite(objSouthNode);
                    int lngNorthPos = objNorthLayer.NodePos(objNorthNode);
                    int lngKPos = mlngBucketPointer[lngNorthPos];
                    mlngNorthSouthArray[lngKPos].SouthPos = lngPos;
                    // The pointer is bumped past the slot just filled. After this pass each
                    // pointer points to its next bucket's start, so the array must be rebuilt from
                    // slot 1 on every call.
                    mlngBucketPointer[lngNorthPos] = lngKPos + 1;
                }
            }

            return DoAccumulatorTreeCount(lngSouthCount, lngEdgeCount);
        }

        #endregion

        #region "Node Swap Methods"

        //*************************************************************************
        //* Name:          CrossDelta3
        //*
        //* Purpose:       Calculate the net change in crossings between a free layer
        //*                and the two layers adjacent to it from a swap between two
        //*                two neighbouring nodes
        //*
        //* Globals:       <none>
        //*
        //* Parameters:    Layer - The hierachy layer containing the node swap
        //*                Pos   - The position of the left node of the neighbouring pair
        //*                        that were swapped
        //*
        //* Assumptions:   Node orders are in a satisfactory state
        //*
        //* Returns:       <swap crossing value>
        //*
        //* Modifications: 12 August 2005
        //**************************************************************************
        public int CrossDelta3(GdpLayer Layer, int Pos)
        {
            // The result is crossings after the swap minus crossings before it. A negative value
            // means the swap helps.
            int lngDC = 0;
            lngDC = CrossDelta2(Layer, Pos, GdpHierarchyDirection.Upward)
                + CrossDelta2(Layer, Pos, GdpHierarchyDirection.Downward);
            return lngDC;
        }

        //*************************************************************************
        //* Name:          CrossDelta2
        //*
        //* Purpose:       Calculate the net change in crossings between two layers
        //*                from a swap between two two neighbouring nodes in one of the
        //*                two layers.
        //*
        //* Globals:       <none>
        //*
        //* Parameters:    Layer  - The hierachy layer containing the node swap
        //*                Pos    - The position of the left node of the neighbouring pair
        //*                         that were swapped
        //*                AdjDir - The direction to the other layer to consider in
        //*                         the calculation
        //*
        //* Invokes:       <none>
        //*
        //* Assumptions:   Node orders are in a satisfactory state
        //*
        //* Returns:       <swap crossing value>
        //*
        //* Modifications: 12 August 2005
        //**************************************************************************
        public int CrossDelta2(GdpLayer Layer, int Pos, GdpHierarchyDirection AdjDir)
        {
            GdpLayer objFreeLayer = Layer;
            GdpLayer objFixedLayer = objFreeLayer.AdjLayer(AdjDir);
            if (objFixedLayer == null)
            {
                return 0;
            }

            int lngLeftPos = Pos;
            int lngRightPos = Pos + 1;
            GmpNode objLeftNode = objFreeLayer.Node(lngLeftPos);
            GmpNode objRightNode = objFreeLayer.Node(lngRightPos);

            GdpHierarchyDirection lngFixedDir = AdjDir;
            INgCursor<GmpEdge> cAdjEdges
                = objFreeLayer.AdjEdges(objLeftNode, lngFixedDir);
            // If either node has no edges toward this layer, swapping cannot change crossings
            // here.
            if (cAdjEdges.Count == 0)
            {
                return 0;
            }

            int lngEdgeCount = 0;
            foreach (GmpEdge adjEdge in cAdjEdges)
            {
                lngEdgeCount++;
                GmpNode objNorthNode = adjEdge.Opposite(objLeftNode);
                mlngNorthSouthArray[lngEdgeCount].NorthPos
                    = objFixedLayer.NodePos(objNorthNode);
                // South positions 1 and 2 stand for the left and right node, so the tree needs
                // only two leaves.
                mlngNorthSouthArray[lngEdgeCount].SouthPos = 1;
            }

            cAdjEdges = objFreeLayer.AdjEdges(objRightNode, lngFixedDir);
            if (cAdjEdges.Count == 0)
            {
                return 0;
            }

            foreach (GmpEdge adjEdge in cAdjEdges)
            {
                lngEdgeCount++;
                GmpNode objNorthNode = adjEdge.Opposite(objRightNode);
                mlngNorthSouthArray[lngEdgeCount].NorthPos
                    = objFixedLayer.NodePos(objNorthNode);
                mlngNorthSouthArray[lngEdgeCount].SouthPos = 2;
            }

            //* Sort mlngNorthSouthArray by positions in objFixedLayer lower
            NgList.Sort(mlngNorthSouthArray, 1, lngEdgeCount,
                new NgComparer<NorthSouthRecord>());

            int lngCrossCount1
                = DoAccumulatorTreeCount(2, lngEdgeCount);

            //* Flip SouthPos in mlngNorthSouthArray
            for (int i = 1; i <= lngEdgeCount; i++)
            {
                // Maps 1 to 2 and 2 to 1, which models the swap.
                mlngNorthSouthArray[i].SouthPos
                    = 1 + (mlngNorthSouthArray[i].SouthPos % 2);
            }

            //* Sort mlngNorthSouthArray by positions in objFixedLayer again, so that the
            //* edges are ordered as if the nodes in the free layer had been swapped.
            NgList.Sort(mlngNorthSouthArray, 1, lngEdgeCount,
                new NgComparer<NorthSouthRecord>());

            int lngCrossCount2
                = DoAccumulatorTreeCount(2, lngEdgeCount);
            int lngSwapCrossCount = lngCrossCount2 - lngCrossCount1;

            return lngSwapCrossCount;
        }

        #endregion

        #region "Low level counting routines"

        //*************************************************************************
        //* Name       : DoAccumulatorTreeCount
        //*
        //* Purpose    : Use an accumulator tree search to count the number of edge
        //*              crossings between two layers. Counts are made based on
        //*              mlngNorthSouthArray.
        //*
        //* Parameters : lngSouthCount - # Nodes in southerly layer
        //*              lngEdgeCount  - # Edges to count for
        //*
        //* Returns    : A count of the crossings
        //*************************************************************************
        private int DoAccumulatorTreeCount(int lngSouthCount, int lngEdgeCount)
        {
            //***** Determine lngFirstLeaf = size of the tree search space, in leaves.
            int lngFirstLeaf = 1;
            // The leaf count is the next power of two at or above lngSouthCount. After the
            // decrement, lngFirstLeaf is the index just before the first leaf, so south position 1
            // lands on leaf lngFirstLeaf.
            while (lngFirstLeaf < lngSouthCount)
            {
                lngFirstLeaf = 2 * lngFirstLeaf;
            }

            //***** Determine lngTreeSize = size of the tree search space, in nodes.
            int lngTreeSize = 2 * lngFirstLeaf - 1;
            lngFirstLeaf = lngFirstLeaf - 1;

            //***** Initialise the tree array
            for (int i = 0; i < lngTreeSize; i++)
            {
                mlngTree[i] = 0;
            }

            int lngCrossCount = 0;
            for (int lngI = 1; lngI <= lngEdgeCount; lngI++)
            {
                // Edges must arrive sorted by north then south position. Each edge adds the count
                // of earlier edges with a larger south position, taken from the right siblings
                // along its path to the root.
                int lngP = mlngNorthSouthArray[lngI].SouthPos + lngFirstLeaf - 1;
                mlngTree[lngP] = mlngTree[lngP] + 1;
                while (lngP > 0)
                {
                    // An odd index is a left child, so its right sibling at lngP+1 holds earlier
                    // edges further south. Example: south leaves 1 and 2 with an earlier edge at 2
                    // give one crossing for the edge arriving at 1.
                    if (lngP % 2 == 1)
                    {
                        lngCrossCount += mlngTree[lngP + 1];
                    }
                    lngP = (lngP - 1) / 2;
                    mlngTree[lngP]++;
                }
            }
            return lngCrossCount;
        }
        #endregion

        #region "Supporting Classes"

        //* This algorithm uses an array of record structures. Each record holds the
        //* positions of the fixed layer node at each end of a edge between the two layers
        //* under crossing count consideration. The north position being in the
        //* fixed layer and the south position being in the free layer.
        private class NorthSouthRecord : System.IComparable<NorthSouthRecord>
        {
            //* North-South edge array support methods and variables
            public int NorthPos;    //* The position of the fixed node at one end of an
            //* edge. A fixed node belongs to the layer north of the free layer.
            public int SouthPos;    //* The position  of the other node of the edge, one in
            //* the free layer, which is one layer south of the fixed.

            public NorthSouthRecord()
            {
                NorthPos = 0;
                SouthPos = 0;
            }

            #region IComparable<NorthSouthRecord> Members

            /// <summary>
            /// Orders by north position, then by south position, so edges sharing a north node do
            /// not count as crossing.
            /// </summary>
            public int CompareTo(NorthSouthRecord other)
            {
                int lngIsGreater = 0;
                if (NorthPos < other.NorthPos)
                {
                    lngIsGreater = -1;
                }
                else if(NorthPos > other.NorthPos)
                {
                    lngIsGreater = 1;
                }
                else if(SouthPos < other.SouthPos)
                {
                    lngIsGreater = -1;
                }
                else if (SouthPos > other.SouthPos)
                {
                    lngIsGreater = 1;
                }
                else
                {
                    lngIsGreater = 0;
                }
                return lngIsGreater;
            }

            #endregion
        }

        #endregion
    }
}
