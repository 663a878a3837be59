/*
 * Database command parameters plus the required target Version for a rollback.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class DatabaseRollbackCommandParameters : DatabaseCommandParameters
{
    public long Version { get; set; }
}
