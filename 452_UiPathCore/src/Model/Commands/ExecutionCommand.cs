/*
 * Adds the job and process keys that every execution command carries, and a ToString that lists
 * type, id and both keys for logs.
 */
using System;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Commands
{
    using CommandType = UiPath.Core.Enums.CommandType;

    public abstract class ExecutionCommand: Command
    {
        protected ExecutionCommand(CommandType type): base(type)
        {
        }

        public Guid JobKey { get; set; }

        public Guid ProcessKey { get; set; }
        
        public override string ToString()
        {
            return $"Type:{Type} Command:{CommandType} Id:{Id} JobKey:{JobKey} ProcessKey:{ProcessKey}";
        }
    }
}
