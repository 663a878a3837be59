/*
 * Wraps a list of TaskAssignmentRequest items as the JSON body under "taskAssignments", so several
 * assignments go in one call. This class has no Validate method, so it does not run the items' own
 * checks.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    public class TasksAssignTasksParameters
    {
        public TasksAssignTasksParameters()
        {
        }

        public TasksAssignTasksParameters(System.Collections.Generic.IList<TaskAssignmentRequest> taskAssignments = default(System.Collections.Generic.IList<TaskAssignmentRequest>))
        {
            TaskAssignments = taskAssignments;
        }

        [JsonProperty(PropertyName = "taskAssignments")]
        public System.Collections.Generic.IList<TaskAssignmentRequest> TaskAssignments { get; set; }
    }
}
