using System;
using System.Runtime;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Body with taskId, data and action. Data is an object and serializes in the shape of its
    /// runtime type. Under the client's settings, a null data or action is omitted.
    /// </summary>
    public class TaskCompletionRequest
    {
        /// <summary>
        /// Initializes a new instance of the TaskCompletionRequest class.
        /// </summary>
        public TaskCompletionRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TaskCompletionRequest class.
        /// </summary>
        public TaskCompletionRequest(long taskId, object data = null, string action = null)
        {
          TaskId = taskId;
          Data = data;
          Action = action;
        }

        [JsonProperty(PropertyName = "taskId")]
        public long TaskId {get; set; }

        [JsonProperty(PropertyName = "data")]
        public object Data {get; set; }

        [JsonProperty(PropertyName = "action")]
        public string Action {get; set; }
    }
}
