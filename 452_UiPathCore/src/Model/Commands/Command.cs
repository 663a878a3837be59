/*
 * Base for all commands, giving each instance a fresh Guid Id. Its JSON form carries the enum name
 * as the Type string in place of the CommandType enum, which is ignored.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Commands
{
    using CommandType = UiPath.Core.Enums.CommandType;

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
}
