/*
 * Updates the web.config file on disk with identity server values through XDT transformations.
 * MigrateAsync first writes the encryption key into secureAppSettings. Unless running as an
 * upgrade, it then writes the integration authority, the client credentials and fixed audience and
 * timing values into appSettings. Each transformation reloads the file, applies itself and saves,
 * so the second pass sees the first pass's output, and a failure in the second pass leaves the
 * first change already written. The method does its work synchronously and returns an
 * already-completed task.
 */
using System.Xml;
using DataMigrator.Cli.Utils;
using Microsoft.Web.XmlTransform;

namespace DataMigrator.Cli.Migrators;

public class WebConfigUpdateMigrator : IMigrator
{
    private readonly string _webConfigPath;
    private readonly string _identityServerUrl;
    private readonly IdentitySecrets _identitySecrets;
    private readonly OrchestratorClientsConfig _clients;
    private readonly bool _isUpgrade;
    /// <summary>
    /// These section names equal the Section values of SecureWebConfigAppSettingsParser and
    /// WebConfigAppSettingsParser.
    /// </summary>
    internal const string SecureAppSettingsSection = "secureAppSettings";
    internal const string AppSettingsSection = "appSettings";

    public WebConfigUpdateMigrator(string webConfigPath, OrchestratorClientsConfig clientsConfig, string identityServerUrl, IdentitySecrets identitySecrets, bool isUpgrade = false)
    {
        _webConfigPath = webConfigPath;
        _clients = clientsConfig;
        _identityServerUrl = identityServerUrl;
        _identitySecrets = identitySecrets;
        _isUpgrade = isUpgrade;
    }

    public Task MigrateAsync()
    {
        // Missing secrets stop the migrator before the file is opened, so the file is left
        // untouched.
        if (_identitySecrets == null)
        {
            throw new ArgumentNullException("Identity secret is not found in the output file, abort WebConfigUpdateMigrator");
        }

        // Xml transformation for secureAppSettings
        var secureAppSettingsXdtTransformation = new XdtBuilder(SecureAppSettingsSection)
                                                .ReplaceIfNotEmpty(AppSetting.IdentityServer_EncryptionKey, _identitySecrets.EncryptionKey)
                                                .BuildXdt();
        // This pass runs for both fresh installs and upgrades.
        ApplyTransform(secureAppSettingsXdtTransformation);

        // On upgrade only the encryption key is written; this migrator leaves the integration
        // settings in appSettings as they are.
        if (_isUpgrade)
        {
            return Task.CompletedTask;
        }

        // Xml transformation for appSettings
        var appSettingsXdtTransformation = new XdtBuilder(AppSettingsSection)
                                            .ReplaceIfNotEmpty(AppSetting.IdentityServer_Integration_Authority, _identityServerUrl)
                                            .ReplaceIfNotNull(AppSetting.IdentityServer_Integration_ClientId, _clients?.OrchestratorS2SClient?.ClientId)
                                            .ReplaceIfNotNull(AppSetting.IdentityServer_Integration_ClientSecret, _clients?.OrchestratorS2SClient?.ClientSecret)
                                            .ReplaceIfNotNull(AppSetting.IdentityServer_Integration_UserOrchestratorApiAudience, "OrchestratorApiUserAccess")
                                            .ReplaceIfNotNull(AppSetting.IdentityServer_Integration_Enabled, "true")
                                            .ReplaceIfNotNull(AppSetting.IdentityServer_Integration_AccessTokenCacheBufferInSeconds, "50")
                                            .ReplaceIfNotNull(AppSetting.IdentityServer_Integration_S2SOrchestratorApiAudience, "OrchestratorApiS2sAccess")
                                            .ReplaceIfNotNull(AppSetting.IdentityServer_Integration_OrchestratorApiAudience, "UiPath.Orchestrator")
                                            .ReplaceIfNotNull(AppSetting.Auth_Ropc_ClientSecret, _clients?.OrchestratorRopcClient?.ClientSecret)
                                            .BuildXdt();
        // The appSettings builder receives null for the client id and secrets when the clients
        // config or the matching client is missing. The remaining values are fixed literals.
        ApplyTransform(appSettingsXdtTransformation);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Loads a fresh XmlDocument from the path on each call and saves it back to the same path,
    /// overwriting the file. Nothing is cached between calls.
    /// </summary>
    private void ApplyTransform(XmlTransformation xdtTransform)
    {
        var configDoc = new XmlDocument();
        configDoc.Load(_webConfigPath);
        xdtTransform.Apply(configDoc);
        configDoc.Save(_webConfigPath);
    }

    /// <summary>
    /// Key names of the appSettings and secureAppSettings entries that this migrator replaces.
    /// </summary>
    private static class AppSetting
    {
        public static readonly string IdentityServer_Integration_Enabled = "IdentityServer.Integration.Enabled";
        public static readonly string IdentityServer_Integration_Authority = "IdentityServer.Integration.Authority";
        public static readonly string IdentityServer_Integration_ClientId = "IdentityServer.Integration.ClientId";
        public static readonly string IdentityServer_Integration_ClientSecret = "IdentityServer.Integration.ClientSecret";
        public static readonly string IdentityServer_Integration_UserOrchestratorApiAudience = "IdentityServer.Integration.UserOrchestratorApiAudience";
        public static readonly string IdentityServer_Integration_AccessTokenCacheBufferInSeconds = "IdentityServer.Integration.AccessTokenCacheBufferInSeconds";
        public static readonly string IdentityServer_Integration_S2SOrchestratorApiAudience = "IdentityServer.Integration.S2SOrchestratorApiAudience";
        public static readonly string IdentityServer_Integration_OrchestratorApiAudience = "IdentityServer.Integration.OrchestratorApiAudience";
        public static readonly string IdentityServer_EncryptionKey = "IdentityServer.EncryptionKey";
        public static readonly string Auth_Ropc_ClientSecret = "Auth.Ropc.ClientSecret";
    }
}
