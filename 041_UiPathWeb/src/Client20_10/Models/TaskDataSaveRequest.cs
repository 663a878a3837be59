/*
 * Builds the JSON body for saving data against a task, under keys "taskId" and "data"; Validate
 * requires the data object to be present.
 */
namespace UiPath.Web.Client20_10.Models
{
    using System.Net.Http;
    using System.Runtime;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public class TaskDataSaveRequest
    {
        public TaskDataSaveRequest()
        {
        }

        public TaskDataSaveRequest(long taskId, object data)
        {
            TaskId = taskId;
            Data = data;
        }

        /// <summary>
        /// Non-nullable, so it is 0 when never set, and Validate does not reject that.
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        public long TaskId { get; set; }

        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Only presence is checked; an empty object passes.
            if (Data == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Data");
            }
        }
    }
}
