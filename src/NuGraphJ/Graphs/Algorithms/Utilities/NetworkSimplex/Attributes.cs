/*
 * Wraps a value with a tag saying how to read it. It is the payload type that graphs, nodes, edges
 * and list elements in this package carry. Both fields are set once in the constructor and are
 * exposed read-only, and make_attr only forwards to that constructor.
 */
using System;

namespace i2.Notebook.NuGraphJ.Graphs.Algorithms.Utilities.NetworkSimplex
{
    /// <summary>
    /// Attribute structure.
    /// <para>When reading attributes elsewhere in this package you should use
    /// <pre>
    ///    switch (attrs.type) {
    ///    case ATTR_INTEGER:
    ///       intigerAttribute = (Integer)attrs.value;
    ///       break;
    ///    case ATTR_DATA:
    ///       dataAttribute = (int[])attrs.value;
    ///       break;
    ///    }
    /// </pre></para>
    /// <para>and to set attributes it will hopefully be sufficient to use
    /// <pre>attrs = Attributes.make_attr(ATTR_INTEGER, new Integer(3));
    /// </pre></para>
    /// </summary>

    class Attributes
    {
        public enum Type
        {
            ATTR_INTEGER,
            ATTR_DATA
        }

        private readonly Type _type;
        private readonly Object _value;

        /// <summary>
        /// makes an attribute
        /// </summary>
        /// <param name="attr_type">Attributes.ATTR_INTEGER, ATTR_DATA"></param>
        /// <param name="attr_value">Integer, int[], double[]</param>
        public static Attributes make_attr(Type attr_type, Object attr_value)
        {
            return new Attributes(attr_type, attr_value);
        }

        public Type type
        {
            get { return _type; }
        }

        public Object value
        {
            get { return _value; }
        }

        public Attributes(Type attr_type, Object attr_value)
        {
            if (attr_type == Type.ATTR_INTEGER)
            {
                // Only the integer tag is checked: the value must be a boxed int, and null also
                // fails the test, so either throws InvalidCastException. ATTR_DATA accepts any
                // object, including null.
                if (!((attr_value) is int))
                {
                    throw new InvalidCastException();
                }
            }
            _type = attr_type;
            _value = attr_value;
        }
    }
}
