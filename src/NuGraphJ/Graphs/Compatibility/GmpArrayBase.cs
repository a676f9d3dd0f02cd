/*
 * Stores each value in the slot whose index is its key's SeqId, in a list of KVP slots pre-filled
 * with the default value up to the capacity. A slot counts as set while its Key is non-null, and
 * mCount tracks how many slots are set. Add grows the list when a SeqId lies past the end.
 * Contains, Remove and TryGetValue check the bounds and compare the stored key with Equals before
 * they use a slot.
 */
using System;
using System.Collections.Generic;
using i2.Notebook.NuGraphJ.Collections;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
   public abstract class GmpArrayBase<TKey, TValue> : INgPropertyMap<TKey, TValue>
      where TKey : class, INgSequenced
   {
      /// <summary>
      /// Kept in step by Add, Remove and Clear rather than recounted.
      /// </summary>
      private int mCount;
      private int mCapacity;

      private List<KVP> mDataArray;

      /// <summary>
      /// Written into fresh and reset slots, and returned by TryGetValue on a miss.
      /// </summary>
      private TValue mDefaultValue;
         
      protected GmpArrayBase(IEnumerable<TKey> keys, TValue initialValue, int capacity)
      {
         mDefaultValue = initialValue;
         mCapacity = capacity;

         mDataArray = new List<KVP>(capacity);
         // The list's capacity alone leaves it empty, so filling it here lets the indexer reach
         // every slot below mCapacity.
         InitialiseDataArray();
         
         foreach(TKey key in keys)
		      Add(key, initialValue);
      }

      private void InitialiseDataArray()
      {
         mCount = 0;
         for(int i = 0; i < mCapacity; ++i)
            mDataArray.Add(new KVP(mDefaultValue));
      }
      
      #region INgPropertyMap<TKey,TValue> Members

      public int Count
      {
         get { return mCount; }
      }

      public int Capacity
      {
         get { return mCapacity; }
         set
         {
            int oldCapacity = mCapacity;
            int newCapacity = value;

            // Only growth is applied: a value at or below the current capacity changes nothing.
            if (newCapacity > oldCapacity)
            {
               for (int index = oldCapacity; index < newCapacity; ++index)
                  mDataArray.Add(new KVP(mDefaultValue));

               mCapacity = newCapacity;
            }
         }
      }

      public int MaxIndex
      {
         get { return Capacity - 1; }
         set { Capacity = value + 1; }
      }

      public IEnumerable<TKey> Keys
      {
         get
         {
            // Keys come out in ascending SeqId order, skipping unset slots.
            for (int index = 0; index < mCapacity; ++index)
               if (mDataArray[index].IsSet)
                  yield return mDataArray[index].Key;
         }
      }

      public void Add(TKey key, TValue value)
      {
         int index = key.SeqId;
         int oldCapacity = mCapacity;

         if (index >= oldCapacity)
         {
            // With capacity 1000 and SeqId 1200, the new capacity is max(1500, 1700) = 1700.
            int newCapacity = Math.Max(oldCapacity + 500, index + 500);
            Capacity = newCapacity;
         }

         // KVP is a class, so these field writes update the stored slot in place. A different key
         // with the same SeqId replaces the old one without changing the count.
         KVP kvp = mDataArray[index];
         if (!kvp.IsSet)
            ++mCount;

         kvp.Key = key;
         kvp.Value = value;
      }

      public bool Contains(TKey key)
      {
         int index = key.SeqId;

         if (index < 0 || index >= mCapacity)
            return false;

         return mDataArray[index].IsSet && mDataArray[index].Key.Equals(key);
      }

      public bool Remove(TKey key)
      {
         int index = key.SeqId;
         if (index < 0 || index >= mCapacity)
            return false;

         if (mDataArray[index].IsSet && mDataArray[index].Key.Equals(key))
         {
            mDataArray[index].Reset(mDefaultValue);
            --mCount;
            return true;
         }

         return false;
      }

      public void Clear()
      {
         for (int index = 0; index < mCapacity; ++index)
            mDataArray[index].Reset(mDefaultValue);

         mCount = 0;
      }

      public void SetValue(TKey key, TValue value)
      {
         Add(key, value);
      }

      public TValue GetValue(TKey key)
      {
         int index = key.SeqId;
         // There is no key check here, so an unset slot in range yields the default value.
         return mDataArray[index].Value;
      }

      public bool TryGetValue(TKey key, out TValue value)
      {
         value = mDefaultValue;
         int index = key.SeqId;

         if (index < 0 || index >= mCapacity)
            return false;

         if (mDataArray[index].IsSet && mDataArray[index].Key.Equals(key))
         {
            value = mDataArray[index].Value;
            return true;
         }

         return false;
      }

      public TValue this[TKey key]
      {
         get { return GetValue(key); }
         set { SetValue(key, value); }
      }

      #endregion

      private class KVP
      {
         public TKey Key;
         public TValue Value;

         public bool IsSet
         {
            // A null Key marks an empty slot, which is why TKey must be a class.
            get { return Key != null; }
         }

         public KVP(TValue value)
         {
            Key = null;
            Value = value;
         }

         public KVP(TKey key, TValue value)
         {
            Key = key;
            Value = value;
         }

         public void Reset(TValue value)
         {
            Key = null;
            Value = value;
         }
      }
   }
}
