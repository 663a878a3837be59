using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Serilog;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace DataMigrator.Cli.Migrators;

/// <summary>
/// The cluster (k8s) deployment has no Windows certificate store: each SAML2 provider's
/// certificates that are found in the store are written to files (the signing certificate as a
/// public .cer, the service certificate with its private key as a .pfx under a new password), and
/// the provider's settings point at those files.
/// </summary>
public class K8sSaml2Migrator : IMigrator
{
    private const string MigratorName = "k8s SAML2 certificates";
    public const string CertificatesFolder = "Saml2Certificates";

    private readonly ILogger _logger;
    private readonly Func<ApplicationDbContext> _destinationDbContextFactory;
    private readonly CertificateService _certificateService;

    public K8sSaml2Migrator(ILogger logger, Func<ApplicationDbContext> destinationDbContextFactory, CertificateService certificateService)
    {
        _logger = logger;
        _destinationDbContextFactory = destinationDbContextFactory;
        _certificateService = certificateService;
    }

    public async Task MigrateAsync()
    {
        _logger.Information("Starting migration for {migratorName}", MigratorName);
        using var destinationDbContext = _destinationDbContextFactory.Invoke();
        var providers = await destinationDbContext.ExternalIdentityProviders
            .Where(p => p.AuthenticationScheme == "Saml2")
            .ToListAsync();

        foreach (var provider in providers)
        {
            var settings = string.IsNullOrEmpty(provider.Settings) ? null : JsonConvert.DeserializeObject<Saml2ProviderSettings>(provider.Settings);
            if (settings == null)
            {
                continue;
            }

            var changed = ExportFromStore(settings.SigningCertificateLocation, $"{provider.PartitionId}-{provider.Id}-signing.cer", withPrivateKey: false);
            changed |= ExportFromStore(settings.ServiceCertificateLocation, $"{provider.PartitionId}-{provider.Id}-service.pfx", withPrivateKey: true);
            if (changed)
            {
                provider.Settings = JsonConvert.SerializeObject(settings);
            }
        }

        await destinationDbContext.SaveChangesAsync();
        _logger.Information("Finished migration for {migratorName}", MigratorName);
    }

    private bool ExportFromStore(X509CertificateLocation location, string fileName, bool withPrivateKey)
    {
        // Locations that already name a file are kept as they are.
        if (location == null || !string.IsNullOrWhiteSpace(location.Filename))
        {
            return false;
        }

        using var certificate = _certificateService.GetCertificate(location);
        if (certificate == null)
        {
            _logger.Warning("SAML2 certificate {thumbprint} was not found in the certificate store.", location.ThumbPrint);
            return false;
        }

        Directory.CreateDirectory(CertificatesFolder);
        var path = Path.GetFullPath(Path.Combine(CertificatesFolder, fileName));
        string password = null;
        if (withPrivateKey && certificate.HasPrivateKey)
        {
            password = Convert.ToBase64String(RandomNumberGenerator.GetBytes(24));
            File.WriteAllBytes(path, certificate.Export(X509ContentType.Pfx, password));
        }
        else
        {
            File.WriteAllBytes(path, certificate.Export(X509ContentType.Cert));
        }

        location.Filename = path;
        location.FilePassword = password;
        location.StoreName = null;
        location.StoreLocation = null;
        _logger.Information("SAML2 certificate {thumbprint} written to {path}.", location.ThumbPrint, path);
        return true;
    }
}
