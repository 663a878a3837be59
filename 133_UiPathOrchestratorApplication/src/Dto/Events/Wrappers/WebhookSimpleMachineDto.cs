/*
 * Plain, settable machine record for webhook payloads, serialized with property names as declared.
 * Type and scope are nullable, so either can be left unset.
 */
using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public class WebhookSimpleMachineDto
    {
        public long Id { get; set; }
        public Guid Key { get; set; }
        public string Name { get; set; }
        public string ServiceUserName { get; set; }
        public MachineType? Type { get; set; }
        public MachineScope? Scope { get; set; }
    }
}
