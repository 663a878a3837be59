/*
 * Declares the required -f/--files option, whose value the parser splits on
 * Constants.PathSeparator into separate paths.
 */
using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Shared.CLI.Interfaces
{
    public interface IFilesArgument
    {
        [global::CommandLine.Option('f', "files", Required = true, HelpText = "Semicolon separated paths relative to the working directory",
            Separator = Constants.PathSeparator)]
        IEnumerable<string> Files { get; set; }
    }
}
