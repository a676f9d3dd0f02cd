/*
 * Reads and writes one named attribute of an item through a getter and setter pair for one of five
 * value kinds: double, int, bool, string or DateTime. The chosen constructor overload fixes the
 * kind in mValueType and fills only that kind's pair, and every other method switches on
 * mValueType to reach it. Reads use a try-style getter, and when that getter reports no value, the
 * stored default is used and the method returns false. Values can be read as text or as boxed
 * objects, and written from text, from a boxed object or from the default. Derived classes replace
 * the pair after construction through the protected Install methods.
 */
using System;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization
{
    public class PropertyHandler<TItem>
    {
        /// <summary>
        /// One default per kind; only the one matching mValueType is set by a constructor and used.
        /// </summary>
        double mDoubleDefault;
        int mIntDefault;
        bool mBoolDefault;
        string mStringDefault = "";
        /// <summary>
        /// new DateTime() is DateTime.MinValue, which stays the default unless the DateTime
        /// constructor replaces it.
        /// </summary>
        DateTime mDateTimeDefault = new DateTime();

        public string Name
        {
            get
            {
                return mName;
            }
        }

        public PropertyType ValueType
        {
            get
            {
                return mValueType;
            }
        }

        #region construction

        /// <summary>
        /// Main double constructor: the try-getter returns false when the item has no value, and a
        /// null getter or setter is stored as given, leaving that direction unusable for this
        /// handler.
        /// </summary>
        public PropertyHandler(string name, NgTryFunc<TItem, double> tryGetFunc, Action<TItem, double> setAction, double defaultValue)
        {
            mName = name;
            mValueType = PropertyType.Double;
            mDoubleDefault = defaultValue;
            InstallDoubleHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, NgTryFunc<TItem, double> tryGetFunc, double defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        {
        }
        public PropertyHandler(string name, Action<TItem, double> setAction, double defaultValue)
            : this(name, (NgTryFunc<TItem, double>)null, setAction, defaultValue)
        {
        }
        public PropertyHandler(string name, Func<TItem, double> getFunc, Action<TItem, double> setAction, double defaultValue)
            : this(name, (NgTryFunc<TItem, double>)null, null, defaultValue)
        {
            // Adapts a plain getter to the try form by always reporting found, so reads through
            // this handler never fall back to the default.
            NgTryFunc<TItem, double> tryGetFunc = delegate(TItem item, out double result)
            {
                result = getFunc(item);
                return true;
            };
            InstallDoubleHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, Func<TItem, double> getFunc, double defaultValue)
            : this(name, getFunc, null, defaultValue)
        {
        }
        /// <summary>
        /// Protected so a derived constructor can replace both double delegates at once after the
        /// base constructor has run; mValueType is left as it is.
        /// </summary>
        protected void InstallDoubleHandlers(NgTryFunc<TItem, double> tryGetFunc, Action<TItem, double> setAction)
        {
            mDoubleTryGetFunc = tryGetFunc;
            mDoubleSetAction = setAction;
        }

        /// <summary>
        /// Same pattern as the double constructors: the overload fixes the kind as Int and only the
        /// int pair is filled.
        /// </summary>
        public PropertyHandler(string name, NgTryFunc<TItem, int> tryGetFunc, Action<TItem, int> setAction, int defaultValue)
        {
            mName = name;
            mValueType = PropertyType.Int;
            mIntDefault = defaultValue;
            InstallIntegerHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, NgTryFunc<TItem, int> tryGetFunc, int defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        {
        }
        public PropertyHandler(string name, Action<TItem, int> setAction, int defaultValue)
            : this(name, (NgTryFunc<TItem, int>)null, setAction, defaultValue)
        {
        }
        public PropertyHandler(string name, Func<TItem, int> getFunc, Action<TItem, int> setAction, int defaultValue)
            : this(name, (NgTryFunc<TItem, int>)null, null, defaultValue)
        {
            // Always reports found, so an int read never substitutes mIntDefault.
            NgTryFunc<TItem, int> tryGetFunc = delegate(TItem item, out int result)
            {
                result = getFunc(item);
                return true;
            };
            InstallIntegerHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, Func<TItem, int> getFunc, int defaultValue)
            : this(name, getFunc, null, defaultValue)
        {
        }
        /// <summary>
        /// Both int delegates are overwritten together, including with null when a constructor
        /// passes none.
        /// </summary>
        protected void InstallIntegerHandlers(NgTryFunc<TItem, int> tryGetFunc, Action<TItem, int> setAction)
        {
            mIntTryGetFunc = tryGetFunc;
            mIntSetAction = setAction;
        }

        /// <summary>
        /// Bool kind; the default is used when the try-getter reports no value.
        /// </summary>
        public PropertyHandler(string name, NgTryFunc<TItem, bool> tryGetFunc, Action<TItem, bool> setAction, bool defaultValue)
        {
            mName = name;
            mValueType = PropertyType.Bool;
            mBoolDefault = defaultValue;
            InstallBooleanHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, NgTryFunc<TItem, bool> tryGetFunc, bool defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        {
        }
        public PropertyHandler(string name, Action<TItem, bool> setAction, bool defaultValue)
            : this(name, (NgTryFunc<TItem, bool>)null, setAction, defaultValue)
        {
        }
        public PropertyHandler(string name, Func<TItem, bool> getFunc, Action<TItem, bool> setAction, bool defaultValue)
            : this(name, (NgTryFunc<TItem, bool>)null, null, defaultValue)
        {
            // Wraps the plain getter so it always counts as found.
            NgTryFunc<TItem, bool> tryGetFunc = delegate(TItem item, out bool result)
            {
                result = getFunc(item);
                return true;
            };
            InstallBooleanHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, Func<TItem, bool> getFunc, bool defaultValue)
            : this(name, getFunc, null, defaultValue)
        {
        }
        protected void InstallBooleanHandlers(NgTryFunc<TItem, bool> tryGetFunc, Action<TItem, bool> setAction)
        {
            mBoolTryGetFunc = tryGetFunc;
            mBoolSetAction = setAction;
        }

        /// <summary>
        /// String kind; unlike the other kinds, its value needs no formatting or parsing in
        /// TryGetValue or SetValue.
        /// </summary>
        public PropertyHandler(string name, NgTryFunc<TItem, string> tryGetFunc, Action<TItem, string> setAction, string defaultValue)
        {
            mName = name;
            mValueType = PropertyType.String;
            mStringDefault = defaultValue;
            InstallStringHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, NgTryFunc<TItem, string> tryGetFunc, string defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        {
        }
        public PropertyHandler(string name, Action<TItem, string> setAction, string defaultValue)
            : this(name, (NgTryFunc<TItem, string>)null, setAction, defaultValue)
        {
        }
        public PropertyHandler(string name, Func<TItem, string> getFunc, Action<TItem, string> setAction, string defaultValue)
            : this(name, (NgTryFunc<TItem, string>)null, null, defaultValue)
        {
            // Always reports found, so even a null string from getFunc is returned as is rather
            // than replaced by mStringDefault.
            NgTryFunc<TItem, string> tryGetFunc = delegate(TItem item, out string result)
            {
                result = getFunc(item);
                return true;
            };
            InstallStringHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, Func<TItem, string> getFunc, string defaultValue)
            : this(name, getFunc, null, defaultValue)
        {
        }
        protected void InstallStringHandlers(NgTryFunc<TItem, string> tryGetFunc, Action<TItem, string> setAction)
        {
            mStringTryGetFunc = tryGetFunc;
            mStringSetAction = setAction;
        }

        /// <summary>
        /// DateTime kind; without this constructor the default would remain DateTime.MinValue.
        /// </summary>
        public PropertyHandler(string name, NgTryFunc<TItem, DateTime> tryGetFunc, Action<TItem, DateTime> setAction, DateTime defaultValue)
        {
            mName = name;
            mValueType = PropertyType.DateTime;
            mDateTimeDefault = defaultValue;
            InstallDateTimeHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, NgTryFunc<TItem, DateTime> tryGetFunc, DateTime defaultValue)
            : this(name, tryGetFunc, null, defaultValue)
        {
        }
        public PropertyHandler(string name, Action<TItem, DateTime> setAction, DateTime defaultValue)
            : this(name, (NgTryFunc<TItem, DateTime>)null, setAction, defaultValue)
        {
        }
        public PropertyHandler(string name, Func<TItem, DateTime> getFunc, Action<TItem, DateTime> setAction, DateTime defaultValue)
            : this(name, (NgTryFunc<TItem, DateTime>)null, null, defaultValue)
        {
            // Wraps the plain getter so it always counts as found.
            NgTryFunc<TItem, DateTime> tryGetFunc = delegate(TItem item, out DateTime result)
            {
                result = getFunc(item);
                return true;
            };
            InstallDateTimeHandlers(tryGetFunc, setAction);
        }
        public PropertyHandler(string name, Func<TItem, DateTime> getFunc, DateTime defaultValue)
            : this(name, getFunc, null, defaultValue)
        {
        }
        /// <summary>
        /// Replaces both DateTime delegates; like the other Install methods, it is the hook
        /// DictionaryPropertyHandler uses.
        /// </summary>
        protected void InstallDateTimeHandlers(NgTryFunc<TItem, DateTime> tryGetFunc, Action<TItem, DateTime> setAction)
        {
            mDateTimeTryGetFunc = tryGetFunc;
            mDateTimeSetAction = setAction;
        }

        #endregion

        /// <summary>
        /// Produces the text written when saving; it returns false when the getter found no value,
        /// yet stringValue still holds the default's text, so a caller can write either one.
        /// Numbers and dates are formatted with the current culture, so a double default of 2.5
        /// becomes "2.5" under en-US but "2,5" under de-DE.
        /// </summary>
        public bool TryGetValue(TItem item, out string stringValue)
        {
            stringValue = "";
            bool result = true;
            switch (mValueType)
            {
                case PropertyType.Double:
                    double d;
                    // Calls the getter for this kind; for a handler built with only a setter, that
                    // getter is null and the call throws NullReferenceException.
                    bool dExists = mDoubleTryGetFunc(item, out d);
                    if (!dExists)
                    {
                        d = mDoubleDefault;
                        result = false;
                    }
                    stringValue = d.ToString();
                    break;
                case PropertyType.Int:
                    int i;
                    bool exists = mIntTryGetFunc(item, out i);
                    if (!exists)
                    {
                        i = mIntDefault;
                        result = false;
                    }
                    stringValue = i.ToString();
                    break;
                case PropertyType.Bool:
                    bool b;
                    bool bExists = mBoolTryGetFunc(item, out b);
                    if (!bExists)
                    {
                        b = mBoolDefault;
                        result = false;
                    }
                    // bool.ToString gives "True" or "False", which bool.Parse in SetValue reads
                    // back.
                    stringValue = b.ToString();
                    break;
                case PropertyType.String:
                    // The out value goes straight into stringValue, and it is overwritten with the
                    // default only when the getter reports no value.
                    bool sExists = mStringTryGetFunc(item, out stringValue);
                    if (!sExists)
                    {
                        stringValue = mStringDefault;
                        result = false;
                    }
                    break;
                case PropertyType.DateTime:
                    DateTime dt;
                    bool dtExists = mDateTimeTryGetFunc(item, out dt);
                    if (!dtExists)
                    {
                        dt = mDateTimeDefault;
                        result = false;
                    }
                    // DateTime.ToString with no format uses the current culture's general pattern,
                    // which omits fractions of a second.
                    stringValue = dt.ToString();
                    break;
            }
            return result;
        }
        /// <summary>
        /// Same fallback and return rule as TryGetValue, but keeps the value unformatted and boxed
        /// as its own type; for example, an int property yields a boxed int.
        /// </summary>
        public bool TryGetRawValue(TItem item, out object value)
        {
            value = null;
            bool result = true;
            switch (mValueType)
            {
                case PropertyType.Double:
                    double d;
                    bool dExists = mDoubleTryGetFunc(item, out d);
                    if (!dExists)
                    {
                        d = mDoubleDefault;
                        result = false;
                    }
                    value = d;
                    break;
                case PropertyType.Int:
                    int i;
                    bool iExists = mIntTryGetFunc(item, out i);
                    if (!iExists)
                    {
                        i = mIntDefault;
                        result = false;
                    }
                    value = i;
                    break;
                case PropertyType.Bool:
                    bool b;
                    bool bExists = mBoolTryGetFunc(item, out b);
                    if (!bExists)
                    {
                        b = mBoolDefault;
                        result = false;
                    }
                    value = b;
                    break;
                case PropertyType.String:
                    string s;
                    bool sExists = mStringTryGetFunc(item, out s);
                    if (!sExists)
                    {
                        s = mStringDefault;
                        result = false;
                    }
                    value = s;
                    break;
                case PropertyType.DateTime:
                    DateTime dt;
                    bool dtExists = mDateTimeTryGetFunc(item, out dt);
                    if (!dtExists)
                    {
                        dt = mDateTimeDefault;
                        result = false;
                    }
                    value = dt;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Parses with the current culture, matching how TryGetValue formats; text that does not
        /// parse throws FormatException, out-of-range numbers throw OverflowException, and null
        /// throws ArgumentNullException for every kind except string.
        /// </summary>
        public void SetValue(TItem item, string value)
        {
            switch (mValueType)
            {
                case PropertyType.Double:
                    double d = Double.Parse(value);
                    // For a handler built with only a getter, the setter is null and this call
                    // throws NullReferenceException.
                    mDoubleSetAction(item, d);
                    break;
                case PropertyType.Int:
                    int i = Int32.Parse(value);
                    mIntSetAction(item, i);
                    break;
                case PropertyType.Bool:
                    bool b = bool.Parse(value);
                    mBoolSetAction(item, b);
                    break;
                case PropertyType.String:
                    mStringSetAction(item, value);
                    break;
                case PropertyType.DateTime:
                    DateTime dt = DateTime.Parse(value);
                    mDateTimeSetAction(item, dt);
                    break;
            }
        }
        /// <summary>
        /// Unboxing needs the exact boxed type, so a boxed float for the double kind, for example,
        /// throws InvalidCastException.
        /// </summary>
        public void SetRawValue(TItem item, object value)
        {
            switch (mValueType)
            {
                case PropertyType.Double:
                    double d = (double)value;
                    mDoubleSetAction(item, d);
                    break;
                case PropertyType.Int:
                    // The int kind accepts a boxed int or a boxed double and rounds it with Math.Round's default
                    // to-even rule, so 2.5 becomes 2 and 3.5 becomes 4; Convert.ToInt32 then
                    // throws OverflowException outside the int range.
                    double d2 = value is int ? (int)value : (double)value;
                    int i = Convert.ToInt32(Math.Round(d2, 0));
                    mIntSetAction(item, i);
                    break;
                case PropertyType.Bool:
                    bool b = (bool)value;
                    mBoolSetAction(item, b);
                    break;
                case PropertyType.String:
                    string s = (string)value;
                    mStringSetAction(item, s);
                    break;
                case PropertyType.DateTime:
                    DateTime dt = (DateTime)value;
                    mDateTimeSetAction(item, dt);
                    break;
            }
        }
        /// <summary>
        /// Writes this kind's default through the setter, so it needs a non-null setter just like
        /// SetValue.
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

        /// <summary>
        /// Set once by the constructor; mValueType alone decides which delegate pair every read and
        /// write uses.
        /// </summary>
        readonly string mName;
        readonly PropertyType mValueType;

        /// <summary>
        /// Not readonly, because the Install methods reassign them after base construction; only
        /// the pair matching mValueType is used.
        /// </summary>
        NgTryFunc<TItem, double> mDoubleTryGetFunc;
        NgTryFunc<TItem, int> mIntTryGetFunc;
        NgTryFunc<TItem, bool> mBoolTryGetFunc;
        NgTryFunc<TItem, string> mStringTryGetFunc;
        NgTryFunc<TItem, DateTime> mDateTimeTryGetFunc;

        Action<TItem, double> mDoubleSetAction;
        Action<TItem, int> mIntSetAction;
        Action<TItem, bool> mBoolSetAction;
        Action<TItem, string> mStringSetAction;
        Action<TItem, DateTime> mDateTimeSetAction;
    }

}
