using System;
using System.Runtime.Serialization;
using i2.Notebook.NuGraph.Exceptions;

namespace i2.Notebook.NuGraph.Serialization
{
    /// <summary>
    /// Serialization exception.
    /// </summary>
    [Serializable]
    public class PropertyHandlerException : NuGraphException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:i2.Notebook.NuGraph.Serialization.PropertyHandlerException"/> class.
        /// </summary>
        public PropertyHandlerException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:i2.Notebook.NuGraph.Serialization.PropertyHandlerException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public PropertyHandlerException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:i2.Notebook.NuGraph.Serialization.PropertyHandlerException"/> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the innerException parameter is not a null reference,
        /// the current exception is raised in a catch block that handles the inner exception.</param>
        public PropertyHandlerException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:i2.Notebook.NuGraph.Serialization.PropertyHandlerException"/> class.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        protected PropertyHandlerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
