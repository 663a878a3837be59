/*
 * An exception type for Word operations, with the standard constructors, including the
 * serialization one, all passing straight to Exception.
 */
using System.Runtime.Serialization;

namespace UiPath.Word;

[Serializable]
public class WordException : Exception
{
    public WordException()
    {
    }

    public WordException(string message)
        : base(message)
    {
    }

    public WordException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    protected WordException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
