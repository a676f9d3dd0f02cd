using System;
using System.Runtime.Serialization;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization
{
    /// <summary>
    /// The exception that is thrown when an attribute is loaded by a <see cref="VertexPropertyHandler"/> 
    /// or <see cref="EdgePropertyHandler"/> is in an invalid format.
    /// </summary>
    [Serializable]
    public class PropertyHandlerException : NgException
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyHandlerException"/> class.
        /// </summary>
        public PropertyHandlerException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyHandlerException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public PropertyHandlerException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyHandlerException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The inner exception.</param>
        public PropertyHandlerException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyHandlerException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected PropertyHandlerException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }

        #endregion

    }
}
