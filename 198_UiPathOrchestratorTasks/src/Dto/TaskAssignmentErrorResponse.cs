/*
 * Describes one failed task assignment: the task, an optional user and its name or email, an error
 * code and message.
 */
namespace UiPath.Orchestrator.Tasks.Dto
{
    public class TaskAssignmentErrorResponse
    {
        public long TaskId { get; set; }

        public long? UserId { get; set; }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public string UserNameOrEmail { get; set; }
    }
}
