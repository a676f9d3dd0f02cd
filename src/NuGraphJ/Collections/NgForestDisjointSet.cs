/*
 * Disjoint sets kept as a forest: each value points to a parent, and a root points to itself and
 * represents its set. FindSet repoints every value it passes straight at the root; Union hangs
 * the root of lower rank under the other.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections
{
  /// <summary>
  /// A disjoint-set forest with union by rank and path compression.
  /// </summary>
  public class NgForestDisjointSet<TItem> : INgDisjointSet<TItem>
  {
    private readonly Dictionary<TItem, TItem> mParents;
    private readonly Dictionary<TItem, int> mRanks;
    private int mSetCount;

    /// <summary>
    /// Creates one singleton set for each value.
    /// </summary>
    public NgForestDisjointSet(IEnumerable<TItem> values)
    {
      mParents = new Dictionary<TItem, TItem>();
      mRanks = new Dictionary<TItem, int>();
      foreach (TItem value in values)
        MakeSet(value);
    }

    public int SetCount
    {
      get { return mSetCount; }
    }

    public int ElementCount
    {
      get { return mParents.Count; }
    }

    public void MakeSet(TItem value)
    {
      mParents.Add(value, value);
      mRanks.Add(value, 0);
      mSetCount++;
    }

    public TItem FindSet(TItem value)
    {
      TItem parent;
      if (!mParents.TryGetValue(value, out parent))
        throw new ArgumentException("The value is not in any set.", "value");
      if (EqualityComparer<TItem>.Default.Equals(parent, value))
        return value;
      TItem root = FindSet(parent);
      mParents[value] = root;
      return root;
    }

    public bool AreInSameSet(TItem left, TItem right)
    {
      return EqualityComparer<TItem>.Default.Equals(FindSet(left), FindSet(right));
    }

    /// <summary>
    /// Joins the sets of both values; afterwards they are always in the same set, so this
    /// returns true.
    /// </summary>
    public bool Union(TItem left, TItem right)
    {
      TItem leftRoot = FindSet(left);
      TItem rightRoot = FindSet(right);
      if (!EqualityComparer<TItem>.Default.Equals(leftRoot, rightRoot))
      {
        int leftRank = mRanks[leftRoot];
        int rightRank = mRanks[rightRoot];
        if (leftRank < rightRank)
        {
          mParents[leftRoot] = rightRoot;
        }
        else
        {
          mParents[rightRoot] = leftRoot;
          if (leftRank == rightRank)
            mRanks[leftRoot] = leftRank + 1;
        }
        mSetCount--;
      }
      return true;
    }

    public bool Contains(TItem value)
    {
      return mParents.ContainsKey(value);
    }
  }
}
