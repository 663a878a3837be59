/*
 * Declares an optional -f/--files command-line option; its semicolon-separated values bind to
 * Files as separate strings.
 */
using System.Collections.Generic;
using CommandLine;

namespace UiPath.Studio.SourceControl.Shared.CLI.Interfaces
{
    public interface IOptionalFilesArgument
    {
        [Option('f', "files", Required = false, HelpText = "Semicolon separated paths relative to the working directory", Separator = ';')]
        IEnumerable<string> Files { get; set; }
    }
}
