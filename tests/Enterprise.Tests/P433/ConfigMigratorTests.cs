using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DataMigrator.Cli.Migrators;
using DataMigrator.Cli.Migrators.ConfigMigrator;
using DataMigrator.Cli.Utils;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Xunit;

namespace Enterprise.Tests.P433
{
    /// <summary>
    /// The web.config migrators: sign-in providers and settings into the identity database (SQLite
    /// in memory), and the identity keys written back into the web.config file.
    /// </summary>
    public class ConfigMigratorTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private readonly Partition _host = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Host };
        private readonly string _webConfig = Path.Combine(Path.GetTempPath(), $"p433-{Guid.NewGuid():N}.config");

        public ConfigMigratorTests()
        {
            _connection.Open();
            using var db = Db();
            db.Database.EnsureCreated();
            db.Partitions.Add(_host);
            db.SaveChanges();
        }

        public void Dispose()
        {
            _connection.Dispose();
            File.Delete(_webConfig);
        }

        private ApplicationDbContext Db() =>
            new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_connection).Options);

        private Task MigrateAsync(string appSettings, string saml2 = "") =>
            new WebConfigMigrator(
                XDocument.Parse($"<configuration><configSections><section name=\"sustainsys.saml2\" type=\"x\" /></configSections><appSettings>{appSettings}</appSettings>{saml2}</configuration>"),
                Db, Serilog.Core.Logger.None, "https://Identity.Example/", _host, "key").MigrateAsync();

        private const string Saml2Section =
            "<sustainsys.saml2 entityId=\"old\"><identityProviders>" +
            "<add entityId=\"https://idp/\" signOnUrl=\"https://idp/sso\" allowUnsolicitedAuthnResponse=\"true\" binding=\"HttpPost\">" +
            "<signingCertificate storeName=\"My\" storeLocation=\"LocalMachine\" findValue=\"AB12\" x509FindType=\"FindByThumbprint\" /></add>" +
            "</identityProviders></sustainsys.saml2>";

        [Fact]
        public async Task WebConfig_MovesSignInProvidersAndBasicAuthSwitchesToTheHostPartition()
        {
            await MigrateAsync(
                "<add key=\"WindowsAuth.Enabled\" value=\"true\" /><add key=\"WindowsAuth.Domain\" value=\"corp.local\" />" +
                "<add key=\"WindowsAuth.GroupMembershipFetchStrategy\" value=\"CacheOnly\" /><add key=\"WindowsAuth.AutoLogin.Enabled\" value=\"true\" />" +
                "<add key=\"ExternalAuth.AzureAD.Enabled\" value=\"true\" /><add key=\"ExternalAuth.AzureAD.ApplicationId\" value=\"aad-app\" />" +
                "<add key=\"ExternalAuth.Google.Enabled\" value=\"true\" /><add key=\"ExternalAuth.Google.ClientId\" value=\"g-id\" />" +
                "<add key=\"ExternalAuth.Google.ClientSecret\" value=\"g-secret\" /><remove key=\"ExternalAuth.Google.ClientSecret\" />" +
                "<add key=\"ExternalAuth.Saml2.Enabled\" value=\"true\" /><add key=\"ExternalAuth.UserMappingStrategy\" value=\"ByUserName\" />" +
                "<add key=\"ExternalAuth.UserIdentifierClaim\" value=\"upn\" /><add key=\"Auth.RestrictBasicAuthentication\" value=\"True\" />",
                Saml2Section);

            using var db = Db();
            var providers = db.ExternalIdentityProviders.ToDictionary(p => p.AuthenticationScheme);
            Assert.Equal(new[] { "AzureAD", "Saml2", "Windows.Scheme" }, providers.Keys.OrderBy(k => k));
            Assert.True(providers["Windows.Scheme"].IsActive && providers["Windows.Scheme"].IsExclusive);
            Assert.Equal("aad-app", providers["AzureAD"].ClientId);
            var saml = JObject.Parse(providers["Saml2"].Settings);
            Assert.Equal("https://idp/", (string)saml["IdentityProviderEntityId"]);
            Assert.Equal("https://identity.example/externalidentity/saml2redirectcallback", (string)saml["ReturnUrl"]);
            Assert.Equal("HttpPost", (string)saml["Saml2BindingType"]);
            Assert.Equal("AB12", (string)saml["SigningCertificateLocation"]["ThumbPrint"]);
            Assert.Equal((int)ExternalUserMappingStrategy.ByUserName, (int)saml["ExternalAuthUserMappingStrategy"]);

            var connection = Assert.Single(db.DirectoryConnections);
            Assert.Equal("ad", connection.Type);
            Assert.Equal("corp.local", (string)JObject.Parse(connection.Configuration)["Domain"]);
            var settings = db.Settings.Where(s => s.PartitionId == _host.Id).ToDictionary(s => s.Key, s => s.Value);
            Assert.Equal("CacheOnly", settings["Directory.ActiveDirectory.GroupMembershipFetchStrategy"]);
            Assert.Equal("43200", settings["Directory.ActiveDirectory.CacheExpirationSeconds"]);
            Assert.Equal("true", settings["Auth.RestrictBasicAuthentication"]);
            Assert.False(settings.ContainsKey("Auth.EnableBasicAuthenticationForHostTenant"));
        }

        [Fact]
        public async Task WebConfig_WindowsAuthOff_AddsEmptyDirectorySettingsOnce()
        {
            await MigrateAsync("<add key=\"windowsauth.enabled\" value=\"false\" />");
            await MigrateAsync("<add key=\"windowsauth.enabled\" value=\"false\" />");

            using var db = Db();
            Assert.False(Assert.Single(db.ExternalIdentityProviders).IsActive);
            Assert.Empty(db.DirectoryConnections);
            var settings = db.Settings.ToList();
            Assert.Equal(7, settings.Count);
            Assert.Equal("0", settings.Single(s => s.Key == "Directory.ActiveDirectory.AuthorizationGroupsCacheExpirationHours").Value);
        }

        [Fact]
        public async Task WebConfig_BrokenSaml2Section_FailsOnlyWhenSaml2IsEnabled()
        {
            const string broken = "<sustainsys.saml2 entityId=\"old\" />";

            await MigrateAsync("<add key=\"ExternalAuth.Saml2.Enabled\" value=\"false\" />", broken);
            await Assert.ThrowsAsync<InvalidOperationException>(() => MigrateAsync("<add key=\"ExternalAuth.Saml2.Enabled\" value=\"true\" />", broken));

            using var db = Db();
            Assert.Empty(db.ExternalIdentityProviders);
        }

        private static OrchestratorClientsConfig Clients() => new OrchestratorClientsConfig
        {
            OrchestratorS2SClient = new ClientModel { ClientId = "s2s-id", ClientSecret = "s2s-secret" },
            OrchestratorRopcClient = new ClientModel { ClientSecret = "ropc-secret" },
        };

        private string Value(string section, string key) =>
            XDocument.Load(_webConfig).Root.Element(section).Elements("add").Single(e => (string)e.Attribute("key") == key).Attribute("value").Value;

        [Fact]
        public async Task WebConfigUpdate_WritesTheIdentityKeysAndClients_UpgradeOnlyTheEncryptionKey()
        {
            File.WriteAllText(_webConfig, "<configuration><appSettings><add key=\"IdentityServer.Integration.Enabled\" value=\"false\" /></appSettings><secureAppSettings /></configuration>");

            await new WebConfigUpdateMigrator(_webConfig, Clients(), "https://identity/", new IdentitySecrets { EncryptionKey = "k1" }).MigrateAsync();

            Assert.Equal("k1", Value("secureAppSettings", "IdentityServer.EncryptionKey"));
            Assert.Equal("true", Value("appSettings", "IdentityServer.Integration.Enabled"));
            Assert.Equal("https://identity/", Value("appSettings", "IdentityServer.Integration.Authority"));
            Assert.Equal("s2s-secret", Value("appSettings", "IdentityServer.Integration.ClientSecret"));
            Assert.Equal("ropc-secret", Value("appSettings", "Auth.Ropc.ClientSecret"));
            Assert.Single(XDocument.Load(_webConfig).Root.Element("appSettings").Elements(), e => (string)e.Attribute("key") == "IdentityServer.Integration.Enabled");

            await new WebConfigUpdateMigrator(_webConfig, new OrchestratorClientsConfig(), "https://other/", new IdentitySecrets { EncryptionKey = "k2" }, isUpgrade: true).MigrateAsync();

            Assert.Equal("k2", Value("secureAppSettings", "IdentityServer.EncryptionKey"));
            Assert.Equal("https://identity/", Value("appSettings", "IdentityServer.Integration.Authority"));
        }

        [Fact]
        public async Task WebConfigUpdate_WithoutIdentitySecrets_LeavesTheFileAlone()
        {
            const string text = "<configuration><appSettings /><secureAppSettings /></configuration>";
            File.WriteAllText(_webConfig, text);

            await Assert.ThrowsAsync<ArgumentNullException>(() => new WebConfigUpdateMigrator(_webConfig, Clients(), "https://identity/", null).MigrateAsync());

            Assert.Equal(text, File.ReadAllText(_webConfig));
        }
    }
}
