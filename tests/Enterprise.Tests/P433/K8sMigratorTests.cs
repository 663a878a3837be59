using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using DataMigrator.Cli.Migrators;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Xunit;
using ILogger = Serilog.ILogger;

namespace Enterprise.Tests.P433
{
    /// <summary>
    /// The host-data migrators that the organization migration program runs for the cluster
    /// deployment, on SQLite in memory.
    /// </summary>
    public class K8sMigratorTests : IDisposable
    {
        private static readonly ILogger Log = Serilog.Core.Logger.None;
        private readonly SqliteConnection _destination = new SqliteConnection("DataSource=:memory:");
        private readonly Partition _host = new Partition { GlobalId = Guid.NewGuid(), Type = PartitionType.Host };

        public K8sMigratorTests()
        {
            _destination.Open();
            using var destination = Destination();
            destination.Database.EnsureCreated();
            destination.Partitions.Add(_host);
            destination.SaveChanges();
        }

        public void Dispose() => _destination.Dispose();

        private ApplicationDbContext Destination() =>
            new ApplicationDbContext(new DbContextOptionsBuilder<ApplicationDbContext>().UseSqlite(_destination).Options);

        [Fact]
        public async Task The_k8s_migration_soft_deletes_the_hosts_active_directory_connection()
        {
            using (var db = Destination())
            {
                db.DirectoryConnections.Add(new DirectoryConnection { PartitionId = _host.Id, Type = "ad", Configuration = "{}" });
                db.SaveChanges();
            }

            await new K8SMigrator(Destination, 100, Log).MigrateAsync();

            using var check = Destination();
            Assert.True(check.DirectoryConnections.IgnoreQueryFilters().Single().IsDeleted);
        }

        [Fact]
        public async Task Saml2_certificates_in_the_store_are_written_to_files_that_the_provider_then_names()
        {
            using var key = RSA.Create(2048);
            using var certificate = new CertificateRequest("CN=saml2-k8s-test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(certificate);
            try
            {
                var inStore = new X509CertificateLocation { StoreName = StoreName.My, StoreLocation = StoreLocation.CurrentUser, ThumbPrint = certificate.Thumbprint };
                var missing = new X509CertificateLocation { StoreName = StoreName.My, StoreLocation = StoreLocation.CurrentUser, ThumbPrint = "00" };
                using (var db = Destination())
                {
                    db.ExternalIdentityProviders.Add(new ExternalIdentityProvider
                    {
                        PartitionId = _host.Id, AuthenticationScheme = "Saml2",
                        Settings = JsonConvert.SerializeObject(new Saml2ProviderSettings { SigningCertificateLocation = missing, ServiceCertificateLocation = inStore }),
                    });
                    db.SaveChanges();
                }
                var certificates = new CertificateService(Microsoft.Extensions.Options.Options.Create(new AppSettings { Saml2ValidCertificateOnly = false }));

                await new K8sSaml2Migrator(Log, Destination, certificates).MigrateAsync();

                using var check = Destination();
                var settings = JsonConvert.DeserializeObject<Saml2ProviderSettings>(check.ExternalIdentityProviders.Single().Settings);
                Assert.Null(settings.SigningCertificateLocation.Filename);
                var service = settings.ServiceCertificateLocation;
                Assert.Null(service.StoreName);
                using var written = X509CertificateLoader.LoadPkcs12FromFile(service.Filename, service.FilePassword);
                Assert.Equal(certificate.Thumbprint, written.Thumbprint);
                Assert.True(written.HasPrivateKey);
            }
            finally
            {
                store.Remove(certificate);
                if (Directory.Exists(K8sSaml2Migrator.CertificatesFolder))
                {
                    Directory.Delete(K8sSaml2Migrator.CertificatesFolder, true);
                }
            }
        }
    }
}
