/*
 * Settable domain, username and password properties for option types.
 */
namespace DataMigrator.Cli.Options;

public interface IActiveDirectoryParameter
{
    string ActiveDirectoryDomain { get; set; }

    string ActiveDirectoryUsername { get; set; }

    string ActiveDirectoryPassword { get; set; }
}
