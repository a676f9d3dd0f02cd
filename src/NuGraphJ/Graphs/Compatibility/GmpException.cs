/*
 * Narrows NgException for compatibility-layer errors, so handlers that catch NgException also
 * catch these.
 */
using System;

namespace i2.Notebook.NuGraphJ.Graphs.Compatibility
{
	[Serializable()]
	public class GmpException : NgException
	{
		public GmpException() 
		{
		}
		public GmpException(string message) : base(message)
		{
		}
		public GmpException(string message, System.Exception inner) : base(message, inner)
		{
		}
		/// <summary>
		/// This constructor is public, while the base's is protected. It only forwards the
		/// serialized state.
		/// </summary>
		public GmpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) 
		{
		}
	}
}
