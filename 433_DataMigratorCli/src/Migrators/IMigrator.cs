/*
 * Single-method contract for one asynchronous migration run, taking no arguments.
 */
namespace DataMigrator.Cli.Migrators;

public interface IMigrator
{
    Task MigrateAsync();
}
