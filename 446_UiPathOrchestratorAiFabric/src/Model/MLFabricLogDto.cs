/*
 * Shape of an AI Fabric log entry: who acted, on which entity, at what level and severity, with
 * free-form data, an error log and a metadata block. Apart from CreatedOn and Metadata, every
 * field is a plain string.
 */
using Newtonsoft.Json;
using System;
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.AiFabric.Model
{
    public class MLLogDto
    {
        public string AccountId { get; set; }
        public string Action { get; set; }
        public string AuthorizedParty { get; set; }
        public string Code { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// Nullable, so an entry without a timestamp keeps null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? CreatedOn { get; set; }
        public string Data { get; set; }
        public string EntityId { get; set; }
        public string EntityName { get; set; }
        public string EntityTypeName { get; set; }
        public string ErrorLog { get; set; }
        public string Id { get; set; }
        public string Level { get; set; }
        public string Message { get; set; }
        public MLLogDtoMetadata Metadata { get; set; }
        public string OrgId { get; set; }
        public string Severity { get; set; }
        public string TenantId { get; set; }
        public string Type { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>
    /// Metadata keys arrive with fixed casing and, for the license units, with spaces, such as "AI
    /// Robot". JsonProperty maps each key to a C# name. The numeric values are nullable, so a key
    /// absent from the entry stays null instead of becoming 0.
    /// </summary>
    [IgnoreCase]
    public class MLLogDtoMetadata
    {
        [JsonProperty(PropertyName = "MLPackageVersion")]
        public int? MlPackageVersion { get; set; }
        [JsonProperty(PropertyName = "MLPackageName")]
        public string MlPackageName { get; set; }
        [JsonProperty(PropertyName = "MLSkillName")]
        public string MlSkillName { get; set; }
        [JsonProperty(PropertyName = "MLSkillVersion")]
        public int? MlSkillVersion { get; set; }
        [JsonProperty(PropertyName = "AI Robot")]
        public int? AiRobot { get; set; }
        [JsonProperty(PropertyName = "AI GPU")]
        public int? AiGPU { get; set; }
    }
}
