using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Options;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.DataProtection;
using UiPath.DataProtection.AzureKeyVault;
using UiPath.DataProtection.Extensions;
using UiPath.IdentityServer.Application;
using UiPath.IdentityServer.Application.Services.Models;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P052
{
    /// <summary>
    /// Data protection as the identity web program registers it (AddUiPathDataProtection from the
    /// EncryptionSettings section) under the application services, over SQLite in memory; the key
    /// vault is the in-memory one.
    /// </summary>
    public class TenantDataProtectionTests : IDisposable
    {
        private readonly SqliteConnection _appConnection = new SqliteConnection("DataSource=:memory:");
        private readonly SqliteConnection _configConnection = new SqliteConnection("DataSource=:memory:");
        private readonly DataProtectionTests.InMemoryVault _vault = new DataProtectionTests.InMemoryVault();
        private readonly MailClients _mail = new MailClients();
        private IHost _host;
        private IServiceScope _scope;

        private void Start(Dictionary<string, string> encryptionSettings)
        {
            _appConnection.Open();
            _configConnection.Open();
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(encryptionSettings.ToDictionary(kv => "EncryptionSettings:" + kv.Key, kv => kv.Value))
                .Build();
            _host = new HostBuilder().ConfigureServices((context, services) =>
            {
                services.Configure<AppSettings>(_ => { });
                services.AddApplicationServices(new AppSettings(), context.HostingEnvironment);
                services.AddUiPathDataProtection(configuration);
                services.AddSingleton<IAzureKeyVaultClient>(_vault);
                services.AddSingleton<IMailClientFactory>(_mail);
                services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>));
                services.AddDbContext<ApplicationDbContext>(o => o.UseSqlite(_appConnection));
                services.AddSingleton(new ConfigurationStoreOptions());
                services.AddDbContext<IdentityServerConfigurationDbContext>(o => o.UseSqlite(_configConnection));
                services.AddDistributedMemoryCache();
                services.AddMemoryCache();
                services.AddHttpContextAccessor();
                services.AddSingleton<ILookupNormalizer, UpperInvariantLookupNormalizer>();
            }).Build();
            _host.Services.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext();
            _scope = _host.Services.CreateScope();
            Get<ApplicationDbContext>().Database.EnsureCreated();
            Get<IdentityServerConfigurationDbContext>().Database.EnsureCreated();
            Get<ApplicationDbContext>().Partitions.Add(new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Host });
            Get<ApplicationDbContext>().SaveChanges();
        }

        private T Get<T>() => _scope.ServiceProvider.GetRequiredService<T>();

        public void Dispose()
        {
            _scope?.Dispose();
            _host?.Dispose();
            _appConnection.Dispose();
            _configConnection.Dispose();
        }

        private async Task<string> StoreAndSendWithSmtpPasswordAsync(Tenant tenant, string password)
        {
            await Get<ISettingService>().CreateOrUpdateSettingsAsync(new[]
            {
                new Setting { Key = "Email.Smtp.Host", Value = "smtp.test" },
                new Setting { Key = "Email.Smtp.Port", Value = "25" },
                new Setting { Key = "Email.Smtp.UserName", Value = "mailer" },
                new Setting { Key = "Email.Smtp.FromEmail", Value = "id@example.com" },
                new Setting { Key = "Email.Smtp.Password", Value = password }
            }, tenant.GlobalId);
            await Get<IEmailService>().SendEmailAsync(
                new ApplicationUser { Email = "user@example.com", MasterPartitionId = tenant.PartitionId }, "subject", "body");
            return (await Get<ISettingService>().GetAsync("Email.Smtp.Password", tenant.PartitionId)).Value;
        }

        [Fact]
        public async Task PerTenantVaultKeys_ANewTenantGetsItsOwnKey_AndItsSmtpPasswordIsStoredUnderIt()
        {
            Start(new Dictionary<string, string>
            {
                ["EncryptionKeyPerTenant"] = "true",
                ["MultiTenantEncryptionKeyProvider"] = "AzureKeyVault",
                ["AzureKeyVaultAddress"] = "https://vault.test"
            });
            Assert.IsType<AzureKeyVaultKeyProvider>(Get<IKeyProvider>());

            var first = await Get<ITenantService>().CreateOrUpdateAsync(new Tenant { Name = "first" });
            var second = await Get<ITenantService>().CreateOrUpdateAsync(new Tenant { Name = "second" });
            var identifier = (await Get<ISettingService>().GetAsync(UiPathDataProtectionProvider.Constants.EncryptionKeyIdentifier, first.PartitionId)).Value;
            var stored = await StoreAndSendWithSmtpPasswordAsync(first, "smtp-secret");

            Assert.Equal(2, _vault.Secrets.Count);
            Assert.StartsWith($"https://vault.test/secrets/Partition{first.Id}-EncryptionKey-", identifier);
            Assert.Equal("smtp-secret", new UiPathDataProtector(Convert.FromBase64String(_vault.Secrets[identifier])).Unprotect(stored));
            Assert.Equal("smtp-secret", Assert.Single(_mail.Configurations).Password);
            var otherTenants = await Get<IUiPathDataProtectionProvider>().CreateProtectorAsync(second.PartitionId);
            Assert.NotEqual("smtp-secret", TryUnprotect(otherTenants, stored));
        }

        [Fact]
        public async Task SharedConfigKey_EveryTenantUsesTheSettingsKey_AndNoneIsGenerated()
        {
            var key = Convert.ToBase64String(EncryptionService.GetEncryptionService().Key);
            Start(new Dictionary<string, string> { ["EncryptionKey"] = key });
            Assert.IsType<ConfigFileKeyProvider>(Get<IKeyProvider>());

            var tenant = await Get<ITenantService>().CreateOrUpdateAsync(new Tenant { Name = "shared" });
            var stored = await StoreAndSendWithSmtpPasswordAsync(tenant, "smtp-secret");

            Assert.Empty(_vault.Secrets);
            Assert.Null(await Get<ISettingService>().GetAsync(UiPathDataProtectionProvider.Constants.EncryptionKeyIdentifier, tenant.PartitionId));
            Assert.Equal("smtp-secret", new UiPathDataProtector(Convert.FromBase64String(key)).Unprotect(stored));
            Assert.Equal("smtp-secret", Assert.Single(_mail.Configurations).Password);
        }

        private static string TryUnprotect(IUiPathDataProtector protector, string text)
        {
            try
            {
                return protector.Unprotect(text);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// Records the SMTP configuration that e-mail sending was given and sends nothing.
        /// </summary>
        private sealed class MailClients : IMailClientFactory, IMailClient
        {
            public List<SmtpClientConfiguration> Configurations { get; } = new();

            public Task<IMailClient> CreateForConfigAsync(SmtpClientConfiguration clientConfiguration)
            {
                Configurations.Add(clientConfiguration);
                return Task.FromResult<IMailClient>(this);
            }

            public Task SendAsync(MailMessage mailMessage, ISenderDetails senderDetails = null) => Task.CompletedTask;

            public ValueTask DisposeAsync() => ValueTask.CompletedTask;
        }
    }
}
