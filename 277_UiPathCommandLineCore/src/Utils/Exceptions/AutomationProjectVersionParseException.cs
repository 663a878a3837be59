/*
 * Exception with no data beyond Exception itself. Its three constructors forward an optional
 * message and inner exception to the base class, so catch sites can only tell it apart by its
 * type.
 */
namespace UiPath.CommandLine.Core.Utils.Exceptions
{
    public class AutomationProjectVersionParseException : Exception
    {
        public AutomationProjectVersionParseException()
        {
        }

        public AutomationProjectVersionParseException(string message)
            : base(message)
        {
        }

        public AutomationProjectVersionParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
