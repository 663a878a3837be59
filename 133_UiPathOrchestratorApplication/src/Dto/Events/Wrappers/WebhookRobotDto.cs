/*
 * Read-only webhook view of a robot. Most properties read the wrapped object on access; the key is
 * parsed from text, environments are wrapped lazily, and execution settings are exposed as a
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Dto.Robots;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public sealed class WebhookRobotDto
    {
        private readonly RobotDto _wrapped;

        public WebhookRobotDto(RobotDto wrapped)
        {
            _wrapped = wrapped ?? throw new ArgumentNullException(nameof(wrapped));
        }

        public long Id => _wrapped.Id;
        /// <summary>
        /// A key that is null or not a valid GUID yields Guid.Empty instead of throwing.
        /// </summary>
        public Guid Key => Guid.TryParse(_wrapped.Key, out var g) ? g : Guid.Empty;
        public string Name => _wrapped.Name;
        public long? MachineId => _wrapped.MachineId;
        public Guid? MachineKey => _wrapped.MachineKey;
        public string MachineName => _wrapped.MachineName;
        public string Description => _wrapped.Description;
        public string UserName => _wrapped.Username;
        public RobotType Type => _wrapped.Type;
        public RobotHostingType HostingType => _wrapped.HostingType;
        /// <summary>
        /// The Select is deferred, so new environment wrappers are built each time the sequence is
        /// enumerated; the result is null when the robot has no environments list.
        /// </summary>
        public IEnumerable<WebhookEnvironmentDto> Environments => _wrapped.Environments?.Select(x => new WebhookEnvironmentDto(x));
        /// <summary>
        /// Null when no execution settings exist; otherwise the dynamic properties must be a
        /// Dictionary&lt;string, object&gt; for the cast to succeed.
        /// </summary>
        public IDictionary<string, object> ExecutionSettings => (Dictionary<string, object>)_wrapped.ExecutionSettings?.DynamicProperties;
    }
}
