/*
 * Encrypts or decrypts the app settings file at a given path.
 */
namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

public interface IEncryptorService
{
    void EncryptAppSettings(string appSettingsPath);
    void DecryptAppSettings(string appSettingsPath);
}
