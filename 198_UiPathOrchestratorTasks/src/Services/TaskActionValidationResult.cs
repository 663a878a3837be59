/*
 * Describes the outcome of validating an action on a task. TaskActionValidationContext bundles the
 * task's status, its current and requested assignees and the acting user for a check.
 * TaskActionValidationResult reports the verdict as one of a fixed set of shared instances. Each
 * failure carries an error code, a resource key and the message translated from that key, while
 * the success instance carries none of these.
 */
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Resources.Util;

namespace UiPath.Orchestrator.Tasks.Services
{
    internal struct TaskActionValidationContext
    {
        internal DataContracts.TaskStatus CurrentStatus { get; set; }
        internal long? CurrentAssigneeId { get; set; }
        internal long? RequestAssigneeId { get; set; }
        internal long CurrentUserId { get; set; }
    }

    internal class TaskActionValidationResult
    {
        /// <summary>
        /// Built by the private constructor, so ErrorCode keeps its default value and both message
        /// properties stay null.
        /// </summary>
        internal static readonly TaskActionValidationResult Success = new TaskActionValidationResult();

        internal static readonly TaskActionValidationResult AssigneeNotPermitted = new TaskActionValidationResult("TaskAssigneeNotPermitted", ErrorCode.TaskAssigneeNotPermitted);

        internal static readonly TaskActionValidationResult AssignerNotPermitted = new TaskActionValidationResult("TaskAssignerNotPermitted", ErrorCode.TaskAssignerNotPermitted);

        internal static readonly TaskActionValidationResult DuplicateTaskAssignment = new TaskActionValidationResult("DuplicateTaskAssignment", ErrorCode.DuplicateTaskAssignment);

        /// <summary>
        /// Shares ErrorCode.ResourceNotFound with TaskAssigneeNotAvailable, so only ErrorMessageKey
        /// and ErrorMessage tell the two apart.
        /// </summary>
        internal static readonly TaskActionValidationResult TaskNotFound = new TaskActionValidationResult("TaskNotFound", ErrorCode.ResourceNotFound);

        internal static readonly TaskActionValidationResult TaskAssigneeNotAvailable = new TaskActionValidationResult("InvalidTaskAssignee", ErrorCode.ResourceNotFound);

        internal static readonly TaskActionValidationResult TaskNotAlreadyAssigned = new TaskActionValidationResult("TaskNotAlreadyAssigned", ErrorCode.TaskNotAlreadyAssigned);

        /// <summary>
        /// The four private outcomes below are reached only through TaskAlreadyCompleted and
        /// TaskAlreadyAssigned.
        /// </summary>
        private static readonly TaskActionValidationResult AlreadyCompletedBySameUser = new TaskActionValidationResult("TaskAlreadyCompletedBySameUser", ErrorCode.TaskAlreadyCompletedBySameUser);

        private static readonly TaskActionValidationResult AlreadyCompletedByAnotherUser = new TaskActionValidationResult("TaskAlreadyCompletedByAnotherUser", ErrorCode.TaskAlreadyCompletedByAnotherUser);

        private static readonly TaskActionValidationResult AlreadyAssignedToSameUser = new TaskActionValidationResult("TaskAlreadyAssignedToSameUser", ErrorCode.TaskAlreadyAssignedToSameUser);

        private static readonly TaskActionValidationResult AlreadyAssignedToAnotherUser = new TaskActionValidationResult("TaskAlreadyAssignedToAnotherUser", ErrorCode.TaskAlreadyAssignedToAnotherUser);

        internal TaskActionValidationResult(string errorResourceKey, ErrorCode errorCode)
        {
            ErrorCode = errorCode;
            ErrorMessageKey = errorResourceKey;
            // Translation happens once per instance. For the static fields that is at type
            // initialization, and the same text is then returned to every caller.
            ErrorMessage = Translator.Translate(errorResourceKey);
        }

        private TaskActionValidationResult()
        {
            IsSuccess = true;
        }

        internal bool IsSuccess { get; }

        internal ErrorCode ErrorCode { get; }

        internal string ErrorMessage { get; }

        internal string ErrorMessageKey { get; }

        /// <summary>
        /// Returns a cached instance, so TaskAlreadyCompleted(true) yields the same object on each
        /// call.
        /// </summary>
        internal static TaskActionValidationResult TaskAlreadyCompleted(bool bySameUser) => bySameUser ? AlreadyCompletedBySameUser : AlreadyCompletedByAnotherUser;

        internal static TaskActionValidationResult TaskAlreadyAssigned(bool toSameUser) => toSameUser ? AlreadyAssignedToSameUser : AlreadyAssignedToAnotherUser;
    }
}
