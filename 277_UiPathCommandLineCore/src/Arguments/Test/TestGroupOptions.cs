/*
 * Declares the option-less test verb; only its Verb attribute and IGroupOptions interface matter.
 */
using CommandLine;

namespace UiPath.CommandLine.Core.Arguments.Test
{
    [Verb("test", HelpText = "Run tests on Orchestrator.")]
    public class TestGroupOptions : IGroupOptions
    {
    }
}
