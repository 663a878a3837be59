/*
 * Exposes the ML skills API client and the audit log API client as read-only properties.
 */
using UiPath.DU.AiFabricClient;

namespace UiPath.DU.Integration.AiFabric
{
    public interface IAiFabricClient
    {
        IMLSkillsAPIs MlSkillsApi { get; }
        IAuditLogsAPIs AuditLogsAPIs { get; }
    }
}
