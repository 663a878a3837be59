/*
 * Builds the JSON body for completing a task, under lowercase keys "taskId", "data" and "action";
 * Validate has no rules to apply.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;

    public class TaskCompletionRequest
    {
        public TaskCompletionRequest()
        {
        }

        public TaskCompletionRequest(long taskId, object data = default(object), string action = default(string))
        {
            TaskId = taskId;
            Data = data;
            Action = action;
        }

        /// <summary>
        /// A plain long, so an unset id holds 0 rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        public long TaskId { get; set; }

        /// <summary>
        /// Any object graph the serializer can write; its shape is not checked by Validate.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }

        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
        }
    }
}
