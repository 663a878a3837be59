/*
 * Options for commands that act on one project.json file or a folder of them. The path is the
 * first positional value, and the authentication properties come unbound from
 * BaseAuthenticatedOptions.
 */
using CommandLine;

namespace UiPath.CommandLine.Core.Arguments
{
    public class ProjectSpecificOptions : BaseAuthenticatedOptions
    {
        [Value(index: 0, MetaName = "Project(s) Path", Required = true,
            HelpText = "Path to a project.json file or a folder containing project.json files.")]
        public string ProjectPath { get; set; }

        /// <summary>
        /// Defaults to false and becomes true when the flag is present.
        /// </summary>
        [Option("disableBuiltInNugetFeeds", Required = false,
            HelpText = "Disable built in nuget feeds.")]
        public bool DisableBuiltInNugetFeeds { get; set; } = false;

        /// <summary>
        /// The hidden capture option is bound here because this class derives from
        /// BaseAuthenticatedOptions, not from AuthenticatedOptions.
        /// </summary>
        [Option("captureCommandToJsonFile", Hidden = true, Required = false, HelpText = "(Do not use this option for production purposes) Absolute path to a JSON file where the command will be captured instead of being executed.\r\n" +
                                                     "The resulted JSON file can be used to execute the captured command with `uipcli run`.\r\n" +
                                                     "Useful to understand what the `arguments JSON file` should contain, when executing `uipcli run`.")]
        public override string CaptureCommandToJsonFile { get; set; }
    }
}
