/*
 * Execution command of type StopProcess that also carries a StopStrategy, which ToString appends
 * after the base text.
 */
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Commands
{
    using CommandType = UiPath.Core.Enums.CommandType;

    public class StopProcessCommand : ExecutionCommand
    {
        public StopStrategy StopStrategy { get; set; }

        public StopProcessCommand() : base(CommandType.StopProcess) {}

        public override string ToString() => $"Stop: {base.ToString()} {StopStrategy}";
    }
}
