/*
 * Parameters for the update command: the app settings path and a TrustServerCertificate value kept
 * as a string.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class UpdateCommandParameters : RootCommandParameters
{
    public string AppSettingsPath { get; set; }
    public string TrustServerCertificate { get; set; }
}
