/*
 * Declares a run verb taking one required positional argument: the path to a JSON file holding the
 * tool's arguments. Backslashes in the example are doubled again inside the C# literal.
 */
using CommandLine;
using System.ComponentModel.DataAnnotations;
using UiPath.CommandLine.Core.Attributes;

namespace UiPath.CommandLine.Core.Arguments.Run
{
    [Verb("run", HelpText = "Run the tool using arguments specified in a JSON file.")]
    [VerbUsagePattern("run <arguments_json_path>")]
    [VerbUsageLocalExample("run \"C:\\\\cli_args.json\"")]
    public class RunGroupOptions : IGroupOptions
    {
        [Value(0, MetaName = "Arguments JSON File Path", Required = true, HelpText = "The path of the JSON file specifying the run arguments.")]
        public string ArgumentsJsonPath { get; set; }
    }
}
