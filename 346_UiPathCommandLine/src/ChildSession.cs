/*
 * Defines the childsession command verb with two mutually exclusive flags, enable and disable.
 */
using CommandLine;

namespace UiPath.CommandLine
{
    [global::CommandLine.Verb("childsession")]
    public sealed class ChildSession : Verb
    {
        [Option("enable")]
        public bool EnableChildSession { get; set; }

        [Option("disable")]
        public bool DisableChildSession { get; set; }

        /// <summary>
        /// Valid only when exactly one flag is given; passing neither or both yields false.
        /// </summary>
        public override bool IsValid => EnableChildSession != DisableChildSession;
    }
}
