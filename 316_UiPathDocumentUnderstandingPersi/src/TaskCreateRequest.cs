/*
 * Defines the request body for creating a task, passed by OrchestratorClient.CreateTaskAsync to
 * GenericTasks.CreateTaskAsync. The JsonProperty attributes map each property to a camelCase JSON
 * field. UiPathWebApi's SerializationSettings set NullValueHandling.Ignore, so members left null
 * are omitted when those settings are used.
 */
using System;
using System.Runtime;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.DocumentUnderstanding.Persistence
{
    public class TaskCreateRequest
    {
        /// <summary>
        /// Initializes a new instance of the TaskCreateRequest class.
        /// </summary>
        public TaskCreateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TaskCreateRequest class.
        /// </summary>
        public TaskCreateRequest(string title, System.Nullable<TaskCreateRequestType> type = default(System.Nullable<TaskCreateRequestType>), string externalTag = null, System.Nullable<TaskCreateRequestPriority> priority = default(System.Nullable<TaskCreateRequestPriority>), object data = null, string taskCatalogName = null)
        {
          // Only the title is a required constructor argument; every other argument defaults to
          // null.
          Type = type;
          ExternalTag = externalTag;
          Title = title;
          Priority = priority;
          Data = data;
          TaskCatalogName = taskCatalogName;
        }

        /// <summary>
        /// Type is nullable, so leaving it unset omits it instead of sending the enum's first
        /// member.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public System.Nullable<TaskCreateRequestType> Type {get; set; }

        [JsonProperty(PropertyName = "externalTag")]
        public string ExternalTag {get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title {get; set; }

        /// <summary>
        /// TaskCreateRequestPriorityEnumExtension maps these values to and from the strings Low,
        /// Medium, High and Critical.
        /// </summary>
        [JsonProperty(PropertyName = "priority")]
        public System.Nullable<TaskCreateRequestPriority> Priority {get; set; }

        /// <summary>
        /// Typed as object, so any JSON-serializable payload can be attached and is written as its
        /// serialized form.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public object Data {get; set; }

        [JsonProperty(PropertyName = "taskCatalogName")]
        public string TaskCatalogName {get; set; }
    }
}
