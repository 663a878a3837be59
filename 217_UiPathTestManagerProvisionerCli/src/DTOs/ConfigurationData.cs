/*
 * Plain holder of six string values, with no logic: identity, Orchestrator and Test Manager URLs,
 * an installation token, a tenant name and an admin password.
 */
namespace UiPath.TestManager.Provisioner.Cli.DTOs;

public class ConfigurationData
{
    public string IdentityUrl { get; set; }
    public string IdentityInstallationToken { get; set; }
    public string OrchestratorUrl { get; set; }
    public string OrchestratorTenantName { get; set; }
    public string OrchestratorAdminPassword { get; set; }
    public string TestManagerUrl { get; set; }
}
