/*
 * Holds one named, typed attribute as an immutable name, declared type, text value and tag. Its
 * typed accessors parse the stored text each time they are called. SgfDeserializer matches
 * handlers against an attribute's Name and Type to decide which handler reads each field.
 */
namespace i2.Notebook.NuGraph.Serialization.Sgf
{
    public class SgfAttribute
    {
        private readonly string mName;
        private readonly SgfAttributeType mType;
        private readonly string mValue;
        private readonly string mTag;


        public string Name
        {
            get { return mName; }
        }


        public SgfAttributeType Type
        {
            get { return mType; }
        }


        public string Value
        {
            get { return mValue; }
        }


        public string Tag
        {
            get { return mTag; }
        }


        /// <summary>
        /// This overload stores an empty value, so the int, double and bool accessors return false
        /// for it.
        /// </summary>
        public SgfAttribute(string name, SgfAttributeType type, string tag) :
            this(name, type, "", tag)
        { }


        public SgfAttribute(string name, SgfAttributeType type, string value, string tag)
        {
            mName = name;
            mType = type;
            mValue = value;
            mTag = tag;
        }


        /// <summary>
        /// The value is parsed with the current culture. On failure the accessor returns false and
        /// sets value to 0.
        /// </summary>
        public bool TryGetValue(out int value)
        {
            return int.TryParse(mValue, out value);
        }


        public bool TryGetValue(out double value)
        {
            return double.TryParse(mValue, out value);
        }


        public bool TryGetValue(out bool value)
        {
            return bool.TryParse(mValue, out value);
        }


        /// <summary>
        /// This accessor always succeeds and hands back the stored text as it is.
        /// </summary>
        public bool TryGetValue(out string value)
        {
            value = mValue;
            return true;
        }
    }
}
