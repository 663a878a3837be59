/*
 * Job lifecycle states, numbered from 1 so the default value 0 matches no member.
 */
namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Enums
{
    public enum TenantDecommissionJobStatus
    {
        Created = 1,
        Queued = 2,
        Processing = 3,
        Completed = 4,
        Failed = 5,
        Canceled = 6,
    }
}
