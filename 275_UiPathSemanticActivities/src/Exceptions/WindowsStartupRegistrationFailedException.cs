/*
 * Carries an empty message and no data; its type alone tells what failed.
 */
namespace UiPath.Semantic.Activities.Exceptions
{
    internal class WindowsStartupRegistrationFailedException : SemaException
    {
        public WindowsStartupRegistrationFailedException()
            : base(string.Empty)
        {
        }
    }
}
