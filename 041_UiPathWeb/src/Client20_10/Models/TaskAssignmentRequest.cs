/*
 * Carries one task-to-user assignment as a JSON body with "TaskId", "UserId" and "UserNameOrEmail"
 * keys. Validate checks the two bounded fields before the object is sent. Every constructor
 * argument is optional, so a caller may name the user by id, by name or email, or by both.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public class TaskAssignmentRequest
    {
        public TaskAssignmentRequest()
        {
        }

        public TaskAssignmentRequest(System.Nullable<long> taskId = default(System.Nullable<long>), System.Nullable<long> userId = default(System.Nullable<long>), string userNameOrEmail = default(string))
        {
            TaskId = taskId;
            UserId = userId;
            UserNameOrEmail = userNameOrEmail;
        }

        [JsonProperty(PropertyName = "TaskId")]
        public System.Nullable<long> TaskId { get; set; }

        [JsonProperty(PropertyName = "UserId")]
        public System.Nullable<long> UserId { get; set; }

        [JsonProperty(PropertyName = "UserNameOrEmail")]
        public string UserNameOrEmail { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The lifted comparison is false when TaskId is null, so a missing id passes; only a
            // set value below 1, such as 0 or -5, throws.
            if (TaskId < 1)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TaskId", 1);
            }
            if (UserNameOrEmail != null)
            {
                // A 256-character value passes and 257 characters throw; UserId is never checked.
                if (UserNameOrEmail.Length > 256)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "UserNameOrEmail", 256);
                }
            }
        }
    }
}
