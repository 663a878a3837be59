using System.IO.Abstractions;
using Microsoft.Extensions.Configuration;
using UiPath.TestManager.Provisioner.Cli.DTOs;
using UiPath.TestManager.Provisioner.Cli.Services.Interfaces;
using UiPath.TestManagementHub.Configuration;
using UiPath.TestManagementHub.Configuration.Configuration;
using UiPath.TestManagementHub.Configuration.Encryption;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Services;

/// <summary>
/// Moves the secret values of a settings file (identity client secret, orchestrator password and
/// client secret, connection string, data encryption key) into its protected companion file,
/// encrypted, and back out in clear.
/// </summary>
public class AppSettingsEncryptionService : IAppSettingsEncryptionService
{
    private const string IdentityClientSecretKey = "UiPath.TestManagementHub.IdentityServer:IdentityServerClientSecret";
    private const string OrchestratorPasswordKey = "Orchestrator:Password";
    private const string OrchestratorClientSecretKey = "Orchestrator:ClientSecret";
    private const string ConnectionStringKey = "Database:ConnectionStrings:testmanagementhub";
    private const string DataEncryptionKeyKey = "Security:DataEncryptionKey";

    private readonly IFileSystem _fileSystem;
    private readonly IAppSettingsEncryptionFactory _appSettingsEncryptionFactory;

    public AppSettingsEncryptionService(IFileSystem fileSystem, IAppSettingsEncryptionFactory appSettingsEncryptionFactory)
    {
        _fileSystem = fileSystem;
        _appSettingsEncryptionFactory = appSettingsEncryptionFactory;
    }

    /// <summary>
    /// Both files as one configuration; a value in the protected file wins over the same key in
    /// the plain one. The protected file may be missing.
    /// </summary>
    public IConfiguration ReadConfiguration(string appSettingsPath, string appSettingsProtectedPath)
    {
        using var appSettings = _fileSystem.File.OpenRead(appSettingsPath);
        using var appSettingsProtected = _fileSystem.File.Exists(appSettingsProtectedPath)
            ? _fileSystem.File.OpenRead(appSettingsProtectedPath)
            : null;

        var builder = new ConfigurationBuilder().AddJsonStream(appSettings);
        if (appSettingsProtected != null)
        {
            builder.AddJsonStream(appSettingsProtected);
        }

        return builder.Build();
    }

    public BaseEncryptionProvider DecryptData(IConfiguration configuration, AppSettings appSettings, AppSettingsProtected appSettingsProtected)
    {
        var encryptionProvider = _appSettingsEncryptionFactory.GetProvider(appSettings.EncryptionType, configuration);

        appSettingsProtected.IdentityServer.IdentityServerClientSecret = Decrypt(encryptionProvider, appSettingsProtected.IdentityServer.IdentityServerClientSecret);
        appSettingsProtected.Orchestrator.Password = Decrypt(encryptionProvider, appSettingsProtected.Orchestrator.Password);
        appSettingsProtected.Orchestrator.ClientSecret = Decrypt(encryptionProvider, appSettingsProtected.Orchestrator.ClientSecret);
        appSettingsProtected.Database.ConnectionStrings.TestManagementHub = Decrypt(encryptionProvider, appSettingsProtected.Database.ConnectionStrings.TestManagementHub);
        appSettingsProtected.Security.DataEncryptionKey = Decrypt(encryptionProvider, appSettingsProtected.Security.DataEncryptionKey);
        appSettings.EncryptionType = EncryptionType.Plaintext;

        return encryptionProvider;
    }

    /// <summary>
    /// Takes each secret from the configuration (so from either file), writes it encrypted into
    /// the protected settings and clears it from the plain ones.
    /// </summary>
    public void EncryptData(IConfiguration configuration, AppSettings appSettings, AppSettingsProtected appSettingsProtected, BaseEncryptionProvider encryptionProvider)
    {
        appSettingsProtected.IdentityServer.IdentityServerClientSecret = Encrypt(encryptionProvider, configuration[IdentityClientSecretKey]);
        appSettingsProtected.Orchestrator.Password = Encrypt(encryptionProvider, configuration[OrchestratorPasswordKey]);
        appSettingsProtected.Orchestrator.ClientSecret = Encrypt(encryptionProvider, configuration[OrchestratorClientSecretKey]);
        appSettingsProtected.Database.ConnectionStrings.TestManagementHub = Encrypt(encryptionProvider, configuration[ConnectionStringKey]);
        appSettingsProtected.Security.DataEncryptionKey = Encrypt(encryptionProvider, configuration[DataEncryptionKeyKey]);

        RemoveFromAppSettings(appSettings);
        appSettings.EncryptionType = encryptionProvider.EncryptionType;
    }

    public void RemoveFromAppSettings(AppSettings appSettings)
    {
        appSettings.IdentityServer.IdentityServerClientSecret = null;
        appSettings.Orchestrator.Password = null;
        appSettings.Orchestrator.ClientSecret = null;
        if (appSettings.Database?.ConnectionStrings != null)
        {
            appSettings.Database.ConnectionStrings.TestManagementHub = null;
        }

        if (appSettings.Security != null)
        {
            appSettings.Security.DataEncryptionKey = null;
        }
    }

    public int GenerateHashForEncryptedFields(AppSettings appSettings) => HashCode.Combine(
        appSettings.IdentityServer.IdentityServerClientSecret,
        appSettings.Orchestrator.Password,
        appSettings.Orchestrator.ClientSecret,
        appSettings.Database?.ConnectionStrings?.TestManagementHub,
        appSettings.Security?.DataEncryptionKey);

    private static string Encrypt(BaseEncryptionProvider encryptionProvider, string value) =>
        string.IsNullOrEmpty(value) ? null : encryptionProvider.Encrypt(value);

    private static string Decrypt(BaseEncryptionProvider encryptionProvider, string value) =>
        string.IsNullOrEmpty(value) ? value : encryptionProvider.Decrypt(value);
}
