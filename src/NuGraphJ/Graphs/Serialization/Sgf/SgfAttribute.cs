/*
 * Holds one named, typed attribute whose value is kept as text and parsed only when a typed getter
 * is called. All fields are set in the constructor and only read afterwards.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf
{
    public class SgfAttribute
    {
        private string mName;
        private SgfAttributeType mType;
        private string mValue;
        private string mTag;

        public string Name
        {
            get { return this.mName; }
        }

        public SgfAttributeType Type
        {
            get { return this.mType; }
        }

        public string Value
        {
            get { return this.mValue; }
        }

        public string Tag
        {
            get { return this.mTag; }
        }

        /// <summary>
        /// A third string argument binds to this overload as the tag, because C# prefers the
        /// candidate that needs no default values. So new SgfAttribute("w", t, "5") gives Tag "5"
        /// and an empty Value.
        /// </summary>
        public SgfAttribute(string name, SgfAttributeType type, string tag = "")
            : this(name, type, "", tag)
        {
        }

        public SgfAttribute(string name, SgfAttributeType type, string value, string tag = "")
        {
            this.mName = name;
            this.mType = type;
            this.mValue = value;
            this.mTag = tag;
        }

        public bool TryGetIntValue(out int value)
        {
            // Int and double parsing use the current culture. The empty value from the short
            // constructor makes both return false.
            return int.TryParse(this.mValue, out value);
        }

        public bool TryGetDoubleValue(out double value)
        {
            return double.TryParse(this.mValue, out value);
        }

        public bool TryGetBoolValue(out bool value)
        {
            // Only true or false, in any letter case, parse.
            return bool.TryParse(this.mValue, out value);
        }

        public bool TryGetStringValue(out string value)
        {
            value = this.mValue;
            return true;
        }
    }
}
