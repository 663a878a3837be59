namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

        public partial class TasksUnassignTasksParameters
        {
            /// <summary>
            /// Initializes a new instance of the TasksUnassignTasksParameters
            /// class.
            /// </summary>
            public TasksUnassignTasksParameters()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TasksUnassignTasksParameters
            /// class.
            /// </summary>
            public TasksUnassignTasksParameters(IList<long?> taskIds)
            {
                // Unlike most constructors here, taskIds has no default because Validate rejects a
                // null list.
                TaskIds = taskIds;
            }

            [JsonProperty(PropertyName = "taskIds")]
            public IList<long?> TaskIds { get; set; }

            /// <summary>
            /// Validate the object.
            /// </summary>
            /// <exception cref="ValidationException">
            /// Thrown if validation fails
            /// </exception>
            public virtual void Validate()
            {
                // Only a null list fails; an empty list, or null entries inside it, pass this
                // check.
                if (TaskIds == null)
                {
                    throw new ValidationException(ValidationRules.CannotBeNull, "TaskIds");
                }
            }
        }
}
