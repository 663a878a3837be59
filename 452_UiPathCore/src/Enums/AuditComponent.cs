/*
 * Components an audit entry can belong to; Unknown, being first, is the default value 0.
 */
namespace UiPath.Core.Enums
{
    public enum AuditComponent
    {
        Unknown,
        Assets,
        Environments,
        Processes,
        Queues,
        Robots,
        Roles,
        Schedules,
        Users,
        Comments,
        Units,
        Jobs,
        Settings,
        Packages,
        License,
        Tenant
    }
}
