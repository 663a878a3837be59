/*
 * Declares the optional -d/--directory command-line option; its help text says an omitted value
 * means the current directory.
 */
using CommandLine;

namespace UiPath.Studio.SourceControl.Shared.CLI.Interfaces
{
    public interface IWorkingDirectoryArgument
    {
        [Option('d', "directory", Required = false, HelpText = "Working directory. Defaults to the current environment directory if not specified.")]
        string WorkingDirectory { get; set; }
    }
}
