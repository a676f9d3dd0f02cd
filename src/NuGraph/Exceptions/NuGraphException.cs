/*
 * Defines a family of graph errors under one abstract base, so a caller can catch them all with a
 * single catch of NuGraphException or catch one kind alone. No subclass adds fields; each only
 * passes its message, inner exception or serialization data down the base chain to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace i2.Notebook.NuGraph.Exceptions
{
	/// <summary>
	/// SerializableAttribute is not inherited, so every subclass below repeats it along with its
	/// own protected (SerializationInfo, StreamingContext) constructor.
	/// </summary>
	[Serializable]
	public abstract class NuGraphException : Exception
	{
		/// <summary>
		/// Abstract with only protected constructors, so a throw must use one of the concrete
		/// subclasses.
		/// </summary>
		protected NuGraphException()
		{
		}

		protected NuGraphException(string message)
			: base(message)
		{
		}

		protected NuGraphException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected NuGraphException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class EdgeNotFoundException : NuGraphException
	{
		public EdgeNotFoundException()
			: base()
		{
		}

		public EdgeNotFoundException(string message)
			: base(message)
		{
		}

		public EdgeNotFoundException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Called during deserialization; it restores the message and inner exception through the
		/// base constructors.
		/// </summary>
		protected EdgeNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class HybridGraphException : NuGraphException
	{
		public HybridGraphException()
			: base()
		{
		}

		public HybridGraphException(string message)
			: base(message)
		{
		}

		public HybridGraphException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected HybridGraphException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class InvalidEdgeException : NuGraphException
	{
		public InvalidEdgeException()
			: base()
		{
		}

		public InvalidEdgeException(string message)
			: base(message)
		{
		}

		public InvalidEdgeException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected InvalidEdgeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class InvalidGraphTypeException : NuGraphException
	{
		public InvalidGraphTypeException()
			: base()
		{
		}

		public InvalidGraphTypeException(string message)
			: base(message)
		{
		}

		public InvalidGraphTypeException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected InvalidGraphTypeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class InvalidVertexException : NuGraphException
	{
		public InvalidVertexException()
			: base()
		{
		}

		public InvalidVertexException(string message)
			: base(message)
		{
		}

		public InvalidVertexException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected InvalidVertexException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class NotImplementedException : NuGraphException
	{
		public NotImplementedException()
			: base()
		{
		}

		public NotImplementedException(string message)
			: base(message)
		{
		}

		public NotImplementedException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected NotImplementedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class ParallelEdgeNotAllowedException : NuGraphException
	{
		public ParallelEdgeNotAllowedException()
			: base()
		{
		}

		public ParallelEdgeNotAllowedException(string message)
			: base(message)
		{
		}

		public ParallelEdgeNotAllowedException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected ParallelEdgeNotAllowedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class SelfLoopsNotAllowedException : NuGraphException
	{
		public SelfLoopsNotAllowedException()
			: base()
		{
		}

		public SelfLoopsNotAllowedException(string message)
			: base(message)
		{
		}

		public SelfLoopsNotAllowedException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected SelfLoopsNotAllowedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	[Serializable]
	public class VertexNotFoundException : NuGraphException
	{
		public VertexNotFoundException()
			: base()
		{
		}

		public VertexNotFoundException(string message)
			: base(message)
		{
		}

		public VertexNotFoundException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected VertexNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
