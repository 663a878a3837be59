/*
 * Asks to attach a label to an object of a given type within a project, marking whether it is a
 * system label.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public sealed class CreateObjectLabelRequest
    {
        /// <summary>
        /// No name is given, so the JSON key follows the property name under the serializer's
        /// naming settings.
        /// </summary>
        [JsonProperty]
        public string Label { get; set; }

        [JsonProperty("objectType")]
        public ObjectType ObjectType { get; set; }

        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        [JsonProperty("systemLabel")]
        public bool SystemLabel { get; set; }
    }
}
