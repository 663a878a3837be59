/*
 * Reports whether an operation context asks for synchronous execution, treating a null context as
 * not synchronous.
 */
namespace UiPath.Studio.SourceControl.Shared
{
    public static class SourceControlOperationContextExtensions
    {
        public static bool IsSync(this SourceControlOperationContext context) => context?.RunSynchronously == true;
    }
}
