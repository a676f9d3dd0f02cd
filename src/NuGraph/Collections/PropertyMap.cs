/*
 * Stores property values in the inherited Dictionary, with the constructors and Initialise filling
 * a set of keys with one starting value.
 */
using System.Collections.Generic;
using i2.Notebook.NuGraph.Concepts.Collections;
using System.Runtime.CompilerServices;

namespace i2.Notebook.NuGraph.Collections
{
	/// <summary>
	/// Dictionary based implementation of IPropertyMap.
	/// </summary>
	public class PropertyMap<TKey,TValue> : Dictionary<TKey,TValue>, IPropertyMap<TKey,TValue>
	{
		/// <summary>
		/// Create a new propertymap.
		/// </summary>
		public PropertyMap()
		{
		}
		
		/// <summary>
		/// Create a new propertymap with a given initial capacity.
		/// </summary>
		public PropertyMap( int capacity ) : base(capacity)
		{
		}

		/// <summary>
		/// Create a new propertymap with keys from the given enumerable, and
		/// their values initialized to the given default value.
		/// </summary>
		public PropertyMap( IEnumerable<TKey> keys, TValue initialValue )
		{
			foreach( var key in keys ) {
				// base.Add throws ArgumentException if keys holds a duplicate, leaving the map
				// only partly filled.
				base.Add(key,initialValue);
			}
		}

		/// <summary>
		/// Create a new propertymap with keys from the given enumerable, and
		/// their values initialized to the given default value.
		/// </summary>
		public PropertyMap( IEnumerable<TKey> keys, TValue initialValue, int capacity ) : base(capacity)
		{
			foreach( var key in keys ) {
				base.Add(key,initialValue);
			}
		}

		/// <summary>
		/// Clear the map and re-initialise it with keys from the given enumerable, and
		/// their values initialized to the given default value.
		/// </summary>
		public void Initialise( IEnumerable<TKey> keys, TValue initialValue )
		{
			// Clearing first drops keys from an earlier use, so only the new keys remain, each
			// with initialValue.
			Clear();
			foreach( var key in keys ) {
				base.Add(key,initialValue);
			}
		}

		/// <summary>
		/// Set the property value of key to value.
		/// </summary>
		public void SetValue( TKey key, TValue value ) {
			// The indexer setter adds a missing key or overwrites an existing value, so SetValue
			// never throws for a duplicate.
			base[key] = value;
		}
		
		/// <summary>
		/// Get the property value of key..
		/// </summary>
		public TValue GetValue( TKey key ) {
			// Throws KeyNotFoundException for a key that was never added, unlike TryGetValue.
			return base[key];
		}

	} // PropertyMap
	
	
} // namespace i2.Notebook.NuGraph.Collections
