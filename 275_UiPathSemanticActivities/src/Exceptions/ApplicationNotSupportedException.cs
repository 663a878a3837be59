/*
 * Semantic activity exception that carries only a caller-supplied message, with no extra data.
 */
namespace UiPath.Semantic.Activities.Exceptions
{
    internal class ApplicationNotSupportedException : SemaException
    {
        public ApplicationNotSupportedException(string message)
            : base(message)
        {
        }
    }
}
