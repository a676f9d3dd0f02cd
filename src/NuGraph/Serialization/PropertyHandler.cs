/*
 * Adapts a typed property of an item to the text and boxed values that serializers handle, for
 * five value types. Each constructor fixes the handler's type and fills only that type's getter,
 * setter and default, leaving the other delegates null. Every method switches on the type, so it
 * touches only the matching slot. Reads fall back to the default and return false when the getter
 * fails. Writes parse or unbox the value and pass it to the setter. A handler built with only a
 * getter or only a setter throws a NullReferenceException when the missing delegate is needed.
 */
using System;
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Serialization
{
    public sealed class PropertyHandler<TItem>
    {
        /// <summary>
        /// Name is the key by which SgfDeserializer matches header attributes and replaces handlers
        /// that were registered under the same name.
        /// </summary>
        private readonly string mName;
        private readonly PropertyType mValueType;

        /// <summary>
        /// Only the delegate that matches mValueType is assigned, so the rest stay null for the
        /// handler's lifetime.
        /// </summary>
        private readonly TryFunc<TItem, double> mDoubleTryGetFunc;
        private readonly TryFunc<TItem, int> mIntTryGetFunc;
        private readonly TryFunc<TItem, bool> mBoolTryGetFunc;
        private readonly TryFunc<TItem, string> mStringTryGetFunc;
        private readonly TryFunc<TItem, DateTime> mDateTimeTryGetFunc;

        /// <summary>
        /// A setter may be null for a read-only handler. Set calls then fail on invocation.
        /// </summary>
        private readonly Action<TItem, double> mDoubleSetAction;
        private readonly Action<TItem, int> mIntSetAction;
        private readonly Action<TItem, bool> mBoolSetAction;
        private readonly Action<TItem, string> mStringSetAction;
        private readonly Action<TItem, DateTime> mDateTimeSetAction;

        /// <summary>
        /// The defaults are returned by failed reads and written by SetDefaultValue.
        /// </summary>
        private readonly double mDoubleDefault;
        private readonly int mIntDefault;
        private readonly bool mBoolDefault;
        /// <summary>
        /// These initializers apply to every constructor, but the string constructor overwrites
        /// mStringDefault with whatever is passed in, including null.
        /// </summary>
        private readonly string mStringDefault = "";
        private readonly DateTime mDateTimeDefault = default(DateTime);



        public string Name
        {
            get { return mName; }
        }

        public PropertyType ValueType
        {
            get { return mValueType; }
        }





        /// <summary>
        /// This is the main double constructor. The shorter overloads route here with one delegate
        /// null, and the map overload binds the map's own TryGetValue and SetValue.
        /// </summary>
        public PropertyHandler(string name, 
            TryFunc<TItem, double> tryGetFunc, Action<TItem, double> setAction, double defaultValue)
        {
            mName = name;
            mValueType = PropertyType.Double;

            mDoubleTryGetFunc = tryGetFunc;
            mDoubleSetAction = setAction;
            mDoubleDefault = defaultValue;
        }


        /// <summary>
        /// This handler has a getter only, so it supports reads but not SetValue, SetRawValue or
        /// SetDefaultValue.
        /// </summary>
        public PropertyHandler(string name, 
            TryFunc<TItem, double> tryGetFunc, double defaultValue)
            : this (name, tryGetFunc, null, defaultValue)
        { }


        /// <summary>
        /// This handler has a setter only, so reading it invokes a null getter.
        /// </summary>
        public PropertyHandler(string name, 
            Action<TItem, double> setAction, double defaultValue)
            : this (name, (TryFunc<TItem, double>)null, setAction, defaultValue)
        { }


        /// <summary>
        /// The map's TryGetValue and SetValue method groups become the getter and setter delegates.
        /// </summary>
        public PropertyHandler(string name,
            IPropertyMap<TItem, double> map, double defaultValue)
            : this (name, map.TryGetValue, map.SetValue, defaultValue)
        { }




        public PropertyHandler(string name,
            TryFunc<TItem, int> tryGetFunc, Action<TItem, int> setAction, int defaultValue)
        {
            mName = name;
            mValueType = PropertyType.Int;

            mIntTryGetFunc = tryGetFunc;
            mIntSetAction = setAction;
            mIntDefault = defaultValue;
        }


        public PropertyHandler(string name,
            TryFunc<TItem, int> tryGetFunc, int defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        { }


        public PropertyHandler(string name,
            Action<TItem, int> setAction, int defaultValue)
            : this(name, (TryFunc<TItem, int>)null, setAction, defaultValue)
        { }


        public PropertyHandler(string name,
            IPropertyMap<TItem, int> map, int defaultValue)
            : this(name, map.TryGetValue, map.SetValue, defaultValue)
        { }




        public PropertyHandler(string name,
            TryFunc<TItem, bool> tryGetFunc, Action<TItem, bool> setAction, bool defaultValue)
        {
            mName = name;
            mValueType = PropertyType.Bool;

            mBoolTryGetFunc = tryGetFunc;
            mBoolSetAction = setAction;
            mBoolDefault = defaultValue;
        }


        public PropertyHandler(string name,
            TryFunc<TItem, bool> tryGetFunc, bool defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        { }


        public PropertyHandler(string name,
            Action<TItem, bool> setAction, bool defaultValue)
            : this(name, (TryFunc<TItem, bool>)null, setAction, defaultValue)
        { }


        public PropertyHandler(string name, 
            IPropertyMap<TItem, bool> map, bool defaultValue)
            : this(name, map.TryGetValue, map.SetValue, defaultValue)
        { }




        public PropertyHandler(string name,
            TryFunc<TItem, string> tryGetFunc, Action<TItem, string> setAction, string defaultValue)
        {
            mName = name;
            mValueType = PropertyType.String;

            mStringTryGetFunc = tryGetFunc;
            mStringSetAction = setAction;
            mStringDefault = defaultValue;
        }


        public PropertyHandler(string name,
            TryFunc<TItem, string> tryGetFunc, string defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        { }


        public PropertyHandler(string name, 
            Action<TItem, string> setAction, string defaultValue)
            : this(name, (TryFunc<TItem, string>)null, setAction, defaultValue)
        { }


        public PropertyHandler(string name,
            IPropertyMap<TItem, string> map, string defaultValue)
            : this(name, map.TryGetValue, map.SetValue, defaultValue)
        { }



        public PropertyHandler(string name,
            TryFunc<TItem, DateTime> tryGetFunc, Action<TItem, DateTime> setAction, DateTime defaultValue)
        {
            mName = name;
            mValueType = PropertyType.DateTime;

            mDateTimeTryGetFunc = tryGetFunc;
            mDateTimeSetAction = setAction;
            mDateTimeDefault = defaultValue;
        }


        public PropertyHandler(string name,
            TryFunc<TItem, DateTime> tryGetFunc, DateTime defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        { }


        public PropertyHandler(string name, 
            Action<TItem, DateTime> setAction, DateTime defaultValue)
            : this(name, (TryFunc<TItem, DateTime>)null, setAction, defaultValue)
        { }


        public PropertyHandler(string name,
            IPropertyMap<TItem, DateTime> map, DateTime defaultValue)
            : this(name, map.TryGetValue, map.SetValue, defaultValue)
        { }




        /// <summary>
        /// Numbers, booleans and dates become text through ToString with the current culture.
        /// Booleans become "True" or "False", which bool.Parse in SetValue accepts back. For
        /// example, if a double getter fails and the default is 0.5, the text of 0.5 is returned
        /// along with false.
        /// </summary>
        public bool TryGetValue(TItem item, out string stringValue)
        {
            stringValue = "";

            bool success = true;
            switch (mValueType)
            {
                case PropertyType.Double:
                    if (!mDoubleTryGetFunc(item, out var dValue))
                    {
                        dValue = mDoubleDefault;
                        success = false;
                    }
                    stringValue = dValue.ToString();
                    break;

                case PropertyType.Int:
                    if (!mIntTryGetFunc(item, out var iValue))
                    {
                        iValue = mIntDefault;
                        success = false;
                    }
                    stringValue = iValue.ToString();
                    break;

                case PropertyType.Bool:
                    if (!mBoolTryGetFunc(item, out var bValue))
                    {
                        bValue = mBoolDefault;
                        success = false;
                    }
                    stringValue = bValue.ToString();
                    break;

                case PropertyType.String:
                    // The string getter writes straight into the out parameter. On failure the
                    // default overwrites whatever it wrote.
                    if (!mStringTryGetFunc(item, out stringValue))
                    {
                        stringValue = mStringDefault;
                        success = false;
                    }
                    break;

                case PropertyType.DateTime:
                    if (!mDateTimeTryGetFunc(item, out var tValue))
                    {
                        tValue = mDateTimeDefault;
                        success = false;
                    }
                    stringValue = tValue.ToString();
                    break;
            }

            return success;
        }


        /// <summary>
        /// This works like TryGetValue but returns the value boxed in its own type. PajekSerializer
        /// uses it for edge weights and ignores the flag, relying on the default being filled in.
        /// </summary>
        public bool TryGetRawValue(TItem item, out object value)
        {
            value = null;

            bool success = true;
            switch (mValueType)
            {
                case PropertyType.Double:
                    if (!mDoubleTryGetFunc(item, out var dValue))
                    {
                        dValue = mDoubleDefault;
                        success = false;
                    }
                    value = dValue;
                    break;

                case PropertyType.Int:
                    if (!mIntTryGetFunc(item, out var iValue))
                    {
                        iValue = mIntDefault;
                        success = false;
                    }
                    value = iValue;
                    break;

                case PropertyType.Bool:
                    if (!mBoolTryGetFunc(item, out var bValue))
                    {
                        bValue = mBoolDefault;
                        success = false;
                    }
                    value = bValue;
                    break;

                case PropertyType.String:
                    if (!mStringTryGetFunc(item, out var sValue))
                    {
                        sValue = mStringDefault;
                        success = false;
                    }
                    value = sValue;
                    break;

                case PropertyType.DateTime:
                    if (!mDateTimeTryGetFunc(item, out var tValue))
                    {
                        tValue = mDateTimeDefault;
                        success = false;
                    }
                    value = tValue;
                    break;
            }

            return success;
        }


        /// <summary>
        /// Text is parsed with the current culture's Parse methods, so malformed text throws
        /// FormatException before the setter runs. String values are passed through unchanged.
        /// </summary>
        public void SetValue(TItem item, string value)
        {
            switch (mValueType)
            {
                case PropertyType.Double:
                    double dValue = double.Parse(value);
                    mDoubleSetAction(item, dValue);
                    break;

                case PropertyType.Int:
                    int iValue = int.Parse(value);
                    mIntSetAction(item, iValue);
                    break;

                case PropertyType.Bool:
                    bool bValue = bool.Parse(value);
                    mBoolSetAction(item, bValue);
                    break;

                case PropertyType.String:
                    mStringSetAction(item, value);
                    break;

                case PropertyType.DateTime:
                    DateTime tValue = DateTime.Parse(value);
                    mDateTimeSetAction(item, tValue);
                    break;
            }
        }


        /// <summary>
        /// The boxed value must be exactly the handler's type, except for Int, which also accepts a
        /// boxed double.
        /// </summary>
        public void SetRawValue(TItem item, object value)
        {
            switch (mValueType)
            {
                case PropertyType.Double:
                    double dValue = (double)value;
                    mDoubleSetAction(item, dValue);
                    break;

                case PropertyType.Int:
                    // An int is widened to double and then rounded using Math.Round's default,
                    // which rounds halves to even. For example, 2.5 becomes 2 and 3.5 becomes 4.
                    // Values outside the int range make Convert.ToInt32 throw OverflowException.
                    double iValue = value is int ? (int)value : (double)value;
                    int iiValue = Convert.ToInt32(Math.Round(iValue, 0));
                    mIntSetAction(item, iiValue);
                    break;

                case PropertyType.Bool:
                    bool bValue = (bool)value;
                    mBoolSetAction(item, bValue);
                    break;

                case PropertyType.String:
                    string sValue = (string)value;
                    mStringSetAction(item, sValue);
                    break;

                case PropertyType.DateTime:
                    DateTime tValue = (DateTime)value;
                    mDateTimeSetAction(item, tValue);
                    break;
            }
        }


        /// <summary>
        /// SgfDeserializer calls this for empty fields when DeserializeMissingPropertiesAsDefault
        /// is set.
        /// </summary>
        public void SetDefaultValue(TItem item)
        {
            switch (mValueType)
            {
                case PropertyType.Double:
                    mDoubleSetAction(item, mDoubleDefault);
                    break;

                case PropertyType.Int:
                    mIntSetAction(item, mIntDefault);
                    break;

                case PropertyType.Bool:
                    mBoolSetAction(item, mBoolDefault);
                    break;

                case PropertyType.String:
                    mStringSetAction(item, mStringDefault);
                    break;

                case PropertyType.DateTime:
                    mDateTimeSetAction(item, mDateTimeDefault);
                    break;
            }
        }
    }
}
