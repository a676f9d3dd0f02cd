/*
 * Generates a recursive-matrix random graph as integer vertex pairs and stores it in a
 * row-compressed sparse layout. Generate draws each edge by descending through quadrant choices
 * weighted by A-D and can relabel vertices through a random permutation. It then applies the
 * self-loop, parallel-edge and bidirectional rules, sorts the entries by row and builds the row
 * pointers. The Adj* methods read that layout and are only meaningful after Generate has run. If
 * WeightedEdges is set, Generate finally overwrites each entry's row field with a random weight.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Generators
{
  public class RmatEngine
  {
    #region Private data

    private readonly Random mRandom;
    private readonly int mVertexCount;
    private readonly int mEdgeCount;
    private readonly double mA;
    private readonly double mB;
    private readonly double mC;
    private readonly double mD;
    private readonly bool mDirectedEdges;
    private readonly bool mBidirectionalEdges;
    private readonly bool mAllowSelfLoops;
    private readonly bool mAllowParallelEdges;
    private readonly bool mPermuteVertices;
    /// <summary>
    /// Number of quadrant levels descended per edge, which is the floor of log2 of the vertex
    /// count.
    /// </summary>
    private readonly int mScale;

    private bool mWeightedEdges;
    private int mMinWeight;
    private int mMaxWeight;

    /// <summary>
    /// Edges as (row, column) pairs, sorted by row after Generate; Item1 holds the weight instead
    /// once weighting has run.
    /// </summary>
    private readonly List<IntPair> mRowEntries;
    /// <summary>
    /// mRowPointers[i] and mRowPointers[i+1] bound row i's entries, so the list holds VertexCount+1
    /// values.
    /// </summary>
    private readonly List<int> mRowPointers;

    /// <summary>
    /// Used as a dictionary key, relying on default value-type equality over both fields.
    /// </summary>
    private struct IntPair
    {
      public int Item1;
      public int Item2;

      public IntPair(int item1, int item2)
      {
        Item1 = item1;
        Item2 = item2;
      }

      public void Reverse()
      {
        var temp = Item1;
        Item1 = Item2;
        Item2 = temp;
      }
    }

    #endregion // Private data

    #region Constructors

    public RmatEngine(int n, int m,
      double a, double b, double c, double d,
      bool directedEdges, bool allowSelfLoops, bool allowParallelEdges,
      bool bidirectionalEdges, bool permuteVertices, Random rnd)
    {
      this.mVertexCount = n;
      this.mEdgeCount = m;
      this.mA = a;
      // For undirected graphs the two off-diagonal weights are averaged, so the mirror quadrants
      // are equally likely.
      this.mB = directedEdges ? b : (b + c) / 2;
      this.mC = directedEdges ? c : (b + c) / 2;
      this.mD = d;
      this.mDirectedEdges = directedEdges;
      this.mAllowSelfLoops = allowSelfLoops;
      this.mAllowParallelEdges = allowParallelEdges;
      // Bidirectional copies apply only to directed graphs.
      this.mBidirectionalEdges = directedEdges ? bidirectionalEdges : false;
      this.mPermuteVertices = permuteVertices;
      this.mRandom = rnd;
      this.mScale = this.GetScale(n);
      this.mWeightedEdges = false;
      this.mMinWeight = 1;
      this.mMaxWeight = 10;

      this.mRowPointers = new List<int>(this.mVertexCount + 1);
      this.mRowEntries = new List<IntPair>(this.mEdgeCount);

      // Normalize the probabilities.
      double sum = this.mA + this.mB + this.mC + this.mD;
      mA = mA / sum;
      mB = mB / sum;
      mC = mC / sum;
      mD = mD / sum;
    }

    #endregion // Constructors

    #region Public methods

    /// <summary>
    /// Returns the number of stored neighbours of row i by taking the difference of consecutive row
    /// pointers; it is valid only after Generate.
    /// </summary>
    public int AdjCount(int i)
    {
      return this.mRowPointers[i + 1] - this.mRowPointers[i];
    }

    /// <summary>
    /// Gets the j'th vertex adjacent to vertex i.
    /// </summary>
    public int AdjVertex(int i, int j)
    {
      return this.mRowEntries[this.mRowPointers[i] + j].Item2;
    }

    /// <summary>
    /// Gets the weight for the j'th vertex adjacent to vertex i.
    /// </summary>
    public int AdjWeight(int i, int j)
    {
      return this.mRowEntries[this.mRowPointers[i] + j].Item1;
    }

    public IEnumerable<int> AdjVertices(int i)
    {
      for (int j = this.mRowPointers[i]; j < this.mRowPointers[i + 1]; j++)
        yield return this.mRowEntries[j].Item2;
    }

    /// <summary>
    /// Generates the R-MAT graph.
    /// </summary>
    public void Generate()
    {
      // A later call starts afresh rather than adding to the entries of the one before.
      this.mRowEntries.Clear();
      this.mRowPointers.Clear();
      // P is null when permutation is off, and it is then never indexed.
      List<int> P = this.GenerateVertexPermutation();
      Dictionary<IntPair, int> edgeSet = this.GenerateEdgeSet();

      for (int i = 0; i < this.mEdgeCount; i++)
      {
        IntPair e = this.GenerateEdge();

        if (this.PermuteVertices)
        {
          e.Item1 = P[e.Item1];
          e.Item2 = P[e.Item2];
        }

        // Undirected edges are stored with the larger index first, so each undirected edge sits in
        // exactly one row.
        if (!this.DirectedEdges && e.Item2 > e.Item1)
          e.Reverse();

        // Decrementing i retries the same slot, so exactly mEdgeCount draws are accepted; a
        // bidirectional copy of each edge other than a loop is added on top of that count.
        if (!this.AllowSelfLoops && e.Item1 == e.Item2)
          i--;
        else if (!this.AllowParallelEdges && edgeSet.ContainsKey(e))
          i--;
        else
        {
          this.AddEdge(e, edgeSet);
          if (this.BidirectionalEdges && e.Item1 != e.Item2)
          {
            e.Reverse();
            this.AddEdge(e, edgeSet);
          }
        }
      }

      // Sorting must come before row-pointer construction and weighting, since both rely on
      // entries being grouped by row.
      this.SortMatrixEntries();

      if (this.WeightedEdges)
        this.GenerateEdgeWeights();
    }

    #endregion // Public methods

    #region Private methods

    private int GetScale(int n)
    {
      int res = 0;
      // Counts significant bits and subtracts one. Example: n=8 takes four shifts to reach zero,
      // giving 3, and n=10 also gives 3.
      for (; n > 0; n >>= 1)
        res++;

      return res - 1;
    }

    private List<int> GenerateVertexPermutation()
    {
      List<int> P = null;
      if (this.mPermuteVertices)
      {
        P = new List<int>(this.mVertexCount);
        for (int i = 0; i < this.mVertexCount; i++)
          P.Add(i);

        for (int i = 0; i < this.mVertexCount; i++)
        {
          int j = this.mRandom.Next(i, this.mVertexCount);
          int t = P[i];
          P[i] = P[j];
          P[j] = t;
        }
      }
      return P;
    }

    private Dictionary<IntPair, int> GenerateEdgeSet()
    {
      Dictionary<IntPair, int> edgeSet = null;
      if (!this.mAllowParallelEdges)
        edgeSet = new Dictionary<IntPair, int>(this.mEdgeCount);
      return edgeSet;
    }

    private IntPair GenerateEdge()
    {
      double a = this.mA;
      double b = this.mB;
      double c = this.mC;
      double d = this.mD;

      int u = 0;
      int v = 0;
      // half is the offset added when the lower or right half is chosen, and it halves at each
      // level. With 8 vertices the three levels add 4, 2 and 1, covering indices 0..7.
      int half = this.mVertexCount / 2;

      int s = this.mScale;
      for (int i = 0; i < s; i++)
      {
        double val = this.mRandom.NextDouble();

        // One uniform draw picks the quadrant. Below a keeps both indices, [a, a+b) moves the
        // column, [a+b, a+b+c) moves the row, and the rest moves both.
        if (val >= a)
        {
          if (val < a + b)
            v += half;
          else if (val >= a + b && val < a + b + c)
            u += half;
          else
          {
            u += half;
            v += half;
          }
        }

        // Divide by two the size of our window...
        half = half / 2;

        // ...and _perturb_ our probabilities.
        a *= 0.9 + 0.2 * this.mRandom.NextDouble();
        b *= 0.9 + 0.2 * this.mRandom.NextDouble();
        c *= 0.9 + 0.2 * this.mRandom.NextDouble();
        d *= 0.9 + 0.2 * this.mRandom.NextDouble();

        // Each weight was just scaled by a random factor in [0.9, 1.1). Renormalising restores a
        // total of 1, and deriving d by subtraction keeps the sum exact despite rounding.
        double sum = a + b + c + d;
        a /= sum;
        b /= sum;
        c /= sum;
        d = 1 - a - b - c;
      }

      IntPair e = new IntPair(u, v);
      return e;
    }

    private void AddEdge(IntPair e, Dictionary<IntPair, int> edgeSet)
    {
      // Insert edge into our _row-compressed_ sparse matrix structure.
      this.mRowEntries.Add(e);

      if (edgeSet != null)
        edgeSet.Add(e, 0);
    }

    private void SortMatrixEntries()
    {
      this.mRowEntries.Sort(CompareEdgePairs);
      // Row pointers are built in one pass over the sorted entries; each row ends at the first
      // entry with a larger row. Example: with 3 vertices and entries (0,1), (0,2), (2,0), the
      // pointers become 0, 2, 2, 3.
      this.mRowPointers.Add(0);
      
      int j = 0;
      for (int i = 0; i < this.mVertexCount; i++)
      {
        while (j < this.mRowEntries.Count && this.mRowEntries[j].Item1 == i)
          j++;

        this.mRowPointers.Add(j);
      }
    }

    private static int CompareEdgePairs(IntPair x, IntPair y)
    {
      // Subtraction gives the comparison result; the fields are non-negative vertex numbers, so
      // the difference cannot overflow.
      if (x.Item1 != y.Item1)
        return x.Item1 - y.Item1;
      else 
        return x.Item2 - y.Item2;
    }
    
    private void GenerateEdgeWeights()
    {
      double range = this.MaxWeight - this.MinWeight;
      for (int i = 0; i < this.mRowEntries.Count; i++)
      {
        IntPair e = this.mRowEntries[i];
        // Weights fall in [MinWeight, MaxWeight); with the defaults 1 and 10, range is 9 and the
        // results are 1..9. Item1 can be replaced because the row pointers already encode each
        // entry's row.
        e.Item1 = this.MinWeight + (int) (range * this.mRandom.NextDouble());
        this.mRowEntries[i] = e;
      }
    }

    #endregion // Private methods

    #region Public properties

    public int VertexCount
    {
      get { return this.mVertexCount; }
    }

    public int EdgeCount
    {
      get { return this.mEdgeCount; }
    }

    public double A
    {
      get { return this.mA; }
    }

    public double B
    {
      get { return this.mB; }
    }

    public double C
    {
      get { return this.mC; }
    }

    public double D
    {
      get { return this.mD; }
    }

    public bool DirectedEdges
    {
      get { return this.mDirectedEdges; }
    }

    public bool AllowSelfLoops
    {
      get { return this.mAllowSelfLoops; }
    }

    public bool AllowParallelEdges
    {
      get { return this.mAllowParallelEdges; }
    }

    public bool BidirectionalEdges
    {
      get { return this.mBidirectionalEdges; }
    }

    public bool PermuteVertices
    {
      get { return this.mPermuteVertices; }
    }

    public int Scale
    {
      get { return this.mScale; }
    }

    public bool WeightedEdges
    {
      get { return mWeightedEdges; }
      set { mWeightedEdges = value; }
    }

    public int MinWeight
    {
      get { return mMinWeight; }
      set { mMinWeight = value; }
    }

    public int MaxWeight
    {
      get { return mMaxWeight; }
      set { mMaxWeight = value; }
    }

    #endregion // Public properties

  }
}
