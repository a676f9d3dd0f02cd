using System;
using System.Runtime.Serialization;

namespace i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf 
{
	/// <summary>
	/// The exception that is thrown when the format of a NuGraph graph file
	/// is not specified correctly.
	/// </summary>
	[Serializable()]
	public class SgfFileFormatException : NgException 
	{
	   #region Constructors ===============================

		/// <summary>
		/// Initializes a new instance of <c>SgfFileFormatException</c>.
		/// </summary>
		public SgfFileFormatException() : base() 
		{
		}
	
		/// <summary>
		/// Initalizes a new instance of <c>SgfFileFormatException</c> with a specified 
		/// message but no inner exception.
		/// </summary>
		/// <param name="message">Specifies the detail message.</param>
		public SgfFileFormatException(string message) : base(message) 
		{
		}

		/// <summary>
		/// Constructs an instance of <c>SgfFileFormatException</c> with
		/// specified detail message and inner exception.
		/// </summary>
		/// <param name="message">Specifies the detail message.</param>
		/// <param name="inner">Specifies the inner exception.</param>
		public SgfFileFormatException(string message, Exception inner) : base(message, inner) 
		{
		}

		/// <summary>
		/// This constructor is used by the runtime to handle shared exceptions.
		/// It should not need to be called by client routines.
		/// </summary>
		/// <param name="info">Used to build a <c>System.Exception</c> during deserialization.</param>
		/// <param name="context">Used to built a <c>System.Exception</c> during deserialization.</param>
		protected SgfFileFormatException(SerializationInfo info, StreamingContext context) : base(info, context) 
		{
		}
   #endregion
	}
}
