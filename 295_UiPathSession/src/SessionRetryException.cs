using System.Runtime.Serialization;

namespace UiPath.Session;

/// <summary>
/// A failure of a session step that is worth trying again; GiveUpDetail says what is reported once
/// the retries stop.
/// </summary>
internal abstract class SessionRetryException : Exception
{
    public abstract string GiveUpDetail { get; }

    protected SessionRetryException()
    {
    }

    protected SessionRetryException(string message) : base(message)
    {
    }

    protected SessionRetryException(string message, Exception innerException) : base(message, innerException)
    {
    }

    protected SessionRetryException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
