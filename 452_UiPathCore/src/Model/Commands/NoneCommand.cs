/*
 * Execution command of type CommandType.None, whose ToString prefixes the base text with "None:".
 */
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Commands
{
    using CommandType = UiPath.Core.Enums.CommandType;

    public class NoneCommand : ExecutionCommand
    {
        public NoneCommand() : base(CommandType.None) {}

        public override string ToString() => $"None: {base.ToString()}";        
    }
}
