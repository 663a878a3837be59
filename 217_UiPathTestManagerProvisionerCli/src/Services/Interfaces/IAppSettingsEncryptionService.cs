/*
 * Reads configuration from an app settings path together with its protected counterpart.
 * DecryptData fills AppSettings and AppSettingsProtected and returns a BaseEncryptionProvider.
 * EncryptData takes such a provider as a parameter, so one DecryptData call can supply the
 * provider for a later EncryptData call. It also strips fields from AppSettings and computes an
 * int hash over the encrypted fields.
 */
using Microsoft.Extensions.Configuration;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManagementHub.Configuration.Encryption;

namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

public interface IAppSettingsEncryptionService
{
    IConfiguration ReadConfiguration(string appSettingsPath, string appSettingsProtectedPath);
    BaseEncryptionProvider DecryptData(IConfiguration configuration, AppSettings appSettings,
        AppSettingsProtected appSettingsProtected);
    void EncryptData(IConfiguration configuration, AppSettings appSettings,
        AppSettingsProtected appSettingsProtected, BaseEncryptionProvider encryptionProvider);

    void RemoveFromAppSettings(AppSettings appSettings);

    int GenerateHashForEncryptedFields(AppSettings appSettings);
}
