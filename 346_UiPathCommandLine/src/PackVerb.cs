/*
 * Declares the pack command-line verb, whose parsed properties carry the project file path, the
 * destination folder and an optional package version.
 */
using CommandLine;
using System;
using UiPath.CommandLine.Properties;

namespace UiPath.CommandLine
{
    [Verb("pack", HelpText = "Pack the given project into a package.")]
    [VerbUsagePattern("UiRobot pack <project_path> -o <destination_folder> [-v <version>]")]
    [VerbUsageExample(
        "UiRobot pack \"C:\\UiPath\\Project\\project.json\" --output \"C:\\UiPath\\Package\"",
        "UiRobot pack \"C:\\UiPath\\Project\\project.json\" --output \"C:\\UiPath\\Package\" -v 1.0.6820.22047")]
    public sealed class PackVerb : Verb
    {
        /// <summary>
        /// Positional argument 0, so the path comes first without a switch name.
        /// </summary>
        [Value(0, MetaName = "File Path", Required = true, HelpText = "Project file path.")]
        public String ProjectFilePath { get; set; }

        [Option('o', "output", Required = true, HelpText = "Destination folder.")]
        public String DestinationFolder { get; set; }

        /// <summary>
        /// Optional; PackProject adds no -v argument when the version is null or empty.
        /// </summary>
        [Option('v', "version", Required = false, HelpText = "Package version.")]
        public String Version { get; set; }
    }
}
