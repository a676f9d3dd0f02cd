/*
 * Reports invalid social network analysis settings as an NgException subtype, passing each
 * constructor's arguments straight to the base.
 */
using System;
using System.Runtime.Serialization;

namespace i2.Notebook.NuGraphJ.Sna.Controllers
{
    [Serializable]
    public class SnaSettingsException : NgException
    {
        #region Constructors

        public SnaSettingsException()
        {
        }

        public SnaSettingsException(string message) : base(message)
        {
        }

        public SnaSettingsException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// The serializer calls this; the base restores all state, so any field added here would
        /// also need saving and restoring.
        /// </summary>
        protected SnaSettingsException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion
    }
}
