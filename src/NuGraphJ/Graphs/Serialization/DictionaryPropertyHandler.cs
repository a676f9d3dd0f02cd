/*
 * Backs a property handler with a caller-supplied dictionary keyed by item, with one constructor
 * per value kind. Each constructor lets the base class record the name, kind and default with null
 * delegates. It then installs a getter that looks the item up in the map and a setter that stores
 * into it. An item missing from the map makes the base read methods fall back to the default and
 * return false, while any write adds or replaces that item's entry.
 */
using System;
using System.Collections.Generic;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization
{
    public sealed class DictionaryPropertyHandler<TItem>
        : PropertyHandler<TItem>
    {
        /// <summary>
        /// Holds the caller's dictionary by reference, so values written through the handler are
        /// visible to the caller and the other way round; only the field for the chosen kind is
        /// non-null.
        /// </summary>
        readonly IDictionary<TItem, double> mDoubleMap;
        private readonly IDictionary<TItem, Int32> mIntMap;
        private readonly IDictionary<TItem, bool> mBoolMap;
        private readonly IDictionary<TItem, string> mStringMap;
        private readonly IDictionary<TItem, DateTime> mDateTimeMap;


        #region construction

        public DictionaryPropertyHandler(string name, IDictionary<TItem, double> map, double defaultValue)
            : base(name, (NgTryFunc<TItem, double>)null, null, defaultValue)
        {
            mDoubleMap = map;
            mIntMap = null;
            mBoolMap = null;
            mStringMap = null;
            mDateTimeMap = null;

            NgTryFunc<TItem, double> tryGetFunc = delegate(TItem item, out double result)
            {
                // A missing key leaves result at 0.0 and returns false, and the base class then
                // substitutes the handler's own default.
                bool found = mDoubleMap.TryGetValue(item, out result);
                return found;
            };

            Action<TItem, double> setAction = delegate(TItem item, double value)
            {
                // Indexer assignment adds a new key or overwrites an existing one, so repeated
                // writes for the same item never fail on a duplicate key.
                mDoubleMap[item] = value;
            };

            // Replaces the null pair stored by the base class; the lambdas read mDoubleMap when
            // they are called, not when they are created.
            InstallDoubleHandlers(tryGetFunc, setAction);
        }

        /// <summary>
        /// Int variant of the same pattern; the base class records PropertyType.Int so reads and
        /// writes go through the int pair.
        /// </summary>
        public DictionaryPropertyHandler(string name, IDictionary<TItem, Int32> map, int defaultValue)
            : base(name, (NgTryFunc<TItem, int>)null, null, defaultValue)
        {
            mDoubleMap = null;
            mIntMap = map;
            mBoolMap = null;
            mStringMap = null;
            mDateTimeMap = null;

            NgTryFunc<TItem, int> tryGetFunc = delegate(TItem item, out int result)
            {
                // A missing key gives false, and TryGetValue and TryGetRawValue then use the int
                // default.
                bool found = mIntMap.TryGetValue(item, out result);
                return found;
            };

            Action<TItem, int> setAction = delegate(TItem item, int value)
            {
                mIntMap[item] = value;
            };

            InstallIntegerHandlers(tryGetFunc, setAction);
        }

        public DictionaryPropertyHandler(string name, IDictionary<TItem, bool> map, bool defaultValue)
            : base(name, (NgTryFunc<TItem, bool>)null, null, defaultValue)
        {
            mDoubleMap = null;
            mIntMap = null;
            mBoolMap = map;
            mStringMap = null;
            mDateTimeMap = null;

            // A missing key gives false, so the bool default is reported instead of the false left
            // in result.
            NgTryFunc<TItem, bool> tryGetFunc = delegate(TItem item, out bool result)
            {
                bool found = mBoolMap.TryGetValue(item, out result);
                return found;
            };

            Action<TItem, bool> setAction = delegate(TItem item, bool value)
            {
                mBoolMap[item] = value;
            };

            InstallBooleanHandlers(tryGetFunc, setAction);
        }

        public DictionaryPropertyHandler(string name, IDictionary<TItem, string> map, string defaultValue)
            : base(name, (NgTryFunc<TItem, string>)null, null, defaultValue)
        {
            mDoubleMap = null;
            mIntMap = null;
            mBoolMap = null;
            mStringMap = map;
            mDateTimeMap = null;

            NgTryFunc<TItem, string> tryGetFunc = delegate(TItem item, out string result)
            {
                // A missing key gives false with a null result, which the base class replaces with
                // the string default.
                bool found = mStringMap.TryGetValue(item, out result);
                return found;
            };

            Action<TItem, string> setAction = delegate(TItem item, string value)
            {
                mStringMap[item] = value;
            };

            InstallStringHandlers(tryGetFunc, setAction);
        }

        public DictionaryPropertyHandler(string name, IDictionary<TItem, DateTime> map, DateTime defaultValue)
            : base(name, (NgTryFunc<TItem, DateTime>)null, null, defaultValue)
        {
            mDoubleMap = null;
            mIntMap = null;
            mBoolMap = null;
            mStringMap = null;
            mDateTimeMap = map;

            NgTryFunc<TItem, DateTime> tryGetFunc = delegate(TItem item, out DateTime result)
            {
                // A missing key gives false, and the base class then uses the DateTime default
                // instead of the DateTime.MinValue left in result.
                bool found = mDateTimeMap.TryGetValue(item, out result);
                return found;
            };

            Action<TItem, DateTime> setAction = delegate(TItem item, DateTime value)
            {
                // Adds or overwrites the item's entry, as in the other kinds.
                mDateTimeMap[item] = value;
            };

            InstallDateTimeHandlers(tryGetFunc, setAction);
        }

        #endregion //construction

    }

}
