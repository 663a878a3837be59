/*
 * Three actions; Add is zero as the first enum member.
 */
namespace DataMigrator.Cli.Migrators.ConfigMigrator;

public enum ConfigurationAction
{
    Add,
    Remove,
    Clear,
}
