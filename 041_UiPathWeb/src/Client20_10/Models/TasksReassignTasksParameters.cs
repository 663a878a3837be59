namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

        public partial class TasksReassignTasksParameters
        {
            /// <summary>
            /// Initializes a new instance of the TasksReassignTasksParameters
            /// class.
            /// </summary>
            public TasksReassignTasksParameters()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TasksReassignTasksParameters
            /// class.
            /// </summary>
            public TasksReassignTasksParameters(IList<TaskAssignmentRequest> taskAssignments = default(IList<TaskAssignmentRequest>))
            {
                // This class has no Validate method, so nothing here rejects a null or empty
                // assignment list.
                TaskAssignments = taskAssignments;
            }

            [JsonProperty(PropertyName = "taskAssignments")]
            public IList<TaskAssignmentRequest> TaskAssignments { get; set; }

        }
}
