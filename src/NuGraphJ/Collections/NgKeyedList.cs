using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections
{
   /// <summary>
   /// A linked list paired with a value-to-node dictionary, so finding, moving and removing a value
   /// are O(1). Each value can appear at most once. Values must be non-null and usable as
   /// dictionary keys, and a value whose hash changes while it is in the list can no longer be
   /// found.
   /// </summary>
   public class NgKeyedList<TValue> : INgCursor<TValue>
   {
      private NgLinkedList<TValue> mList;
      /// <summary>
      /// Must always hold exactly the values in mList, each mapped to its own node. Every add and
      /// remove updates both.
      /// </summary>
      private Dictionary<TValue, NgLinkedListNode<TValue>> mListNodes;

      /// <summary>
      ///   Gets the number of items currently in the list.
      /// </summary>
      /// <returns>
      ///   <see cref="Int32"/> containing the number of items currently in the list.
      /// </returns>
      public int Count
      {
         get { return mList.Count; }
      }

      /// <summary>
      ///   Indicates whether the NgKeyedList is empty.
      /// </summary>
      /// <returns>
      ///   True if the list is empty; otherwise False.
      /// </returns>
      public bool IsEmpty
      {
         get { return mList.Count == 0; }
      }

      #region Constructors

      public NgKeyedList()
      {
         mList = new NgLinkedList<TValue>();
         mListNodes = new Dictionary<TValue, NgLinkedListNode<TValue>>();
      }

      public NgKeyedList(IEnumerable<TValue> items) : this()
      {
         foreach (TValue item in items)
            AddLast(item);
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Adding a value already in the list throws from the dictionary, but only after it has been
      /// linked into mList, so the two structures then disagree. Check Contains first when
      /// duplicates are possible.
      /// </summary>
      public void AddFirst(TValue value)
      {
         NgLinkedListNode<TValue> newNode = mList.AddFirst(value);
         mListNodes.Add(value, newNode);
      }

      public void AddLast(TValue value)
      {
         NgLinkedListNode<TValue> newNode = mList.AddLast(value);
         mListNodes.Add(value, newNode);
      }

      public void AddAfter(TValue newValue, TValue afterValue)
      {
         // Throws KeyNotFoundException when afterValue is not in the list.
         NgLinkedListNode<TValue> afterNode = mListNodes[afterValue];
         NgLinkedListNode<TValue> newNode = mList.AddAfter(afterNode, newValue);
         mListNodes.Add(newValue, newNode);
      }

      public void AddBefore(TValue newValue, TValue beforeValue)
      {
         NgLinkedListNode<TValue> beforeNode = mListNodes[beforeValue];
         NgLinkedListNode<TValue> newNode = mList.AddBefore(beforeNode, newValue);
         mListNodes.Add(newValue, newNode);
      }

      /// <summary>
      ///   Removes all items from the NgKeyedList.
      /// </summary>
      public void Clear()
      {
         mList.Clear();
         mListNodes.Clear();
      }

      /// <summary>
      ///   Removes a range of item from the NgKeyedList.
      /// </summary>
      /// <param name="values">
      ///   A <see cref="IEnumerable{TValue}"/> whose elements are to be removed
      ///   from the NgKeyedList.
      /// </param>
      /// <returns>
      ///   <see cref="Int32"/> containing the number of items successfully removed from
      ///   the NgKeyedList.
      /// </returns>
      public int RemoveRange(IEnumerable<TValue> values)
      {
         int numberMoved = 0;

         // Go through the list of items to delete...
         foreach (TValue value in values)
            if (Remove(value)) 
               ++numberMoved;

         return numberMoved;
      }

      /// <summary>
      ///   Removes an item from the NgKeyedList.
      /// </summary>
      /// <param name="value">
      ///   The value to be removed from the NgKeyedList.
      /// </param>
      /// <returns>
      ///   True if the <paramref name="value"/> was found in the NgKeyedList
      ///   and successfully removed; otherwise False.
      /// </returns>
      public bool Remove(TValue value)
      {
         NgLinkedListNode<TValue> node = null;
         if (mListNodes.TryGetValue(value, out node))
         {
            mList.RemoveNode(node);
            // The entry is removed by the node's value, which equals the value found.
            mListNodes.Remove(node.Value);
            return true;
         }

         return false;
      }

      /// <summary>
      ///   Removes the first item from the NgKeyedList.
      /// </summary>
      /// <remarks>
      ///   If the NgKeyedList is empty, then no action is taken.
      /// </remarks>
      /// <returns>
      ///   A reference to the value removed from the front of the NgKeyedList.
      /// </returns>
      public TValue RemoveFirst()
      {
         // Reads the node before removing it, so that its value can be used to clear the
         // dictionary entry.
         NgLinkedListNode<TValue> node = mList.First;
         if (node == null)
            return default(TValue);
         mList.RemoveFirst();
         mListNodes.Remove(node.Value);
         return node.Value;
      }

      /// <summary>
      ///   Removes the last item from the NgKeyedList.
      /// </summary>
      /// <remarks>
      ///   If the NgKeyedList is empty, then no action is taken.
      /// </remarks>
      /// <returns>
      ///   A reference to the value removed from the back of the NgKeyedList.
      /// </returns>
      public TValue RemoveLast()
      {
         NgLinkedListNode<TValue> node = mList.Last;
         if (node == null)
            return default(TValue);
         mList.RemoveLast();
         mListNodes.Remove(node.Value);
         return node.Value;
      }

      /// <summary>
      ///   Moves the specified value to the front of the list of the NgKeyedList.
      /// </summary>
      /// <param name="value">
      ///   The value to the be moved to the front of the list.
      /// </param>
      /// <remarks>
      ///   If the <paramref name="value"/> does not exist in the NgKeyedList,
      ///   then a KeyNotFoundException will be thrown.
      /// </remarks>
      public void MoveFirst(TValue value)
      {
         // Relinks the same node instead of making a new one, so the dictionary entry stays valid.
         NgLinkedListNode<TValue> movingNode = mListNodes[value];
         mList.RemoveNode(movingNode);
         mList.AddFirst(movingNode);
      }

      /// <summary>
      ///   Moves the specified value to the back of the list of the NgKeyedList.
      /// </summary>
      /// <param name="value">
      ///   The value to the be moved to the back of the list.
      /// </param>
      /// <remarks>
      ///   If the <paramref name="value"/> does not exist in the NgKeyedList,
      ///   then a KeyNotFoundException will be thrown.
      /// </remarks>
      public void MoveLast(TValue value)
      {
         NgLinkedListNode<TValue> movingNode = mListNodes[value];
         mList.RemoveNode(movingNode);
         mList.AddLast(movingNode);
      }

      /// <summary>
      ///   Moves the specified value to the list immediately after the specfied node
      ///   position within the list of the NgKeyedList.
      /// </summary>
      /// <param name="moveValue">
      ///   The value to the be moved after the specified value.
      /// </param>
      /// <param name="afterValue">
      ///   The value to that the <paramref name="moveValue"/> is about to be moved after.
      /// </param>
      /// <remarks>
      ///   If either the <paramref name="moveValue"/> or the <paramref name="afterValue"/>
      ///   does not exist in the NgKeyedList, then a KeyNotFoundException will be thrown.
      /// </remarks>
      public void MoveAfter(TValue moveValue, TValue afterValue)
      {
         // Moving a value after itself is not guarded against.
         NgLinkedListNode<TValue> movingNode = mListNodes[moveValue];
         NgLinkedListNode<TValue> afterNode = mListNodes[afterValue];

         mList.RemoveNode(movingNode);
         mList.AddAfter(afterNode, movingNode);
      }

      /// <summary>
      ///   Moves the specified value to the list immediately before the specfied node
      ///   position within the list of the NgKeyedList.
      /// </summary>
      /// <param name="moveValue">
      ///   The value to the be moved before the specified value.
      /// </param>
      /// <param name="beforeValue">
      ///   The value to that the <paramref name="moveValue"/> is about to be moved before.
      /// </param>
      /// <remarks>
      ///   If either the <paramref name="moveValue"/> or the <paramref name="beforeValue"/>
      ///   does not exist in the NgKeyedList, then a KeyNotFoundException will be thrown.
      /// </remarks>
      public void MoveBefore(TValue moveValue, TValue beforeValue)
      {
         NgLinkedListNode<TValue> movingNode = mListNodes[moveValue];
         NgLinkedListNode<TValue> beforeNode = mListNodes[beforeValue];

         mList.RemoveNode(movingNode);
         mList.AddBefore(beforeNode, movingNode);
      }

      /// <summary>
      ///   "Rotates" the list members starting with the specified value node
      ///   moving to the front of the list of the NgKeyedList.
      /// </summary>
      /// <param name="newFirstValue">
      ///   The value to be moved to the front (first) of the list of the NgKeyedList,
      ///   rotating the <strong>newFirstValue</strong> into the <strong>First</strong>
      ///   position and moving all previous nodes to the back of the list.
      /// </param>
      /// <remarks>
      ///   If the <paramref name="newFirstValue"/> does not exist in the NgKeyedList,
      ///   then a KeyNotFoundException will be thrown.
      /// </remarks>
      public void Shift(TValue newFirstValue)
      {
         // Moves nodes from the front to the back one at a time until newFirstValue leads.
         // Example: A B C D shifted to C gives C D A B.
         NgLinkedListNode<TValue> stopNode = mListNodes[newFirstValue];

         NgLinkedListNode<TValue> movingNode = mList.First;
         while (movingNode != stopNode)
         {
            mList.RemoveNode(movingNode);
            mList.AddLast(movingNode);

            movingNode = mList.First;
         }
      }

      /// <summary>
      ///   Concatenates the contents of the specified NgKeyedList onto this NgKeyedList
      ///   by moving each element in an ordered manner onto the front of the list.
      /// </summary>
      /// <param name="list">
      ///   A <see cref="NgKeyedList"/> that is to be concatenated to this NgKeyedList
      ///   by moving each value of the NgKeyedList onto the front of this NgKeyedList.
      /// </param>
      /// <remarks>
      ///   Each node from the concatenating NgKeyedList will be moved to the front of
      ///   this list in an order-insensitive manner.
      /// </remarks>
      public void ConcFirst(NgKeyedList<TValue> list)
      {
         // Takes the other list's last node each time and puts it at the front, so that list's
         // order is kept. Example: this = X, other = A B gives A B X. The other list is left
         // empty.
         while (list.Count > 0)
         {
            // The node is captured before RemoveLast unlinks it, so the same node object is moved
            // into this list.
            NgLinkedListNode<TValue> node = list.mList.Last;
            TValue value = list.RemoveLast();
            mList.AddFirst(node);
            // A value already present here throws, after the node has been linked.
            mListNodes.Add(value, node);
         }
      }

      /// <summary>
      ///   Concatenates the contents of the specified NgKeyedList onto this NgKeyedList
      ///   by moving each element in an ordered manner onto the back of the list.
      /// </summary>
      /// <param name="list">
      ///   A <see cref="NgKeyedList"/> that is to be concatenated to this NgKeyedList
      ///   by moving each value of the NgKeyedList onto the back of this NgKeyedList.
      /// </param>
      /// <remarks>
      ///   Each node from the concatenating NgKeyedList will be moved to the back of
      ///   this list in an order-insensitive manner.
      /// </remarks>
      public void ConcLast(NgKeyedList<TValue> list)
      {
         // Takes the other list's first node each time and appends it, so order is kept. Example:
         // this = X, other = A B gives X A B.
         while (list.Count > 0)
         {
            NgLinkedListNode<TValue> node = list.mList.First;
            TValue value = list.RemoveFirst();
            mList.AddLast(node);
            mListNodes.Add(value, node);
         }
      }

      /// <summary>
      ///   Concatenates the contents of the specified NgKeyedList in an order-insensitive
      ///   manner onto this NgKeyedList.
      /// </summary>
      /// <param name="list">
      ///   A <see cref="NgKeyedList"/> that is to be concatenated to this NgKeyedList
      ///   letting the values of the NgKeyedList appear in any arbitrary order.
      /// </param>
      /// <param name="afterNode">
      ///   A <see cref="NgLinkedListNode{TValue}"/> that is to be used as a base position
      ///   for the concatenation of the NgKeyedList <paramref name="list"/>
      /// </param>
      /// <remarks>
      ///   The NgLinkedList.ConcAfter method provides for an order insensitive way
      ///   to concatenate two lists.  The values in the <paramref name="list"/> parameter
      ///   are not guaranteed to appear in any specific order.
      /// </remarks>
      public void ConcAfter(NgKeyedList<TValue> list, NgLinkedListNode<TValue> afterNode)
      {
         // Each node taken from the back of the other list is inserted straight after afterNode.
         // In practice the other list's order is kept right after afterNode. afterNode must belong
         // to this list.
         while (list.Count > 0)
         {
            NgLinkedListNode<TValue> node = list.mList.Last;
            TValue value = list.RemoveLast();
            mList.AddAfter(afterNode, node);
            mListNodes.Add(value, node);
         }
      }

      /// <summary>
      ///   Concatenates the contents of the specified NgKeyedList in an order-insensitive
      ///   manner onto this NgKeyedList.
      /// </summary>
      /// <param name="list">
      ///   A <see cref="NgKeyedList"/> that is to be concatenated to this NgKeyedList
      ///   letting the values of the NgKeyedList appear in any arbitrary order.
      /// </param>
      /// <param name="beforeNode">
      ///   A <see cref="NgLinkedListNode{TValue}"/> that is to be used as a base position
      ///   for the concatenation of the NgKeyedList <paramref name="list"/>
      /// </param>
      /// <remarks>
      ///   The NgLinkedList.ConcBefore method provides for an order insensitive way
      ///   to concatenate two lists.  The values in the <paramref name="list"/> parameter
      ///   are not guaranteed to appear in any specific order.
      /// </remarks>
      public void ConcBefore(NgKeyedList<TValue> list, NgLinkedListNode<TValue> beforeNode)
      {
         // Each node taken from the back goes straight before beforeNode, so the other list ends
         // up in reverse order. Example: other = A B before X gives B A X.
         while (list.Count > 0)
         {
            NgLinkedListNode<TValue> node = list.mList.Last;
            TValue value = list.RemoveLast();
            mList.AddBefore(beforeNode, node);
            mListNodes.Add(value, node);
         }
      }

      /// <summary>
      ///   Reverses the items within the NgKeyedList.
      /// </summary>
      public void Reverse()
      {
         mList.Reverse();
      }

      /// <summary>
      ///   Reverses the items in the NgKeyedList between the values
      ///   specified in the input parameters.
      /// </summary>
      /// <param name="value1">
      ///   The first position of the index of values to be reversed.
      /// </param>
      /// <param name="value2">
      ///   The second position of the index of values to be reversed.
      /// </param>
      /// <remarks>
      ///   If either value1 or value2 are not found in the list, then
      ///   a KeyNotFoundExceptionwill be thrown.  If value2 occurs before
      ///   value1 in the collection, then the results are undefined.
      /// </remarks>
      public void Reverse(TValue value1, TValue value2)
      {
         // Moves each node from value1 up to, but not including, value2 to just after value2. Each
         // later node lands nearer value2, so the run is reversed. Example: A B C D reversed from
         // A to D: B C D A, then C D B A, then D C B A.
         NgLinkedListNode<TValue> node1 = mListNodes[value1];
         NgLinkedListNode<TValue> node2 = mListNodes[value2];

         if (mList.Count > 1)
         {
            NgLinkedListNode<TValue> nodeX = node1;
            while (nodeX != node2)
            {
               NgLinkedListNode<TValue> nextNode = nodeX.Next;
               mList.RemoveNode(nodeX);
               mList.AddAfter(node2, nodeX);
               nodeX = nextNode;
            }
         }
      }

      /// <summary>
      ///   Provides a reversed iterator over the items in the list.
      /// </summary>
      /// <remarks>
      ///   This iterator can be used to browse the items of the NgKeyedList from
      ///   the last to the first item.
      /// </remarks>
      /// <returns>
      ///   A <see cref="IEnumerable{TValue}" /> containing the items in the list..
      /// </returns>
      /// <example> This sample iterates the items in the NgKeyedList printing each
      /// value to the Console.WriteLine stream.
      /// <code>
      /// PrintEach(NgKeyedList&lt;Int32&gt; list)
      /// {
      ///   foreach (Int32 value in list)
      ///   {
      ///     Console.WriteLine(value);         // Prints value each time through loop.
      ///   }
      /// }
      /// </code>
      /// </example>
      public IEnumerable<TValue> Reversed
      {
         get
         {
            // Walks the Previous links from the last node. Changing the list during this
            // enumeration can skip or repeat items.
            NgLinkedListNode<TValue> it = mList.Last;
            while (it != null)
            {
               yield return it.Value;
               it = it.Previous;
            }
         }
      }

      /// <summary>
      ///   Sorts the elements in the entire NgKeyedList using the specified IComparer.
      /// </summary>
      /// <param name="comparer">
      ///   The IComparer implementation to use when comparing elements.
      /// </param>
      public void Sort(IComparer<TValue> comparer)
      {
         // Lists of 0 or 1 items are already sorted.
         int cnt = Count;
         if (cnt < 2)
            return;

         // Create ordered array of nodes in the right order...
         List<NgLinkedListNode<TValue>> nodes = NgArray.CreateArrayList<NgLinkedListNode<TValue>>(cnt, null);
         {
            int c = 0;
            // The nodes are unlinked but kept, so the dictionary entries still point at the same
            // nodes after rebuilding.
            while (mList.Count > 0)
            {
               nodes[c++] = mList.First;
               mList.RemoveFirst();
            }
         }
         // The comparer is wrapped so that it works on nodes. Any exception it throws ends the
         // sort and reaches the caller as the inner exception of an InvalidOperationException.
         NodeComparer nodeComparer = new NodeComparer(comparer);
         try
         {
            NgList.Sort(nodes, nodeComparer);
         }
         catch
         {
            // NgList.Sort writes the list only after sorting succeeds, so the nodes are still in
            // their earlier order; they are relinked before the exception is passed on.
            foreach (NgLinkedListNode<TValue> savedNode in nodes)
               mList.AddLast(savedNode);
            throw;
         }

         // Rebuild the List...
         foreach (NgLinkedListNode<TValue> node in nodes)
            mList.AddLast(node);
      }

      /// <summary>
      ///   Sorts the elements in the entire NgKeyedList using the specified
      ///   INgBucketFunction.
      /// </summary>
      /// <remarks>
      ///   This method sorts the NgKeyedList using a simple <i>Bucket Sort</i> (or counting sort)
      ///   method.  The results should be a stable sort.  If the Bucket function does not compute
      ///   integer results that support the <strong>0..n-1</strong> mapping relationship, then
      ///   some unexpected results may occur.
      /// </remarks>
      /// <example>
      ///   The following example sorts on an enumerated type, which is being used to define a
      ///   bucket sort index.  It could not be easily sorted using other methods.
      /// 
      ///   <code>
      ///   namespace BucketSorting
      ///   {
      ///      public enum ColorEnum : int
      ///      {
      ///         black = 0,
      ///         brown,
      ///         red,
      ///         orange,
      ///         yellow,
      ///         green,
      ///         blue,
      ///         violet,
      ///         gray,
      ///         white,
      ///         ERROR = -1
      ///      }
      /// 
      ///      public static class ColorUtil
      ///      {
      ///         public static ColorEnum StringToColor(string s)
      ///         {
      ///            ColorEnum color = ColorEnum.black;
      /// 
      ///            switch (s)
      ///            {
      ///               case "black": color = ColorEnum.black; break;
      ///               case "brown": color = ColorEnum.brown; break;
      ///               case "red": color = ColorEnum.red; break;
      ///               case "orange": color = ColorEnum.orange; break;
      ///               case "yellow": color = ColorEnum.yellow; break;
      ///               case "green": color = ColorEnum.green; break;
      ///               case "blue": color = ColorEnum.blue; break;
      ///               case "violet": color = ColorEnum.violet; break;
      ///               case "gray": color = ColorEnum.gray; break;
      ///               case "white": color = ColorEnum.white; break;
      ///               default: color = ColorEnum.ERROR; break;
      ///            }
      /// 
      ///            return color;
      ///         }
      /// 
      ///         public static string ColorToString(ColorEnum color)
      ///         {
      ///            string name = "";
      /// 
      ///            switch (color)
      ///            {
      ///               case ColorEnum.black: name = "black"; break;
      ///               case ColorEnum.brown: name = "brown"; break;
      ///               case ColorEnum.red: name = "red"; break;
      ///               case ColorEnum.orange: name = "orange"; break;
      ///               case ColorEnum.yellow: name = "yellow"; break;
      ///               case ColorEnum.green: name = "green"; break;
      ///               case ColorEnum.blue: name = "blue"; break;
      ///               case ColorEnum.violet: name = "violet"; break;
      ///               case ColorEnum.gray: name = "gray"; break;
      ///               case ColorEnum.white: name = "white"; break;
      ///               case ColorEnum.ERROR: name = "ERROR"; break;
      ///               default: name = "internal-ERROR"; break;
      ///            }
      /// 
      ///            return name;
      ///         }
      ///      }
      /// 
      ///      #region StringColorBucketFunction : INgBucketFunction&lt;string&gt;
      ///      public class StringColorBucketFunction : INgBucketFunction&lt;string&gt;
      ///      {
      ///         #region IBucketFunction&lt;string&gt; Members
      /// 
      ///         public int GetBucket(string input)
      ///         {
      ///            ColorEnum color = ColorUtil.StringToColor(input);
      ///            return (int)color;
      ///         }
      /// 
      ///         #endregion
      ///      }
      ///      #endregion //StringComparer : INgBucketFunction&lt;string&gt;
      /// 
      ///      public class BucketSortingTest
      ///      {
      ///         public static int Main()
      ///         {
      ///            int error = 0;
      ///            int checkForError = 0;
      /// 
      ///            Console.WriteLine("BucketSortingTest 0.1");
      /// 
      ///            NgKeyedList&lt;string&gt; objList = new NgKeyedList&lt;string&gt;();
      ///            objList.AddFirst("yellow");
      ///            objList.AddFirst("violet");
      ///            objList.AddFirst("blue");
      ///            objList.AddFirst("green");
      ///            objList.AddFirst("gray");
      ///            objList.AddFirst("orange");
      ///            objList.AddFirst("white");
      ///            objList.AddFirst("red");
      ///            objList.AddFirst("black");
      /// 
      ///            objList.BucketSort(new StringColorBucketFunction());
      /// 
      ///            checkForError = 0;
      /// 
      ///            if (!ListCompare(objList, "black", "red", "orange", "yellow",
      ///               "green", "blue", "violet", "gray", "white"))
      ///            {
      ///               error = checkForError = 1;
      ///            }
      /// 
      ///            if (checkForError == 1)
      ///            {
      ///               Console.WriteLine("Test: BucketSort -- FAILED");
      ///            }
      ///            else
      ///            {
      ///               Console.WriteLine("Test: BucketSort -- PASSED");
      ///            }
      /// 
      ///            checkForError = 0;
      /// 
      ///            if (!ListCompare(objList, "black", "red", "orange", "yellow",
      ///               "green", "blue", "violet", "gray", "white"))
      ///            {
      ///               error = checkForError = 1;
      ///            }
      /// 
      ///            if (checkForError == 1)
      ///            {
      ///               Console.WriteLine("Test: BucketSort@red@green -- FAILED");
      ///            }
      ///            else
      ///            {
      ///               Console.WriteLine("Test: BucketSort@red@green -- PASSED");
      ///            }
      /// 
      ///            Console.WriteLine();
      ///            Console.WriteLine("Test Suite: BucketSortingTest : " + ((error == 0) ? "PASSED" : "FAILED"));
      ///            return error;
      ///         }
      /// 
      ///         private static bool ListCompare(NgKeyedList&lt;string&gt; objList, 
      ///            string v1, string v2, string v3, string v4, string v5,
      ///            string v6, string v7, string v8, string v9)
      ///         {
      ///            bool returnValue = true;
      ///            int error = 0;
      ///            int count = 0;
      ///            foreach (string str in objList)
      ///            {
      ///               ++count;
      ///               switch (count)
      ///               {
      ///                  case 1: if (str != v1) error = 1; break;
      ///                  case 2: if (str != v2) error = 2; break;
      ///                  case 3: if (str != v3) error = 3; break;
      ///                  case 4: if (str != v4) error = 4; break;
      ///                  case 5: if (str != v5) error = 5; break;
      ///                  case 6: if (str != v6) error = 6; break;
      ///                  case 7: if (str != v7) error = 7; break;
      ///                  case 8: if (str != v8) error = 8; break;
      ///                  case 9: if (str != v9) error = 9; break;
      ///                  default: error = count; break;
      ///               }
      ///            }
      /// 
      ///            if (error != 0)
      ///            {
      ///               Console.WriteLine("Error in compare at: " + error.ToString());
      ///               returnValue = false;
      ///            }
      ///            
      ///            return returnValue;
      ///         }
      /// 
      ///      }
      ///   }
      ///   </code>
      /// </example>
      /// <param name="bucketFunction">
      ///   A INgBucketFunction to compute the bucket sort buckets from the values in
      ///   the list.  The range of integer results for the INgBucketFunction must support
      ///   the <strong>0..n-1</strong> mapping relationship to ensure correct results.
      /// </param>
      public void BucketSort(INgBucketFunction<TValue> bucketFunction)
      {
         // Works out the real bucket range first, so the array is sized to the values present
         // rather than from zero.
         if (Count < 2)
            return;

         // Need to establish a bucket range for the items in the list...
         NgLinkedListNode<TValue> movingNode = mList.First;
         // The loop starts at this same first node, so its bucket is computed twice. That does no
         // harm as long as GetBucket returns the same result for the same value.
         int minBucket = bucketFunction.GetBucket(movingNode.Value);
         int maxBucket = minBucket;
         // The loop variable was already set above, so the loop has no initialiser.
         for (/* seed loop */; movingNode != null; movingNode = movingNode.Next)
         {
            int index = bucketFunction.GetBucket(movingNode.Value);
            minBucket = Math.Min(index, minBucket);
            maxBucket = Math.Max(index, maxBucket);
         }

         // Using the computed bucket range, we can now make the sort run faster.
         BucketSort(bucketFunction, minBucket, maxBucket);
      }

      /// <summary>
      ///   Sorts the elements in the entire NgKeyedList using the specified
      ///   INgBucketFunction with the specified minimum and maximum bucket values.
      /// </summary>
      /// <remarks>
      ///   This method sorts the NgKeyedList using a simple <i>Bucket Sort</i> (or counting sort)
      ///   method.  The results should be a stable sort.  If the Bucket function does not compute
      ///   integer results that support the <strong>0..n-1</strong> mapping relationship, then
      ///   some unexpected results may occur.
      /// </remarks>
      /// <example>
      ///   The following example sorts on an enumerated type, which is being used to define a
      ///   bucket sort index.  It could not be easily sorted using other methods.
      /// 
      ///   <code>
      ///   namespace BucketSorting
      ///   {
      ///      public enum ColorEnum : int
      ///      {
      ///         black = 0,
      ///         brown,
      ///         red,
      ///         orange,
      ///         yellow,
      ///         green,
      ///         blue,
      ///         violet,
      ///         gray,
      ///         white,
      ///         ERROR = -1
      ///      }
      /// 
      ///      public static class ColorUtil
      ///      {
      ///         public static ColorEnum StringToColor(string s)
      ///         {
      ///            ColorEnum color = ColorEnum.black;
      /// 
      ///            switch (s)
      ///            {
      ///               case "black": color = ColorEnum.black; break;
      ///               case "brown": color = ColorEnum.brown; break;
      ///               case "red": color = ColorEnum.red; break;
      ///               case "orange": color = ColorEnum.orange; break;
      ///               case "yellow": color = ColorEnum.yellow; break;
      ///               case "green": color = ColorEnum.green; break;
      ///               case "blue": color = ColorEnum.blue; break;
      ///               case "violet": color = ColorEnum.violet; break;
      ///               case "gray": color = ColorEnum.gray; break;
      ///               case "white": color = ColorEnum.white; break;
      ///               default: color = ColorEnum.ERROR; break;
      ///            }
      /// 
      ///            return color;
      ///         }
      /// 
      ///         public static string ColorToString(ColorEnum color)
      ///         {
      ///            string name = "";
      /// 
      ///            switch (color)
      ///            {
      ///               case ColorEnum.black: name = "black"; break;
      ///               case ColorEnum.brown: name = "brown"; break;
      ///               case ColorEnum.red: name = "red"; break;
      ///               case ColorEnum.orange: name = "orange"; break;
      ///               case ColorEnum.yellow: name = "yellow"; break;
      ///               case ColorEnum.green: name = "green"; break;
      ///               case ColorEnum.blue: name = "blue"; break;
      ///               case ColorEnum.violet: name = "violet"; break;
      ///               case ColorEnum.gray: name = "gray"; break;
      ///               case ColorEnum.white: name = "white"; break;
      ///               case ColorEnum.ERROR: name = "ERROR"; break;
      ///               default: name = "internal-ERROR"; break;
      ///            }
      /// 
      ///            return name;
      ///         }
      ///      }
      /// 
      ///      #region StringColorBucketFunction : INgBucketFunction&lt;string&gt;
      ///      public class StringColorBucketFunction : INgBucketFunction&lt;string&gt;
      ///      {
      ///         #region IBucketFunction&lt;string&gt; Members
      /// 
      ///         public int GetBucket(string input)
      ///         {
      ///            ColorEnum color = ColorUtil.StringToColor(input);
      ///            return (int)color;
      ///         }
      /// 
      ///         #endregion
      ///      }
      ///      #endregion //StringComparer : INgBucketFunction&lt;string&gt;
      /// 
      ///      public class BucketSortingTest
      ///      {
      ///         public static int Main()
      ///         {
      ///            int error = 0;
      ///            int checkForError = 0;
      /// 
      ///            Console.WriteLine("BucketSortingTest 0.1");
      /// 
      ///            NgKeyedList&lt;string&gt; objList = new NgKeyedList&lt;string&gt;();
      ///            objList.AddFirst("yellow");
      ///            objList.AddFirst("violet");
      ///            objList.AddFirst("blue");
      ///            objList.AddFirst("green");
      ///            objList.AddFirst("gray");
      ///            objList.AddFirst("orange");
      ///            objList.AddFirst("white");
      ///            objList.AddFirst("red");
      ///            objList.AddFirst("black");
      /// 
      ///            objList.BucketSort(new StringColorBucketFunction());
      /// 
      ///            checkForError = 0;
      /// 
      ///            if (!ListCompare(objList, "black", "red", "orange", "yellow",
      ///               "green", "blue", "violet", "gray", "white"))
      ///            {
      ///               error = checkForError = 1;
      ///            }
      /// 
      ///            if (checkForError == 1)
      ///            {
      ///               Console.WriteLine("Test: BucketSort -- FAILED");
      ///            }
      ///            else
      ///            {
      ///               Console.WriteLine("Test: BucketSort -- PASSED");
      ///            }
      /// 
      ///            checkForError = 0;
      /// 
      ///            if (!ListCompare(objList, "black", "red", "orange", "yellow",
      ///               "green", "blue", "violet", "gray", "white"))
      ///            {
      ///               error = checkForError = 1;
      ///            }
      /// 
      ///            if (checkForError == 1)
      ///            {
      ///               Console.WriteLine("Test: BucketSort@red@green -- FAILED");
      ///            }
      ///            else
      ///            {
      ///               Console.WriteLine("Test: BucketSort@red@green -- PASSED");
      ///            }
      /// 
      ///            Console.WriteLine();
      ///            Console.WriteLine("Test Suite: BucketSortingTest : " + ((error == 0) ? "PASSED" : "FAILED"));
      ///            return error;
      ///         }
      /// 
      ///         private static bool ListCompare(NgKeyedList&lt;string&gt; objList, 
      ///            string v1, string v2, string v3, string v4, string v5,
      ///            string v6, string v7, string v8, string v9)
      ///         {
      ///            bool returnValue = true;
      ///            int error = 0;
      ///            int count = 0;
      ///            foreach (string str in objList)
      ///            {
      ///               ++count;
      ///               switch (count)
      ///               {
      ///                  case 1: if (str != v1) error = 1; break;
      ///                  case 2: if (str != v2) error = 2; break;
      ///                  case 3: if (str != v3) error = 3; break;
      ///                  case 4: if (str != v4) error = 4; break;
      ///                  case 5: if (str != v5) error = 5; break;
      ///                  case 6: if (str != v6) error = 6; break;
      ///                  case 7: if (str != v7) error = 7; break;
      ///                  case 8: if (str != v8) error = 8; break;
      ///                  case 9: if (str != v9) error = 9; break;
      ///                  default: error = count; break;
      ///               }
      ///            }
      /// 
      ///            if (error != 0)
      ///            {
      ///               Console.WriteLine("Error in compare at: " + error.ToString());
      ///               returnValue = false;
      ///            }
      ///            
      ///            return returnValue;
      ///         }
      /// 
      ///      }
      ///   }
      ///   </code>
      /// </example>
      /// <param name="bucketFunction">
      ///   A INgBucketFunction to compute the bucket sort buckets from the values in
      ///   the list.  The range of integer results for the INgBucketFunction must support
      ///   the <strong>0..n-1</strong> mapping relationship to ensure correct results.
      /// </param>
      /// <param name="minBucket">
      ///   The minimum bucket value for the <strong>bucketFunction</strong>
      /// </param>
      /// <param name="maxBucket">
      ///   The maximum bucket value for the <strong>bucketFunction</strong>
      /// </param>
      public void BucketSort(INgBucketFunction<TValue> bucketFunction, int minBucket, int maxBucket)
      {
         // Every bucket value must lie in minBucket..maxBucket, or the index lookup throws once
         // the list has been partly emptied.
         if (Count < 2)
            return;

         // Compute the total number of buckets we need...
         int numberOfBuckets = maxBucket - minBucket + 1;

         // Create the bucket array...
         List<NgLinkedList<TValue>> buckets = NgArray.CreateArrayList<NgLinkedList<TValue>>(numberOfBuckets, null);

         // Distribute the values to the buckets...
         while (mList.Count > 0)
         {
            NgLinkedListNode<TValue> node = mList.First;
            mList.RemoveNode(node);

            // Shifts values so the smallest bucket maps to slot 0.
            int bucketNdx = bucketFunction.GetBucket(node.Value) - minBucket;
            NgLinkedList<TValue> list = buckets[bucketNdx];
            if (list == null)
            {
               // Bucket lists are created only when first needed, so an empty bucket costs one
               // null entry.
               list = new NgLinkedList<TValue>();
               buckets[bucketNdx] = list;
            }

            // Appending keeps the original order inside each bucket, which makes the sort stable.
            list.AddLast(node);
         }

         // Recollect the bucket lists back into our list...
         for (int bucketNdx = 0; bucketNdx < numberOfBuckets; ++bucketNdx)
         {
            NgLinkedList<TValue> list = buckets[bucketNdx];
            if (list != null)
            {
               while (list.Count > 0)
               {
                  NgLinkedListNode<TValue> currentNode = list.First;
                  list.RemoveFirst();

                  // The original node objects are put back, so the dictionary's value-to-node
                  // entries stay valid.
                  mList.AddLast(currentNode);
               }
            }
         }
      }

      /// <summary>
      ///   Gets the first item in the NgKeyedList.
      /// </summary>
      /// <returns>
      ///   A reference to the first item in the NgKeyedList.
      /// </returns>
      public TValue First
      {
         get
         {
            // An empty list returns default(TValue) instead of throwing, so callers cannot tell
            // "empty" from a stored default.
            NgLinkedListNode<TValue> node = mList.First;
            if (node != null)
               return node.Value;

            return default(TValue);
         }
      }

      /// <summary>
      ///   Gets the last item in the NgKeyedList.
      /// </summary>
      /// <returns>
      ///   A reference to the last item in the NgKeyedList.
      /// </returns>
      public TValue Last
      {
         get
         {
            NgLinkedListNode<TValue> node = mList.Last;
            if (node != null)
               return node.Value;

            return default(TValue);
         }
      }

      /// <summary>
      ///   Gets the item following the specified item in the NgKeyedList.
      /// </summary>
      /// <param name="item">
      ///   The item from which to determine the next item in the list.
      /// </param>
      /// <returns>
      ///   The next item following the <strong>item</strong> parameter.
      /// </returns>
      public TValue Succ(TValue item)
      {
         // Throws KeyNotFoundException when item is not in the list. The last item's successor is
         // default(TValue).
         NgLinkedListNode<TValue> node = mListNodes[item];

         node = node.Next;
         if (node != null)
            return node.Value;

         return default(TValue);
      }

      /// <summary>
      ///   Gets the item preceding the specified item in the NgKeyedList.
      /// </summary>
      /// <param name="item">
      ///   The item from which to determine the previous item in the list.
      /// </param>
      /// <returns>
      ///   The item preceding the <strong>item</strong> parameter.
      /// </returns>
      public TValue Pred(TValue item)
      {
         // Throws KeyNotFoundException when item is not in the list. The first item's predecessor
         // is default(TValue).
         NgLinkedListNode<TValue> node = mListNodes[item];

         node = node.Previous;
         if (node != null)
            return node.Value;

         return default(TValue);
      }

      /// <summary>
      ///   Computing a cyclic successor of an object in the list.
      /// </summary>
      /// <param name="item">
      ///   The item from which to determine the next item in the list.
      /// </param>
      /// <returns>
      ///   The next item following the <strong>item</strong> parameter.
      /// </returns>
      public TValue CyclicSucc(TValue item)
      {
         NgLinkedListNode<TValue> node = mListNodes[item];

         node = node.Next;
         if (node != null)
            return node.Value;

         // Wraps to the first item. With a single item this returns the item itself.
         return mList.First.Value;
      }

      /// <summary>
      ///   Computing a cyclic predecessor of an object in the list.
      /// </summary>
      /// <param name="item">
      ///   The item from which to determine the previous item in the list.
      /// </param>
      /// <returns>
      ///   The item preceding the <strong>item</strong> parameter.
      /// </returns>
      public TValue CyclicPred(TValue item)
      {
         NgLinkedListNode<TValue> node = mListNodes[item];

         node = node.Previous;
         if (node != null)
            return node.Value;

         // Wraps to the last item. With a single item this returns the item itself.
         return mList.Last.Value;
      }


      #region ICollection<TValue> Members

      public void Add(TValue value)
      {
         AddLast(value);
      }

      public bool Contains(TValue value)
      {
         // The lookup goes through the dictionary, so it is O(1) and uses the value's own
         // equality.
         return mListNodes.ContainsKey(value);
      }

      public void CopyTo(TValue[] array, int arrayIndex)
      {
         mList.CopyTo(array, arrayIndex);
      }

      public bool IsReadOnly
      {
         get { return false; }
      }

      #endregion

      #region IEnumerable<TValue> Members

      public IEnumerator<TValue> GetEnumerator()
      {
         // Enumerates in list order. Changing the list during enumeration depends on
         // NgLinkedList's behaviour.
         return mList.GetEnumerator();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         return GetEnumerator();
      }

      #endregion //IEnumerable<TValue> Members

      #endregion //Public Methods

      #region Private Class: NodeComparer

      private class NodeComparer : IComparer<NgLinkedListNode<TValue>>
      {
         private IComparer<TValue> mComparer;

         public NodeComparer(IComparer<TValue> comparer)
         {
            mComparer = comparer;
         }

         #region IComparer<NgLinkedListNode<TValue>> Members

         public int Compare(NgLinkedListNode<TValue> x, NgLinkedListNode<TValue> y)
         {
            // An exception from the comparer is passed on and ends the sort.
            int returnValue = 0;

            try
            {
               returnValue = mComparer.Compare(x.Value, y.Value);
            }
            catch (Exception exc)
            {
               String err = exc.Message;
               throw;
            }

            return returnValue;
         }

         #endregion
      }

      #endregion
   }
}
