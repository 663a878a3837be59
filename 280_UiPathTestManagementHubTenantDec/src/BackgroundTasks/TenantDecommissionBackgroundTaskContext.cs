/*
 * Mutable holder that ITenantDecommissionProcessor.Process receives with the job DTO, so a
 * processor can report failure back to its caller.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.BackgroundTasks
{
    using UiPath.TestManagementHub.Common.Messaging;
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
    using UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums;

    public sealed class TenantDecommissionBackgroundTaskContext
    {
        public bool IsError { get; set; }

        /// <summary>
        /// Null until an error is recorded.
        /// </summary>
        public string? ErrorMessage { get; set; } = null;
    }
}
