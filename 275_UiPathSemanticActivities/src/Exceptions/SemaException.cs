/*
 * Common base for the semantic activity exceptions, taking a message and optionally the exception
 * that caused it.
 */
namespace UiPath.Semantic.Activities.Exceptions
{
    internal class SemaException : Exception
    {
        public SemaException(string message)
            : base(message)
        {
        }

        public SemaException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
