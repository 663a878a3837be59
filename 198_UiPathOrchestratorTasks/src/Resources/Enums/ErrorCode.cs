namespace UiPath.Orchestrator.Resources.Enums
{
    /// <summary>
    /// Error codes that the server reports with a failed request; only the codes that the parts in
    /// the build name are here.
    /// </summary>
    public enum ErrorCode
    {
        ResourceNotFound,
        TaskAssigneeNotPermitted,
        TaskAssignerNotPermitted,
        DuplicateTaskAssignment,
        TaskNotAlreadyAssigned,
        TaskAlreadyCompletedBySameUser,
        TaskAlreadyCompletedByAnotherUser,
        TaskAlreadyAssignedToSameUser,
        TaskAlreadyAssignedToAnotherUser
    }
}
