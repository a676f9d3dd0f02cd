/*
 * Defines the library's base exception. Each constructor passes its message and inner exception
 * straight to System.Exception.
 */
using System;

namespace i2.Notebook.NuGraphJ
{
	[Serializable()]
	public class NgException : System.Exception
	{
		public NgException()
		{
		}
		public NgException (string message) : base(message)
		{
		}
		public NgException (string message, System.Exception inner) : base(message, inner)
		{
		}
		/// <summary>
		/// Rebuilds the exception from serialized state. Derived types call this constructor.
		/// </summary>
		protected NgException (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
