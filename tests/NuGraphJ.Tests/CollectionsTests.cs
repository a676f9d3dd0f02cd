using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;
using Xunit;

namespace NuGraphJ.Tests
{
  public class CollectionsTests
  {
    [Fact]
    public void KeyedListKeepsOrderThroughInsertMoveAndRemove()
    {
      var list = new NgKeyedList<string>(new[] { "a", "b", "c" });
      list.AddFirst("z");          // z a b c
      list.AddAfter("x", "a");     // z a x b c
      list.AddBefore("y", "c");    // z a x b y c
      list.MoveAfter("z", "b");    // a x b z y c
      list.MoveLast("a");          // x b z y c a
      list.MoveBefore("c", "x");   // c x b z y a
      Assert.True(list.Remove("b"));
      Assert.False(list.Remove("b"));

      Assert.Equal(new[] { "c", "x", "z", "y", "a" }, list);
      Assert.Equal(new[] { "a", "y", "z", "x", "c" }, list.Reversed);
      Assert.Equal("a", list.Succ("y"));
      Assert.Null(list.Succ("a"));
      Assert.Equal("c", list.CyclicSucc("a"));
      Assert.Equal("a", list.CyclicPred("c"));
    }

    [Fact]
    public void KeyedListRelinksTheSameNodesWhenReversingShiftingJoiningAndSorting()
    {
      var list = new NgKeyedList<int>(new[] { 1, 2, 3, 4, 5 });
      list.Reverse(2, 4);          // 1 4 3 2 5
      list.Shift(3);               // 3 2 5 1 4
      list.Reverse();              // 4 1 5 2 3
      Assert.Equal(new[] { 4, 1, 5, 2, 3 }, list);

      var front = new NgKeyedList<int>(new[] { 7, 6 });
      list.ConcFirst(front);       // 7 6 4 1 5 2 3
      Assert.Empty(front);
      Assert.Equal(new[] { 7, 6, 4, 1, 5, 2, 3 }, list);

      list.Sort(Comparer<int>.Default);
      Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, list);

      // Every value still finds its own node after all the moves.
      list.MoveFirst(7);
      list.MoveAfter(1, 4);
      Assert.Equal(new[] { 7, 2, 3, 4, 1, 5, 6 }, list);
      Assert.Equal(7, list.RemoveFirst());
      Assert.Equal(6, list.RemoveLast());
      Assert.Equal(5, list.Count);
    }

    [Fact]
    public void BinaryHeapServesLowestPriorityFirstAndTiesInArrivalOrder()
    {
      var heap = new NgBinaryHeap<string, int>();
      heap.Add("c", 3);
      heap.Add("b1", 2);
      heap.Add("a", 1);
      heap.Add("d", 4);
      heap.Add("b2", 2);
      heap.Add("e", 5);
      heap.Update("d", 0);         // now first
      heap.Update("b1", 2);        // same priority, but now behind b2
      heap.RemoveAt(heap.IndexOf("e"));

      var order = new List<string>();
      while (heap.Count > 0)
        order.Add(heap.RemoveMinimum());
      Assert.Equal(new[] { "d", "a", "b2", "b1", "c" }, order);
      Assert.Throws<InvalidOperationException>(() => heap.RemoveMinimum());
    }

    [Fact]
    public void BinaryQueueOrdersByThePriorityFunctionAndRepositionsOnUpdate()
    {
      var cost = new Dictionary<string, double> { { "x", 3 }, { "y", 1 }, { "z", 2 } };
      var queue = new NgBinaryQueue<string, double>(v => cost[v]);
      foreach (string v in cost.Keys)
        queue.Enqueue(v);
      Assert.Equal("y", queue.Peek());

      cost["x"] = 0;
      queue.Update("x");
      Assert.Equal("x", queue.Dequeue());
      Assert.Equal("y", queue.Dequeue());
      Assert.True(queue.Contains("z"));
      Assert.Equal("z", queue.Dequeue());
      Assert.Throws<InvalidOperationException>(() => queue.Peek());
    }
  }
}
