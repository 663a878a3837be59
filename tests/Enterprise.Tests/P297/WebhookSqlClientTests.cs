using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using UiPath.ConfigCrypto.Provider;
using UiPath.Orchestrator.SQL.Client;
using UiPath.Orchestrator.Webhook.Client;
using Xunit;

namespace Enterprise.Tests.P297
{
    /// <summary>The program's own context over SQLite in-memory (the real one is SQL Server).</summary>
    public class SqliteWebhooksContext : UiPathContext
    {
        private readonly SqliteConnection _connection;

        public SqliteWebhooksContext(SqliteConnection connection)
            : base(Options.Create(new OrchestratorSqlClientSettings { ConnectionString = "Server=unused" }))
        {
            _connection = connection;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(_connection);
            base.OnConfiguring(optionsBuilder);
        }
    }

    public class WebhookSqlClientTests : IDisposable
    {
        private readonly SqliteConnection _connection = new SqliteConnection("Data Source=:memory:");

        public WebhookSqlClientTests() => _connection.Open();

        public void Dispose() => _connection.Dispose();

        private IOrchestratorWebhookClientContract Client()
        {
            var services = new ServiceCollection();
            services.AddAutoMapper(_ => { }, typeof(WebhookDtoMaps));
            services.AddScoped<UiPathContext>(_ => new SqliteWebhooksContext(_connection));
            services.AddScoped<IOrchestratorWebhookClientContract, OrchestratorWebhookSqlClient>();
            return services.BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<IOrchestratorWebhookClientContract>();
        }

        private static Webhooks Webhook(int tenantId, string url, bool enabled = true, bool deleted = false, params string[] events) => new Webhooks
        {
            TenantId = tenantId,
            Url = url,
            Enabled = enabled,
            IsDeleted = deleted,
            Secret = "s3cret",
            AllowInsecureSsl = true,
            CreationTime = DateTime.UtcNow,
            // SQLite gives no identity values to a column of a composite key; SQL Server does.
            WebhookEvents = events.Select((e, i) => new WebhookEvents { Id = i + 1, EventType = e }).ToList(),
        };

        [Fact]
        public async Task Subscribers_are_the_tenants_enabled_webhooks_that_are_not_deleted_with_their_events()
        {
            using (var context = new SqliteWebhooksContext(_connection))
            {
                context.Database.EnsureCreated();
                context.Webhooks.AddRange(
                    Webhook(1, "https://hooks/a", events: new[] { "job.completed", "queueItem.added" }),
                    Webhook(1, "https://hooks/off", enabled: false),
                    Webhook(1, "https://hooks/gone", deleted: true),
                    Webhook(2, "https://hooks/other"));
                context.SaveChanges();
            }

            var subscribers = await Client().GetSubscribersAsync(1, CancellationToken.None);

            var subscriber = Assert.Single(subscribers);
            Assert.Equal("https://hooks/a", subscriber.Url);
            Assert.True(subscriber.Id > 0);
            Assert.True(subscriber.Enabled && subscriber.AllowInsecureSsl);
            Assert.Equal("s3cret", subscriber.Secret);
            Assert.Equal(new[] { "job.completed", "queueItem.added" }, subscriber.Events.Select(e => e.EventType).OrderBy(e => e));
        }

        [Fact]
        public async Task A_failing_query_is_reported_as_a_server_error_of_the_tenant()
        {
            // No tables: the query itself fails.
            var error = await Assert.ThrowsAsync<OrchestratorClientException>(() => Client().GetSubscribersAsync(7, CancellationToken.None));

            Assert.Equal(HttpStatusCode.InternalServerError, error.StatusCode);
            Assert.Contains("tenant 7", error.Message);
            Assert.Equal(error.InnerException.Message, error.Reason);
        }

        [Fact]
        public void Connection_string_is_decrypted_when_it_can_be_and_kept_as_configured_otherwise()
        {
            var pfx = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pfx");
            try
            {
                using (var rsa = RSA.Create(2048))
                using (var certificate = new CertificateRequest("CN=p297", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
                {
                    File.WriteAllBytes(pfx, certificate.Export(X509ContentType.Pfx, "pw"));
                }

                var signing = Options.Create(new SigningCredentialSettings { FileLocation = new SigningCredentialFiles { SigningCredential = new SigningCredentialFile { FilePath = pfx, Password = "pw" } } });
                var encrypting = new ConfigCryptoProvider(NullLogger<ConfigCryptoProvider>.Instance, signing, Options.Create(new ConfigEncryptionSettings()));
                var cipher = encrypting.SymmetricEncrypt("Server=db;Database=Orchestrator");
                var stored = (JObject)encrypting.ChangeConfiguration(new JObject(), isEncrypt: true);
                var crypto = new ConfigCryptoProvider(NullLogger<ConfigCryptoProvider>.Instance, signing,
                    Options.Create(new ConfigEncryptionSettings { EncryptedKey = (string)stored["ConfigEncryptionSettings"]["EncryptedKey"] }));

                string ConnectionString(string configured, ConfigCryptoProvider provider)
                {
                    using var context = new UiPathContext(Options.Create(new OrchestratorSqlClientSettings { ConnectionString = configured }), provider);
                    return context.Database.GetConnectionString();
                }

                // The SQL Server provider writes the string in its own form.
                Assert.StartsWith("Data Source=db;Initial Catalog=Orchestrator;", ConnectionString(cipher, crypto));
                Assert.StartsWith("Data Source=plain;Initial Catalog=Orchestrator;", ConnectionString("Server=plain;Database=Orchestrator", crypto));
            }
            finally
            {
                File.Delete(pfx);
            }
        }
    }
}
