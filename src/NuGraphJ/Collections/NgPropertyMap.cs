/*
 * A Dictionary that also serves as an INgPropertyMap, so every key in a sequence can start with
 * one shared value. Initialise empties the map before reseeding it, so keys from earlier use do
 * not survive.
 */
using System.Security.Permissions;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Collections
{
   /// <summary>
   ///   Represents a collection of key/value pairs that are organized
   ///   based on the <i>key</i>.
   /// </summary>
   public class NgPropertyMap<TKey, TValue>
      : Dictionary<TKey, TValue>, INgPropertyMap<TKey, TValue>
   {
      public NgPropertyMap() : base() { }
      public NgPropertyMap(int capacity) : base(capacity) {}

      public NgPropertyMap(IEnumerable<TKey> keys, TValue initialValue)
      {
         // Keys are inserted with Add, so a key that appears twice in the sequence throws
         // ArgumentException.
         foreach (TKey key in keys)
            base.Add(key, initialValue);
      }

      public NgPropertyMap(IEnumerable<TKey> keys, TValue initialValue, int capacity) 
         : base(capacity)
      {
         foreach(TKey key in keys)
            base.Add(key, initialValue);
      }

      public void Initialise(IEnumerable<TKey> keys, TValue initialValue)
      {
         Clear();
         foreach (TKey key in keys)
            base.Add(key, initialValue);
      }

      public void SetValue(TKey key, TValue value)
      {
         // Writing through the indexer adds a missing key or overwrites an existing one, unlike
         // the seeding loops.
         base[key] = value;
      }

      public TValue GetValue(TKey key)
      {
         // Throws KeyNotFoundException for a key that was never added.
         return base[key];
      }
   }
}
