/*
 * Two settable strings, ConnectionString and ConnectionStringFile, for option types.
 */
namespace DataMigrator.Cli.Options;

public interface IConnectionStringParameter
{
    string ConnectionString { get; set; }

    string ConnectionStringFile { get; set; }
}
