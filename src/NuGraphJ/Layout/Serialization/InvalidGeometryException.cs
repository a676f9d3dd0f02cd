/*
 * Exception derived from NgException, built with no arguments, a message, or a message plus inner
 * cause, and rebuildable from serialized data.
 */
using System;

namespace i2.Notebook.NuGraphJ.Layout.Serialization
{
    [Serializable]
    public class InvalidGeometryException : NgException
    {
        public InvalidGeometryException()
        { }
        public InvalidGeometryException(String message)
            : base(message)
        { }
        public InvalidGeometryException(String message, Exception inner)
            : base(message, inner)
        { }
        /// <summary>
        /// Deserialization constructor; passes info and context straight to NgException's.
        /// </summary>
        protected InvalidGeometryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {}
    }
}
