/*
 * Declares the pip verb, which turns Picture in Picture on or off.
 */
using CommandLine;

namespace UiPath.CommandLine
{
    [Verb("pip", HelpText = "Configure Picture in Picture feature on your computer.")]
    [VerbUsagePattern("UiRobot pip --enable | --disable")]
    [VerbUsageExample(
        "UiRobot pip --enable")]
    public sealed class PiP : Verb
    {
        [Option("enable", HelpText = "Enable Picture in Picture feature.")]
        public bool EnablePiP { get; set; }

        [Option("disable", HelpText = "Disable Picture in Picture feature.")]
        public bool DisablePiP { get; set; }

        /// <summary>
        /// True only when exactly one switch is given; passing both or neither makes the verb
        /// invalid.
        /// </summary>
        public override bool IsValid => EnablePiP != DisablePiP;
    }
}
