/*
 * Defines a retryable session exception for an unreachable network. It reports its own message as
 * the give-up detail and exposes the Windows system message for that error code.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace UiPath.Session;

internal class NetworkUnreachableException : SessionRetryException
{
    private const int ErrorNetworkUnreachable = 1231;

    public override string GiveUpDetail => Message;

    public NetworkUnreachableException()
    {
    }

    public NetworkUnreachableException(string message) : base(message)
    {
    }

    public NetworkUnreachableException(string message, Exception innerException) : base(message, innerException)
    {
    }

    protected NetworkUnreachableException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Built once, when the type initializes, by letting Win32Exception look up the system message
    /// text for the error code.
    /// </summary>
    internal static string Win32Message { get; } =
        new Win32Exception(ErrorNetworkUnreachable).Message;
}
