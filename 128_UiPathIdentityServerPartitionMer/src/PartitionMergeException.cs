/*
 * Exception type for partition merge failures, offering the standard constructors including an
 * inner exception and legacy binary serialization support.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace UiPath.IdentityServer.PartitionMerge;

[Serializable]
[ExcludeFromCodeCoverage]
public class PartitionMergeException : Exception
{
    /// <summary>
    /// Serialization constructor; it is protected so only the runtime and subclasses use it.
    /// </summary>
    protected PartitionMergeException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }

    public PartitionMergeException()
    {
    }

    public PartitionMergeException(string errorMsg) : base(errorMsg)
    {
    }

    public PartitionMergeException(string errorMsg, Exception ex) : base(errorMsg, ex)
    {
    }
}
