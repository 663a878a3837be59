namespace UiPath.TestManagementHub.Common.Services;

using UiPath.TestManagementHub.Common.Configurations;

public interface IAggregatedConfigService
{
    AuthenticationMethod OrchestratorAuthenticationMethod { get; }
    OrchestratorConfiguration OrchestratorConfig { get; }
    /// <summary>
    /// Checks whether multitenancy feature should be enabled.
    /// <list type="number">
    /// <item>Multitenancy is enabled the first time when the first Tenant (naming something like 'multiTenancy_data_partition_Id') is migrated </item>
    /// Multitenancy always should be enabled on Cloud for every migration. We have Tenant migration for cloud. 
    /// The idea is to check whether this value is set, and activate it.
    /// </list>
    /// </summary>
    bool IsMultitenancyEnabled();
    /// <summary>
    /// Switches the Orchestrator authentication method based on whether S2S is on.
    /// </summary>
    void UpdateAuthenticationMethod(bool s2SEnabled);
}
