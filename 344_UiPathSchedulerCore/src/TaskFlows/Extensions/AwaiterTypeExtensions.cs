using System.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="AwaiterType"/>
    /// </summary>
    public static class AwaiterTypeExtensions
    {
        /// <summary>
        /// Check if continuation flow (specified by <see cref="AwaiterOptions"/> ) is compatible with
        /// the parent task type
        /// </summary>
        /// <param name="awaiterType"></param>
        /// <param name="taskType"></param>
        /// <returns></returns>
        public static bool IsValidContinuationType(this AwaiterType awaiterType, TaskItemType taskType)
        {
            // Setting a flow result only makes sense when the parent is a task flow, so a plain
            // work item is rejected for this type.
            if (awaiterType == AwaiterType.SetFlowResultFromTaskResult)
            {
                return taskType == TaskItemType.TaskFlow;
            }
            return taskType == TaskItemType.Task || taskType == TaskItemType.TaskFlow;
        }

        /// <summary>
        /// Check if awaiter is awaiting on a task or task flow to run its continuation (not one that
        /// takes a result from a child task or flow, nor a task flow result)
        /// </summary>
        /// <param name="awaiterType"></param>
        /// <returns></returns>
        public static bool IsTaskAwaiter(this AwaiterType awaiterType)
        {
            // These types wait for something to finish; the result awaiter types handled below are
            // disjoint from these.
            switch (awaiterType)
            {
                case AwaiterType.Task:
                case AwaiterType.WhenAll:
                case AwaiterType.WhenAny:
                case AwaiterType.TaskFlow:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Check if awaiter is setting a result (task result, child task result, child flow result)
        /// </summary>
        /// <param name="awaiterType"></param>
        /// <returns></returns>
        public static bool IsResultAwaiter(this AwaiterType awaiterType)
        {
            switch (awaiterType)
            {
                case AwaiterType.SetFlowResultFromTaskResult:
                case AwaiterType.SetTaskResultFromChildTaskOrFlow:
                case AwaiterType.SetTaskResultFromExternalTask:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the described status of the awaiters group. Has to match current status if initialized with a non <see cref="AwaiterStatus.Pending"/> value
        /// </summary>
        /// <param name="awaiterType"><see cref="AwaiterType"/></param>
        /// <param name="currentStatus">Current status of the group of awaiters</param>
        /// <param name="groupItemsStatus">The statuses of all awaiters in this group</param>
        /// <returns></returns>
        public static AwaiterStatus GetGroupAwaiterStatus(this AwaiterType awaiterType, AwaiterStatus currentStatus = AwaiterStatus.Pending, params AwaiterStatus[] groupItemsStatus)
        {
            // A non-pending status is final: once the group has been decided, later item changes
            // must not flip it.
            if (currentStatus != AwaiterStatus.Pending)
            {
                // If current status was previously set through an unbreakable match, it cannot be overwritten
                // Any other change to the group outcome should not touch the awaiter status
                return currentStatus;
            }

            // WhenAll example: statuses {Ready, Canceled} give Canceled, {Ready, Pending} give
            // Pending, and {Ready, Completed} give Ready. An empty array gives Ready.
            if (awaiterType == AwaiterType.WhenAll)
            {
                if (groupItemsStatus.Any(ga => ga == AwaiterStatus.Pending)) return AwaiterStatus.Pending;
                if (groupItemsStatus.Any(ga => ga == AwaiterStatus.Canceled)) return AwaiterStatus.Canceled;
                return AwaiterStatus.Ready;
            }
            else if (awaiterType == AwaiterType.WhenAny)
            {
                // if any is ready or completed, whole group is ready
                if (groupItemsStatus.Any(ga => ga == AwaiterStatus.Ready || ga == AwaiterStatus.Completed)) return AwaiterStatus.Ready;
                // WhenAny example: {Canceled, Pending} gives Pending. An empty array falls through
                // to Canceled.
                if (groupItemsStatus.Any(ga => ga == AwaiterStatus.Pending)) return AwaiterStatus.Pending;
                // group awaiter can only be canceled when all its awaiters are canceled, else it would be set to pending
                return AwaiterStatus.Canceled;
            }

            // Any other awaiter type is treated as canceled as a group.
            return AwaiterStatus.Canceled;
        }
    }
}
