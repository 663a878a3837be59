using CommandLine;

namespace UiPath.Studio.App.CommandLine
{
    public static class CommandLineHelper
    {
        /// <summary>
        /// The command line that runs the verb of the group: the group, then the verb's options as the
        /// command-line parser writes them.
        /// </summary>
        public static string FormatCommandLine<T>(string group, T verbArgs)
            => $"{group} {Parser.Default.FormatCommandLine(verbArgs)}".Trim();
    }
}
