/*
 * Registers a "job" verb for the CommandLineParser library that declares no options of its own.
 */
using CommandLine;

namespace UiPath.CommandLine.Core.Arguments.Job
{
    [Verb("job", HelpText = "Run jobs on Orchestrator.")]
    public class JobGroupOptions : IGroupOptions
    {

    }
}
