/*
 * Defines the arguments of the generate verb, which Program parses with CommandLineParser into
 * this object.
 */
using CommandLine;

namespace UiPath.CodedWorkflowsApiGenerator.CommandLine.Options
{
    [Verb(CommandLineVerbs.Generate)]
    public class CommandLineOptions
    {       
        /// <summary>
        /// Not read by the generator's Run method.
        /// </summary>
        [Option('l', "libraryProjectPath", Required = false, HelpText = "Path to the library project.json.")]
        public string LibraryProjectPath { get; set; }
        
        /// <summary>
        /// Run checks that this file exists before anything else, then copies it into a temporary
        /// local feed.
        /// </summary>
        [Option('p', "packageFilePath", Group = "package", Required = true, HelpText = "Path to the nupkg of the package to generate for.")]
        public string PackagePath { get; set; }
        
        [Option('o', "outputPath", Group = "package", Required = true, HelpText = "Output path to save the generation.")]
        public string OutputPath { get; set; }

        /// <summary>
        /// Only "net6.0-windows", in any letter case, selects the Windows target; every other value
        /// falls back to Portable.
        /// </summary>
        [Option('f', "framework", Group = "package", Required = true, HelpText = "Framework of the package.")]
        public string Framework { get; set; }
        
        /// <summary>
        /// Combined with the name into the copied nupkg file name and into the package requested
        /// from the feeds.
        /// </summary>
        [Option('v', "packageVersion", Group = "package", Required = true, HelpText = "Version of the activities to generate.")]
        public string PackageVersion { get; set; }
        
        /// <summary>
        /// Also used to find the installed assembly whose path ends in "&lt;name&gt;.dll".
        /// </summary>
        [Option('n', "packageName", Group = "package", Required = true, HelpText = "The name of the package to generate for.")]
        public string PackageName { get; set; }
    }
}
