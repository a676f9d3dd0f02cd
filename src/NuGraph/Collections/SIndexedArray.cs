/*
 * Stores dictionary entries in a list of slots where the key's own Index is the slot number, so
 * lookup, insert and remove each take one list access with no hashing. The list always holds
 * exactly Capacity slot objects, each a mutable KVP marked set or empty. Add grows the list when
 * an index falls past the end, but the indexer setter does not. mCount tracks set slots and every
 * mutating method keeps it current. Keys and Values are read-only live views that enumerate the
 * parent, and all enumeration runs in index order, not insertion order.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts;

namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// Implementation of a data dictionary container relying on an internal indexing of the keys.
	/// In particular the Key given must provide an index to a distinct location in the internal array.
	/// </summary>
	/// <typeparam name="TKey">The key-Type must provide an index</typeparam>
	/// <typeparam name="TValue">Any type</typeparam>
	public class SIndexedArray<TKey, TValue> : IDictionary<TKey, TValue> where TKey : IIndexable
	{
		/// <summary>
		/// Number of slots with IsSet true, not the number of slots; it rises only when a slot goes
		/// from empty to set.
		/// </summary>
		private int mCount;
		/// <summary>
		/// One KVP per slot, filled so that the list's Count equals its Capacity; any index below
		/// Capacity can be read without a null check.
		/// </summary>
		private List<KVP> mDataArray;
		private KeyCollection mKeyCollection;
		private ValueCollection mValueCollection;

		// Methods

		public SIndexedArray()
			: base()
		{
			// A new List<KVP>() starts with capacity zero, so no slots exist until the first Add
			// grows the list.
			mDataArray = new List<KVP>();
			InitialiseDataArray();
		}

		/// <summary>
		/// Keys that share an Index share a slot, so a later key replaces an earlier one and Count
		/// rises only once.
		/// </summary>
		public SIndexedArray(IEnumerable<TKey> keys, TValue initialValue)
			: this()
		{
			foreach (var key in keys)
			{
				Add(key, initialValue);
			}
		}

		public SIndexedArray(int capacity)
			: base()
		{
			mDataArray = new List<KVP>(capacity);
			InitialiseDataArray();
		}

		public SIndexedArray(IEnumerable<TKey> keys, TValue initialValue, int capacity)
			: this(capacity)
		{
			foreach (var key in keys)
			{
				Add(key, initialValue);
			}
		}

		/// <summary>
		/// Resets all key-value pairs to the given value and sets the key set to the given enumerable.
		/// </summary>
		public void Reset(IEnumerable<TKey> keys, TValue value)
		{
			Clear();
			foreach (var key in keys)
			{
				Add(key, value);
			}
		}

		private void InitialiseDataArray()
		{
			mCount = 0;
			// Adding exactly Capacity slots never makes the list reallocate, which keeps Count
			// equal to Capacity.
			for (int counter = 0; counter < mDataArray.Capacity; counter++)
			{
				mDataArray.Add(new KVP());
			}
			mKeyCollection = new KeyCollection(this);
			mValueCollection = new ValueCollection(this);
		}

		// Properties

		public int Capacity
		{
			get
			{
				return mDataArray.Capacity;
			}
			// Adding slots from the old capacity to the new one restores Count == Capacity; a
			// value below the current capacity is rejected by List<T>.Capacity with
			// ArgumentOutOfRangeException, because the list is already full.
			set
			{
				var oldCapacity = mDataArray.Capacity;
				var newCapacity = value;
				mDataArray.Capacity = newCapacity;
				for (int counter = oldCapacity; counter < newCapacity; counter++)
				{
					mDataArray.Add(new KVP());
				}
			}
		}

		/// <summary>
		/// Highest index that fits without growing; for example, setting MaxIndex to 99 sets
		/// Capacity to 100, giving slots 0 to 99.
		/// </summary>
		public int MaxIndex
		{
			get
			{
				return Capacity - 1;
			}
			set
			{
				Capacity = value + 1;
			}
		}

		// Methods

		public void Add(TKey key, TValue value)
		{
			var index = key.Index;
			var dataArrayCapacity = mDataArray.Capacity;
			if (index >= dataArrayCapacity)
			{
				// Because index is at least the old capacity, Max always picks index + 500; for
				// example, capacity 100 and index 250 give 750 slots.
				var newCapacity = Math.Max(dataArrayCapacity + 500, index + 500);
				mDataArray.Capacity = newCapacity;
				for (int counter = dataArrayCapacity; counter < newCapacity; counter++)
				{
					mDataArray.Add(new KVP());
				}
			}
			// KVP is a class, so this is the stored slot itself and the assignments below change
			// it in place. An already set slot, even one holding a different key with the same
			// Index, is overwritten without an exception. A negative Index skips growth and throws
			// here.
			var newKVP = mDataArray[index];
			if (!newKVP.IsSet)
			{
				mCount++;
			}
			newKVP.IsSet = true;
			newKVP.Key = key;
			newKVP.Value = value;
		}

		public bool ContainsKey(TKey key)
		{
			var index = key.Index;
			if (index < 0 || index >= mDataArray.Capacity)
			{
				return false;
			}
			// Comparing the stored key makes a different key with the same Index report false.
			return mDataArray[index].IsSet && mDataArray[index].Key.Equals(key);
		}

		public ICollection<TKey> Keys
		{
			get
			{
				return mKeyCollection;
			}
		}

		public bool Remove(TKey key)
		{
			var index = key.Index;
			if (index < 0 || index >= mDataArray.Capacity)
			{
				return false;
			}
			if (mDataArray[index].IsSet && mDataArray[index].Key.Equals(key))
			{
				// Reset drops the key and value references too; the slot itself stays in the list,
				// so capacity never shrinks.
				mDataArray[index].Reset();
				mCount--;
				return true;
			}
			return false;
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			value = default(TValue);
			var index = key.Index;
			if (index < 0 || index >= mDataArray.Capacity)
			{
				return false;
			}
			if (mDataArray[index].IsSet && mDataArray[index].Key.Equals(key))
			{
				value = mDataArray[index].Value;
				return true;
			}
			return false;
		}

		public ICollection<TValue> Values
		{
			get
			{
				return mValueCollection;
			}
		}

		public TValue this[TKey key]
		{
			// Unlike TryGetValue, this reads the slot without checking IsSet or the key, so an
			// empty slot gives default(TValue); an index at or past Capacity throws.
			get
			{
				var index = key.Index;
				return mDataArray[index].Value;
			}
			// Does not grow the list, so a key whose Index is at or past Capacity throws; Add is
			// the way to reach indexes beyond MaxIndex.
			set
			{
				var index = key.Index;
				var newKVP = mDataArray[index];
				if (!newKVP.IsSet)
				{
					mCount++;
					newKVP.IsSet = true;
				}
				newKVP.Key = key;
				newKVP.Value = value;
			}
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			Add(item.Key, item.Value);
		}

		public void Clear()
		{
			for (int counter = 0; counter < mDataArray.Capacity; counter++)
			{
				mDataArray[counter].Reset();
			}
			mCount = 0;
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			TValue value;
			if (!TryGetValue(item.Key, out value))
			{
				return false;
			}
			return EqualityComparer<TValue>.Default.Equals(item.Value, value);
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			// Writes set entries in index order starting at arrayIndex; the array needs room for
			// Count entries from there.
			for (int counter = 0; counter < mDataArray.Capacity; counter++)
			{
				var kvp = mDataArray[counter];
				if (kvp.IsSet)
				{
					array[arrayIndex++] = new KeyValuePair<TKey, TValue>(kvp.Key, kvp.Value);
				}
			}
		}

		public int Count
		{
			get
			{
				return mCount;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			var key = item.Key;
			var value = item.Value;
			var index = key.Index;
			if (index < 0 || index >= mDataArray.Capacity)
			{
				return false;
			}
			// Both the key and the value must match, and the value is compared with the default
			// equality comparer for TValue.
			if (mDataArray[index].IsSet && mDataArray[index].Key.Equals(key) && EqualityComparer<TValue>.Default.Equals(mDataArray[index].Value, value))
			{
				mDataArray[index].Reset();
				mCount--;
				return true;
			}
			return false;
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			// Walks every slot up to Capacity, so the cost of a full pass grows with Capacity, not
			// with Count.
			for (int counter = 0; counter < mDataArray.Capacity; counter++)
			{
				KVP kvp = mDataArray[counter];
				if (kvp.IsSet)
				{
					yield return new KeyValuePair<TKey, TValue>(kvp.Key, kvp.Value);
				}
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// A class rather than a struct, so an element fetched from the list can be updated in
		/// place.
		/// </summary>
		private class KVP
		{
			public bool IsSet;
			public TKey Key;
			public TValue Value;

			public KVP()
			{
				IsSet = false;
				Key = default(TKey);
				Value = default(TValue);
			}

			public KVP(TKey key, TValue value)
			{
				IsSet = true;
				Key = key;
				Value = value;
			}

			public void Reset()
			{
				IsSet = false;
				Key = default(TKey);
				Value = default(TValue);
			}
		}

		/// <summary>
		/// Live view: Contains, Count and enumeration delegate to the parent, so it always matches
		/// the dictionary; the mutating calls throw InvalidOperationException.
		/// </summary>
		private class KeyCollection : ICollection<TKey>
		{
			private SIndexedArray<TKey, TValue> mArray;

			public KeyCollection(SIndexedArray<TKey, TValue> array)
			{
				mArray = array;
			}

			public void Add(TKey item)
			{
				throw new InvalidOperationException("Collection is read-only.");
			}

			public void Clear()
			{
				throw new InvalidOperationException("Collection is read-only.");
			}

			public bool Contains(TKey item)
			{
				return mArray.ContainsKey(item);
			}

			public void CopyTo(TKey[] array, int arrayIndex)
			{
				foreach (var kvp in mArray)
				{
					array[arrayIndex++] = kvp.Key;
				}
			}

			public int Count
			{
				get
				{
					return mArray.Count;
				}
			}

			public bool IsReadOnly
			{
				get
				{
					return true;
				}
			}

			public bool Remove(TKey item)
			{
				throw new InvalidOperationException("Collection is read-only.");
			}

			public IEnumerator<TKey> GetEnumerator()
			{
				foreach (var kvp in mArray)
				{
					yield return kvp.Key;
				}
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		/// <summary>
		/// Live, read-only view of the values in index order, built the same way as KeyCollection.
		/// </summary>
		private class ValueCollection : ICollection<TValue>
		{
			private SIndexedArray<TKey, TValue> mArray;

			public ValueCollection(SIndexedArray<TKey, TValue> array)
			{
				mArray = array;
			}

			public void Add(TValue item)
			{
				throw new InvalidOperationException("Collection is read-only.");
			}

			public void Clear()
			{
				throw new InvalidOperationException("Collection is read-only.");
			}

			public bool Contains(TValue item)
			{
				throw new InvalidOperationException("Bad Karma.");
			}

			public void CopyTo(TValue[] array, int arrayIndex)
			{
				foreach (var kvp in mArray)
				{
					array[arrayIndex++] = kvp.Value;
				}
			}

			public int Count
			{
				get
				{
					return mArray.Count;
				}
			}

			public bool IsReadOnly
			{
				get
				{
					return true;
				}
			}

			public bool Remove(TValue item)
			{
				throw new InvalidOperationException("Collection is read-only.");
			}

			public IEnumerator<TValue> GetEnumerator()
			{
				foreach (var kvp in mArray)
				{
					yield return kvp.Value;
				}
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
	}
}
