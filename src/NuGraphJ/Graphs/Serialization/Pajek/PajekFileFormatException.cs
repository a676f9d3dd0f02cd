using System;
using System.Runtime.Serialization;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Pajek
{
    /// <summary>
    /// The exception that is thrown when a file being read by a readed don't match in format. 
    /// Also used when a property for a file can't be read or is not in the correct format.
    /// </summary>
    [Serializable]
    public class PajekFileFormatException : NgException
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PajekFileFormatException"/> class.
        /// </summary>
        public PajekFileFormatException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PajekFileFormatException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public PajekFileFormatException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PajekFileFormatException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The inner exception.</param>
        public PajekFileFormatException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="PajekFileFormatException"/> class.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected PajekFileFormatException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }

        #endregion
    }
}
