/*
 * Parameters for the encryptor command, holding only the app settings path.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class EncryptorCommandParameters : RootCommandParameters
{
    public string AppSettingsPath { get; set; }
}
