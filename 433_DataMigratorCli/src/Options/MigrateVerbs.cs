/*
 * Command verb strings for the CLI, with one constant for each command.
 */
namespace DataMigrator.Cli.Options;

public static class MigrateVerbs
{
    public const string Migrate = "migrate";

    public const string Install = "install";

    public const string Seed = "seed";

    public const string UpdateConfig = "update-config";

    public const string GetLatestMigrations = "get-latest-migrations";

    public const string Rollback = "rollback";

    /// <summary>
    /// The cloud verbs are single words without hyphens, unlike most other verbs here.
    /// </summary>
    public const string CloudInstall = "cloudinstall";

    public const string CloudMigrate = "cloudmigrate";

    public const string ProvisionClients = "provision-clients";

    /// <summary>
    /// The K8s constants map to verbs that start with kube-.
    /// </summary>
    public const string K8sSeed = "kube-seed";

    public const string K8sMigrate = "kube-migrate";

    /// <summary>
    /// The underscores in the constant name become hyphens in the verb.
    /// </summary>
    public const string Migrate_21_4 = "migrate-21-4";

    public const string AddHostAdmin = "add-host-admin";
    public const string EnableBasicAuth = "enable-basic-auth";
}
