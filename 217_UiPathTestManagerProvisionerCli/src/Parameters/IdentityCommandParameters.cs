using System.IO.Abstractions;

namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class IdentityCommandParameters : RootCommandParameters
{
    public string AppSettingsPath { get; set; }
    public string IdentityUrl { get; set; }
    public string IdentityInstallationToken { get; set; }
    public string OrchestratorUrl { get; set; }
    public string OrchestratorAdminPassword { get; set; }
    /// <summary>
    /// Defaults to "Default" when not supplied.
    /// </summary>
    public string OrchestratorTenantName { get; set; } = "Default";
    public string TestManagerUrl { get; set; }
    /// <summary>
    /// Defaults to true, so the flag must be explicitly turned off.
    /// </summary>
    public bool Obfuscate { get; set; } = true;
}
