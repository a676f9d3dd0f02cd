/*
 * Carries a failing routine's name and status code as an exception. Only the name-and-code
 * constructor sets both fields, and Message checks the name field to choose between its own text
 * and the base message.
 */
using System;
using System.Runtime.Serialization;

namespace i2.Notebook.NuGraphJ.Numerics.Netlib.Arpack
{
	[Serializable]
	public class ARException : Exception
	{
		#region Fields
		/// <summary>
		/// Stays null under every constructor except the name-and-code one, which is what Message
		/// tests.
		/// </summary>
		private string mProcName;
		private int mInfoCode;
		#endregion

		#region Constructors
		/// <summary>
		/// Also builds the base message as name, colon, code, so "f" and 3 give "f:3".
		/// </summary>
		public ARException(string procName, int infoCode)
			: base(procName + ":" + infoCode.ToString())
		{
			mProcName = procName;
			mInfoCode = infoCode;
		}

		/// <summary>
		/// Create a new  <code>ARException</code> instance.
		/// </summary>
		public ARException()
		{
		}

		/// <summary>
		/// Create a new <code>ARException</code> instance
		/// with the given message string.
		/// </summary>
		/// <param name="name">a <code>String</code> value</param>
		public ARException(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Create a new <code>ARException</code> instance with the
		/// given message string and Exception instance.
		/// </summary>
		/// <param name="name">a <code>String</code> value</param>
		/// <param name="ex">an <code>Exception</code> value</param>
		public ARException(string name, Exception ex)
			: base(name, ex)
		{
		}

		/// <summary>
		/// Create a new <code>ARException</code> instance with serialized data
		/// and streaming context
		/// </summary>
		/// <param name="info">a <code>SerializationInfo</code> value</param>
		/// <param name="ctx">a <code>StreamingContext</code> value</param>
		protected ARException(SerializationInfo info, StreamingContext ctx)
			: base(info, ctx)
		{
		}
		#endregion Constructors

		#region Properties / Indexers
		public override string Message
		{
			get
			{
				// A null name means another constructor ran, so its plain message is returned
				// unchanged.
				if (mProcName == null)
					return base.Message;
				// For "f" and 3 this gives "Arpack::f returned info = 3".
				return string.Format("Arpack::{0} returned info = {1}", mProcName, mInfoCode);
			}
		}
		#endregion Properties / Indexers
	}
}
