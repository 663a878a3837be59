
using Xunit;
using ErrorCode = UiPath.Orchestrator.Resources.Enums.ErrorCode;
using TaskActionValidationResult = UiPath.Orchestrator.Tasks.Services.TaskActionValidationResult;

namespace Enterprise.Tests.P198
{
    public class TaskActionValidationResultTests
    {
        [Fact]
        public void Already_completed_and_already_assigned_pick_the_same_or_other_user_result_with_its_code_and_text()
        {
            var completedBySameUser = TaskActionValidationResult.TaskAlreadyCompleted(bySameUser: true);
            var assignedToAnotherUser = TaskActionValidationResult.TaskAlreadyAssigned(toSameUser: false);

            Assert.Same(completedBySameUser, TaskActionValidationResult.TaskAlreadyCompleted(true));
            Assert.Equal((false, ErrorCode.TaskAlreadyCompletedBySameUser, "TaskAlreadyCompletedBySameUser", UiPath.Orchestrator.Resources.Server.Resource.ResourceManager.GetString("TaskAlreadyCompletedBySameUser")),
                (completedBySameUser.IsSuccess, completedBySameUser.ErrorCode, completedBySameUser.ErrorMessageKey, completedBySameUser.ErrorMessage));
            Assert.Equal((ErrorCode.TaskAlreadyAssignedToAnotherUser, UiPath.Orchestrator.Resources.Server.Resource.ResourceManager.GetString("TaskAlreadyAssignedToAnotherUser")),
                (assignedToAnotherUser.ErrorCode, assignedToAnotherUser.ErrorMessage));
            Assert.NotSame(assignedToAnotherUser, TaskActionValidationResult.TaskAlreadyAssigned(true));
            Assert.True(TaskActionValidationResult.Success.IsSuccess);
            Assert.Equal((ErrorCode.ResourceNotFound, UiPath.Orchestrator.Resources.Server.Resource.ResourceManager.GetString("InvalidTaskAssignee")),
                (TaskActionValidationResult.TaskAssigneeNotAvailable.ErrorCode, TaskActionValidationResult.TaskAssigneeNotAvailable.ErrorMessage));
        }
    }
}
