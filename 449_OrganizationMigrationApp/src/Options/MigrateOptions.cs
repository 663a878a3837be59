using CommandLine;

namespace OrganizationMigrationApp.Options;

/// <summary>
/// The "migrate" verb: moves organizations from a source identity database into the destination
/// one, creating each organization's tenants first; with --rollback it deletes them from the
/// destination again.
/// </summary>
[Verb("migrate", HelpText = "Move organizations from the source identity database to the destination one.")]
public class MigrateOptions
{
    [Option("sourceOrganizations", Required = true, HelpText = "Comma-separated organization (partition) IDs in the source identity database.")]
    public string? SourceOrganizations { get; set; }

    [Option("destinationOrganizations", Required = true, HelpText = "Comma-separated organization IDs in the destination identity database, paired by position with the source ones.")]
    public string? DestinationOrganizations { get; set; }

    [Option("sourceIdentityConnectionString", Required = true, HelpText = "Connection string of the source identity database.")]
    public string? SourceIdentityConnectionString { get; set; }

    [Option("destinationConnectionString", Required = true, HelpText = "Connection string of the destination identity database.")]
    public string? DestinationConnectionString { get; set; }

    [Option("sourceOrchestratorConnectionString", Required = true, HelpText = "Connection string of the source orchestrator database.")]
    public string? SourceOrchestratorConnectionString { get; set; }

    [Option("platformUrl", HelpText = "Address of the platform that creates the tenants.")]
    public string? PlatformUrl { get; set; }

    [Option("omsS2sClientSecret", HelpText = "Secret of the organization management service's S2S client.")]
    public string? OmsS2sClientSecret { get; set; }

    [Option("rollback", Default = false, HelpText = "Delete the organizations from the destination database instead.")]
    public bool RunRollback { get; set; }

    [Option("migrateMsiToSf", Default = false, HelpText = "After the move, migrate the installation's host data for the cluster deployment.")]
    public bool MigrateMsiToSf { get; set; }

    [Option("batchSize", Default = 1000, HelpText = "Rows per batch of the host data migration.")]
    public int BatchSize { get; set; }

    [Option("validCertificateOnly", Default = true, HelpText = "Accept only valid SAML2 certificates from the certificate store.")]
    public bool ValidCertificateOnly { get; set; }
}
