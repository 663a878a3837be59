/*
 * Declares the trace verb, which switches low level tracing on or off through two mutually
 * exclusive flags.
 */
using CommandLine;

namespace UiPath.CommandLine
{
    [Verb("trace", HelpText = "Configure debug tracing verbosity.")]
    [VerbUsagePattern("UiRobot trace --enableLowLevel | --disableLowLevel")]
    [VerbUsageExample(
        "UiRobot trace --enableLowLevel",
        "UiRobot trace --disableLowLevel")]
    public sealed class TraceVerb : Verb
    {
        [Option("enableLowLevel", HelpText = "Enable low level tracing.")]
        public bool EnableLowLevelTracing { get; set; }

        [Option("disableLowLevel", HelpText = "Disable low level tracing.")]
        public bool DisableLowLevelTracing { get; set; }

        /// <summary>
        /// Valid only when exactly one of the two flags is set; both or neither fail the check.
        /// </summary>
        public override bool IsValid => EnableLowLevelTracing != DisableLowLevelTracing;
    }
}
