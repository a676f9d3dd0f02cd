/*
 * Static helpers over IEnumerable<T> that fill dictionaries with one shared value and concatenate,
 * search, count and iterate sequences. Most search and count methods lead into one core overload
 * that takes a Predicate<T>. The overloads without a predicate pass KeepAll, which accepts every
 * item, and the INgPredicate<T> overloads wrap its Test method as a Predicate<T>. No state is kept
 * between calls. Only Concatenate and FindWhere return lazy sequences; every other method reads
 * its input at once.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections {
	
	public static class NgCollectionUtilities {
		/// <summary>
		/// Returns a new dictionary that maps every key to the same value; for keys {a, b} and
		/// value 0 the result is {a:0, b:0}.
		/// </summary>
		public static Dictionary<TKey, TValue> CreateDictionary<TKey, TValue>(IEnumerable<TKey> keys, TValue value) {
			Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
			InitialiseDictionary<TKey, TValue>(dictionary, keys, value);
			return dictionary;
		}
		
		/// <summary>
		/// Replaces everything dict held before. A key that appears twice is written twice with the
		/// same value, so it leaves one entry.
		/// </summary>
		public static void InitialiseDictionary<TKey, TValue>(IDictionary<TKey, TValue> dict, IEnumerable<TKey> keys, TValue value) {
			dict.Clear();
			foreach (TKey key in keys) {
				dict[key] = value;
			}
		}
		
		/// <summary>
		/// Because this is an iterator, the null checks run when the result is first enumerated,
		/// not at the call. Each enumeration reads collection1 and then collection2.
		/// </summary>
		public static IEnumerable<T> Concatenate<T>(IEnumerable<T> collection1, IEnumerable<T> collection2) {
			if (collection1 == null) {
				throw new ArgumentNullException("collection1");
			}
			if (collection2 == null) {
				throw new ArgumentNullException("collection2");
			}
			foreach (T item in collection1) {
				yield return item;
			}
			foreach (T item in collection2) {
				yield return item;
			}
		}
		
		/// <summary>
		/// Filters only the first sequence; every item of collection2 passes through KeepAll.
		/// </summary>
		public static IEnumerable<T> Concatenate<T>(IEnumerable<T> collection1, Predicate<T> predicate1, IEnumerable<T> collection2) {
			Predicate<T> predicate2 = new Predicate<T>(KeepAll);
			return Concatenate<T>(collection1, predicate1, collection2, predicate2);
		}
		
		/// <summary>
		/// Filters only the second sequence; every item of collection1 passes through KeepAll.
		/// </summary>
		public static IEnumerable<T> Concatenate<T>(IEnumerable<T> collection1, IEnumerable<T> collection2, Predicate<T> predicate2) {
			Predicate<T> predicate1 = new Predicate<T>(KeepAll);
			return Concatenate<T>(collection1, predicate1, collection2, predicate2);
		}
		
		/// <summary>
		/// Lazy like the two-argument form, so argument errors appear on first enumeration; for
		/// {1,2,3} with x &gt; 1 and {4,5} with x &lt; 5 it yields 2, 3, 4.
		/// </summary>
		public static IEnumerable<T> Concatenate<T>(IEnumerable<T> collection1, Predicate<T> predicate1, IEnumerable<T> collection2, Predicate<T> predicate2) {
			if (collection1 == null) {
				throw new ArgumentNullException("collection1");
			}
			if (predicate1 == null) {
				throw new ArgumentNullException("predicate1");
			}
			if (collection2 == null) {
				throw new ArgumentNullException("collection2");
			}
			if (predicate2 == null) {
				throw new ArgumentNullException("predicate2");
			}
			foreach (T item in collection1) {
				if (predicate1(item)) {
					yield return item;
				}
			}
			foreach (T item in collection2) {
				if (predicate2(item)) {
					yield return item;
				}
			}
		}
		
		/// <summary>
		/// Stops at the first match, so the predicate may not see every item; an empty sequence
		/// gives false.
		/// </summary>
		public static bool Exists<T>(IEnumerable<T> collection, Predicate<T> predicate) {
			if (collection == null) {
				throw new ArgumentNullException("collection");
			}
			if (predicate == null) {
				throw new ArgumentNullException("predicate");
			}
			foreach (T item in collection) {
				if (predicate(item)) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Stops at the first item that fails; an empty sequence gives true.
		/// </summary>
		public static bool TrueForAll<T>(IEnumerable<T> collection, Predicate<T> predicate) {
			if (collection == null) {
				throw new ArgumentNullException("collection");
			}
			if (predicate == null) {
				throw new ArgumentNullException("predicate");
			}
			foreach (T item in collection) {
				if (!predicate(item)) {
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Always reads the whole sequence and calls the predicate once per item.
		/// </summary>
		public static int CountWhere<T>(IEnumerable<T> collection, Predicate<T> predicate) {
			if (collection == null) {
				throw new ArgumentNullException("collection");
			}
			if (predicate == null) {
				throw new ArgumentNullException("predicate");
			}
			int count = 0;
			foreach (T item in collection) {
				if (predicate(item)) {
					++count;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Returns default(T) when nothing matches, so a match equal to default(T), such as null,
		/// looks the same as no match; TryFindFirstWhere tells the two apart.
		/// </summary>
		public static T FindFirstWhere<T>(IEnumerable<T> collection, Predicate<T> predicate) {
			T foundItem;
			foundItem = default(T);
			if (TryFindFirstWhere<T>(collection, predicate, out foundItem)) {
				return foundItem;
			}
			return default(T);
		}
		
		/// <summary>
		/// foundItem is set on every return path, to default(T) when nothing matches.
		/// </summary>
		public static bool TryFindFirstWhere<T>(IEnumerable<T> collection, Predicate<T> predicate, out T foundItem) {
			if (collection == null) {
				throw new ArgumentNullException("collection");
			}
			if (predicate == null) {
				throw new ArgumentNullException("predicate");
			}
			foreach (T item in collection) {
				if (predicate(item)) {
					foundItem = item;
					return true;
				}
			}
			foundItem = default(T);
			return false;
		}
		
		/// <summary>
		/// Has the same default(T) ambiguity as FindFirstWhere; call TryFindLastWhere to learn
		/// whether anything matched.
		/// </summary>
		public static T FindLastWhere<T>(IEnumerable<T> collection, Predicate<T> predicate) {
			T foundItem;
			foundItem = default(T);
			if (TryFindLastWhere<T>(collection, predicate, out foundItem)) {
				return foundItem;
			}
			return default(T);
		}
		
		public static bool TryFindLastWhere<T>(IEnumerable<T> collection, Predicate<T> predicate, out T foundItem) {
			if (collection == null) {
				throw new ArgumentNullException("collection");
			}
			if (predicate == null) {
				throw new ArgumentNullException("predicate");
			}
			// An IList<T> is scanned backward from Count - 1, so the first hit is the last match
			// and the scan can stop early; for {1,4,2,6} with an even test it checks 6 first and
			// returns it.
			IList<T> list = (collection as IList<T>);
			if (list != null) {
				for (int index = list.Count - 1; index >= 0; --index) {
					T item = list[index];
					if (predicate(item)) {
						foundItem = item;
						return true;
					}
				}
				foundItem = default(T);
				return false;
			}
			// Any other sequence is read to its end, and foundItem is overwritten on each match so
			// the last one is kept; the predicate runs on every item.
			bool found;
			found = false;
			foundItem = default(T);
			foreach (T item2 in collection) {
				if (predicate(item2)) {
					foundItem = item2;
					found = true;
				}
			}
			return found;
		}
		
		/// <summary>
		/// Lazy: the checks and the filtering run on enumeration, and each enumeration calls the
		/// predicate again.
		/// </summary>
		public static IEnumerable<T> FindWhere<T>(IEnumerable<T> collection, Predicate<T> predicate) {
			if (collection == null) {
				throw new ArgumentNullException("collection");
			}
			if (predicate == null) {
				throw new ArgumentNullException("predicate");
			}
			foreach (T item in collection) {
				if (predicate(item)) {
					yield return item;
				}
			}
		}
		
		/// <summary>
		/// The INgPredicate&lt;T&gt; overloads below bind predicate.Test as a delegate and hand off
		/// to the Predicate&lt;T&gt; versions, so they share those versions' null checks, laziness
		/// and default(T) results.
		/// </summary>
		public static bool Exists<T>(IEnumerable<T> collection, INgPredicate<T> predicate) {
			return Exists<T>(collection, new Predicate<T>(predicate.Test));
		}
		
		public static bool TrueForAll<T>(IEnumerable<T> collection, INgPredicate<T> predicate) {
			return TrueForAll<T>(collection, new Predicate<T>(predicate.Test));
		}
		
		public static int CountWhere<T>(IEnumerable<T> collection, INgPredicate<T> predicate) {
			return CountWhere<T>(collection, new Predicate<T>(predicate.Test));
		}
		
		public static T FindFirstWhere<T>(IEnumerable<T> collection, INgPredicate<T> predicate) {
			return FindFirstWhere<T>(collection, new Predicate<T>(predicate.Test));
		}
		
		public static bool TryFindFirstWhere<T>(IEnumerable<T> collection, INgPredicate<T> predicate, out T foundItem) {
			return TryFindFirstWhere<T>(collection, new Predicate<T>(predicate.Test), out foundItem);
		}
		
		public static T FindLastWhere<T>(IEnumerable<T> collection, INgPredicate<T> predicate) {
			return FindLastWhere<T>(collection, new Predicate<T>(predicate.Test));
		}
		
		public static bool TryFindLastWhere<T>(IEnumerable<T> collection, INgPredicate<T> predicate, out T foundItem) {
			return TryFindLastWhere<T>(collection, new Predicate<T>(predicate.Test), out foundItem);
		}
		
		public static IEnumerable<T> FindWhere<T>(this IEnumerable<T> collection, INgPredicate<T> predicate) {
			return FindWhere<T>(collection, new Predicate<T>(predicate.Test));
		}
		
		/// <summary>
		/// Accepts every item; serves as the predicate wherever a call has no filter.
		/// </summary>
		public static bool KeepAll<T>(T item) {
			return true;
		}
		
		public static bool Exists<T>(this IEnumerable<T> collection) {
			Predicate<T> predicate = new Predicate<T>(KeepAll);
			return Exists<T>(collection, predicate);
		}
		
		/// <summary>
		/// Counts by walking the whole sequence, even when the input is a collection that already
		/// knows its size.
		/// </summary>
		public static int Count<T>(IEnumerable<T> collection) {
			Predicate<T> predicate = new Predicate<T>(KeepAll);
			return CountWhere<T>(collection, predicate);
		}
		
		/// <summary>
		/// The new list holds its own copy of the items, so later changes to the source do not show
		/// in it.
		/// </summary>
		public static List<T> ToList<T>(IEnumerable<T> collection) {
			List<T> list = new List<T>(collection);
			return list;
		}
		
		/// <summary>
		/// Returns the first item, or default(T) for an empty sequence.
		/// </summary>
		public static T FindFirst<T>(IEnumerable<T> collection) {
			Predicate<T> predicate = new Predicate<T>(KeepAll);
			return FindFirstWhere<T>(collection, predicate);
		}
		
		public static bool TryFindFirst<T>(this IEnumerable<T> collection, out T foundItem) {
			Predicate<T> predicate = new Predicate<T>(KeepAll);
			return TryFindFirstWhere<T>(collection, predicate, out foundItem);
		}
		
		/// <summary>
		/// For an IList&lt;T&gt; this reads only the last element; for any other sequence it reads
		/// every item.
		/// </summary>
		public static T FindLast<T>(IEnumerable<T> collection) {
			Predicate<T> predicate = new Predicate<T>(KeepAll);
			return FindLastWhere<T>(collection, predicate);
		}
		
		public static bool TryFindLast<T>(this IEnumerable<T> collection, out T foundItem) {
			Predicate<T> predicate = new Predicate<T>(KeepAll);
			return TryFindLastWhere<T>(collection, predicate, out foundItem);
		}
		
		/// <summary>
		/// Checks both arguments, then runs action on each item in order; an exception thrown by
		/// action ends the loop.
		/// </summary>
		public static void ForEach<T>(IEnumerable<T> collection, Action<T> action) {
			if (collection == null) {
				throw new System.ArgumentNullException("collection");
			}
			if (action == null) {
				throw new System.ArgumentNullException("action");
			}
			foreach (T item in collection) {
				action(item);
			}
		}
	}
}
