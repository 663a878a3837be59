using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.Enums;

namespace UiPath.Orchestrator.Core.Model.Commands
{
    /// <summary>
    /// The payload of a robot command: a new id and its type, also sent by name.
    /// </summary>
    public abstract class Command
    {
        protected Command(CommandType type)
        {
            Id = Guid.NewGuid();
            CommandType = type;
        }

        [JsonIgnore]
        public CommandType CommandType { get; protected set; }

        public Guid Id { get; }

        public string Type => CommandType.ToString("G");
    }

    /// <summary>
    /// A command about a job of a process.
    /// </summary>
    public abstract class ExecutionCommand : Command
    {
        protected ExecutionCommand(CommandType type) : base(type)
        {
        }

        public Guid JobKey { get; set; }

        public Guid ProcessKey { get; set; }

        public override string ToString() => $"Type:{Type} Command:{CommandType} Id:{Id} JobKey:{JobKey} ProcessKey:{ProcessKey}";
    }

    /// <summary>
    /// The command that tells a robot there is nothing to do.
    /// </summary>
    public class NoneCommand : ExecutionCommand
    {
        public NoneCommand() : base(CommandType.None)
        {
        }

        public override string ToString() => $"None: {base.ToString()}";
    }
}
