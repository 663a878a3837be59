/*
 * Serializable exception derived from DesignViewModelException, with the usual message,
 * inner-exception and serialization constructors, each forwarding to the base.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace System.Activities.DesignViewModels;

[ExcludeFromCodeCoverage]
[Serializable]
public class EndlessLoopException : DesignViewModelException
{
	public EndlessLoopException()
	{
	}

	protected EndlessLoopException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}

	public EndlessLoopException(string message) : base(message)
	{
	}

	public EndlessLoopException(string message, Exception innerException) : base(message, innerException)
	{
	}
}
