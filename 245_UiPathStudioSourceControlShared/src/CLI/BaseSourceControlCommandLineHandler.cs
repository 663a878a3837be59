/*
 * Command-line handler base that, after the base argument update, fills an empty working directory
 * from the execution context's "Directory" value, so a command can reuse the directory an earlier
 * command stored there.
 */
using UiPath.Studio.App.CommandLine;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Shared.CLI.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.CLI
{
    public abstract class BaseSourceControlCommandLineHandler<T> : BaseCommandLineHandler<T>
    {
        protected override void UpdateArguments(T args, ICommandLineExecutionContext executionContext)
        {
            base.UpdateArguments(args, executionContext);

            // An explicitly given directory is never overwritten, and a null context or missing
            // key leaves it empty.
            if (args is IWorkingDirectoryArgument argument
                && string.IsNullOrEmpty(argument.WorkingDirectory)
                && executionContext != null
                && executionContext.TryGetValue("Directory", out string directory))
            {
                argument.WorkingDirectory = directory;
            }
        }
    }
}
