/*
 * The graph errors. Each passes its message, inner exception or serialization data down to
 * NgException.
 */
using System;
using System.Runtime.Serialization;

namespace i2.Notebook.NuGraphJ.Graphs.Exceptions
{
	/// <summary>
	/// Derives straight from NgException and, like each class below, declares no fields, so the
	/// base class's serialized data is all there is to save and no GetObjectData override is
	/// needed.
	/// </summary>
	[Serializable]
	public class VertexNotFoundException : NgException
	{
		public VertexNotFoundException()
		{
		}
		public VertexNotFoundException(string message) : base(message)
		{
		}
		public VertexNotFoundException(string message, Exception inner) : base(message, inner)
		{
		}
		/// <summary>
		/// The runtime calls this constructor when rebuilding the exception from serialized data;
		/// the Serializable attribute is not inherited, so a subclass needs its own attribute and a
		/// constructor of this form.
		/// </summary>
		protected VertexNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	/// <summary>
	/// Not sealed, so each of these types can be subclassed for a narrower error.
	/// </summary>
	[Serializable]
	public class HybridGraphException : NgException
	{
		public HybridGraphException()
		{
		}
		public HybridGraphException(string message) : base(message)
		{
		}
		public HybridGraphException(string message, Exception inner) : base(message, inner)
		{
		}
		protected HybridGraphException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	[Serializable]
	public class ParallelEdgeNotAllowedException : NgException
	{
		public ParallelEdgeNotAllowedException()
		{
		}
		public ParallelEdgeNotAllowedException(string message) : base(message)
		{
		}
		public ParallelEdgeNotAllowedException(string message, Exception inner) : base(message, inner)
		{
		}
		protected ParallelEdgeNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	[Serializable]
	public class SelfLoopsNotAllowedException : NgException
	{
		public SelfLoopsNotAllowedException()
		{
		}
		public SelfLoopsNotAllowedException(string message) : base(message)
		{
		}
		public SelfLoopsNotAllowedException(string message, Exception inner) : base(message, inner)
		{
		}
		protected SelfLoopsNotAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	/// <summary>
	/// TopologicalSortAlgorithm throws this from its back-edge observer when depth-first search
	/// finds a directed cycle; the exception leaves the search's Compute after the observers are
	/// detached in a finally block.
	/// </summary>
	[Serializable]
	public class InvalidGraphTypeException : NgException
	{
		public InvalidGraphTypeException()
		{
		}
		/// <summary>
		/// The constructor the cycle error uses, passing its text here.
		/// </summary>
		public InvalidGraphTypeException(string message) : base(message)
		{
		}
		public InvalidGraphTypeException(string message, Exception inner) : base(message, inner)
		{
		}
		protected InvalidGraphTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	/// <summary>
	/// Apart from its name, the same in shape as the classes above, so catch handlers can tell
	/// these errors apart only by type.
	/// </summary>
	[Serializable]
	public class InvalidVertexException : NgException
	{
		public InvalidVertexException()
		{
		}
		public InvalidVertexException(string message) : base(message)
		{
		}
		public InvalidVertexException(string message, Exception inner) : base(message, inner)
		{
		}
		protected InvalidVertexException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	/// <summary>
	/// Handlers that catch NgException also catch every exception in this file, since each derives
	/// from it directly.
	/// </summary>
	[Serializable]
	public class InvalidEdgeException : NgException
	{
		public InvalidEdgeException()
		{
		}
		public InvalidEdgeException(string message) : base(message)
		{
		}
		public InvalidEdgeException(string message, Exception inner) : base(message, inner)
		{
		}
		protected InvalidEdgeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
