/*
 * Stores one value per key in an array slot chosen by the indexer function, so a read or write
 * costs one indexer call and one array access. The constructor sizes the array from the largest
 * index the indexer gives for the keys. Later calls may pass other keys as long as their index
 * falls in range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts.Collections;
using System.Runtime.CompilerServices;


namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// Simple array based property map from keys to values.
	/// 
	/// This implementation uses an array that maps from an integer to 
	/// a value for that item. As such, it is likely to be more efficient in time than
	/// a Dictionary-based property map, but it uses up more space. 
	/// 
	///  Each item must map to a unique integer. The property map is initialised to the
	/// size of the largest index +1, and values are set by looking up the item's 
	/// index and looking up the values array.
	/// </summary>
	public class PropertyArray<TKey,TValue> : IPropertyMap<TKey,TValue>
	{
		private TValue[] mValues;
		private Func<TKey,int> mIndexer;
		private int mMaxIndex;

		/// <summary>
		/// Returns the maximum index value as returned by an indexes.
		/// </summary>
		public int MaxIndex {
			get {
				return mMaxIndex;
			}
		}

		/// <summary>
		/// Returns the indexer. 
		/// </summary>
		public Func<TKey, int> Indexer {
			get {
				return mIndexer;
			}
		}

		/// <summary>
		/// Create a new property array, initializing all values with a default value.
		/// </summary>
		public PropertyArray( IEnumerable<TKey> keys, Func<TKey,int> indexer, TValue initialValue )
		{
			mIndexer = indexer;
			mMaxIndex = 0;
			// keys is enumerated twice, so it must yield the same keys both times. mMaxIndex
			// starts at 0, so an empty sequence still gives a one-slot array.
			foreach( var key in keys ) {
				int index = mIndexer(key);
				mMaxIndex = Math.Max( index, mMaxIndex );
			}
			// Indexes 2, 5 and 3 give a length of 6; slots 0, 1 and 4 keep default(TValue) rather
			// than initialValue.
			mValues = new TValue[mMaxIndex+1]; // array of values for each index up to maxIndex
			foreach( var key in keys ) {
				int index = mIndexer(key);
				mValues[index] = initialValue;
			}
		}

		/// <summary>
		/// Set the property value of key to value.
		/// </summary>
		public void SetValue( TKey key, TValue value ) {
			int index = mIndexer(key);
			mValues[index] = value;
		}
		
		/// <summary>
		/// Get the property value of key.
		/// </summary>
		public TValue GetValue( TKey key ) {
			int index = mIndexer(key);
			return mValues[index];
		}

		/// <summary>
		/// Attempts to get the property value of key. Returns true if the value can be retrieved, or  
		/// false if not.
		/// </summary>
		public bool TryGetValue( TKey key, out TValue value) {
			value = default(TValue);
			int index = mIndexer(key);
			// Only the range is checked, so a slot that belongs to no key still returns true with
			// default(TValue). GetValue and the indexer throw IndexOutOfRangeException instead.
			if( index < 0 || index > mMaxIndex ) return false;
			value = mValues[index];
			return true;
		}
		
		/// <summary>
		/// Get or set the property value of key.
		/// </summary>
		public TValue this[TKey key] {
			get {
				int index = mIndexer(key);
				return mValues[index];
			}
			set {
				int index = mIndexer(key);
				mValues[index] = value;
			}
		}
	} // PropertyArray

} // namespace i2.Notebook.NuGraph.Collections
