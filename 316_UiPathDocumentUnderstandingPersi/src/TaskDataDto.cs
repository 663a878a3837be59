/*
 * Holds the task data returned by CreateTaskAsync and GetTaskDataByIdAsync, mapped from camelCase
 * JSON fields. Every member is nullable or a reference, so fields absent from the response
 * deserialize as null.
 */
using System;
using System.Runtime;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.DocumentUnderstanding.Persistence
{
    public class TaskDataDto
    {
        /// <summary>
        /// Initializes a new instance of the TaskDataDto class.
        /// </summary>
        public TaskDataDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TaskDataDto class.
        /// </summary>
        public TaskDataDto(System.Nullable<TaskDataDtoStatus> status = default(System.Nullable<TaskDataDtoStatus>), object data = null, string action = null, string externalTag = null, System.Nullable<long> organizationUnitId = default(System.Nullable<long>), System.Nullable<long> id = default(System.Nullable<long>))
        {
          // Every constructor argument is optional, so a partially filled instance can be built.
          Status = status;
          Data = data;
          Action = action;
          ExternalTag = externalTag;
          OrganizationUnitId = organizationUnitId;
          Id = id;
        }

        /// <summary>
        /// TaskDataDtoStatusEnumExtension maps these values to and from the strings Unassigned,
        /// Pending and Completed.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public System.Nullable<TaskDataDtoStatus> Status {get; set; }

        /// <summary>
        /// Because the property is typed as object, Newtonsoft deserializes a JSON object here as a
        /// JObject and an array as a JArray.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public object Data {get; set; }

        [JsonProperty(PropertyName = "action")]
        public string Action {get; set; }

        [JsonProperty(PropertyName = "externalTag")]
        public string ExternalTag {get; set; }

        [JsonProperty(PropertyName = "organizationUnitId")]
        public System.Nullable<long> OrganizationUnitId {get; set; }

        /// <summary>
        /// Id is nullable; OrchestratorUtilities.GetTaskUrl throws when handed a null id.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public System.Nullable<long> Id {get; set; }
    }
}
