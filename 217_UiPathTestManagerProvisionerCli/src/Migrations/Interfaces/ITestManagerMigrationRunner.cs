/*
 * Connection-string parameters are set fluently, because the setter returns the runner itself, and
 * migrations then run asynchronously against an AppSettings object.
 */
using System.Threading.Tasks;
using UiPath.TestManager.Provisioner.Cli.DTOs;

namespace UiPath.TestManager.Provisioner.Cli.Migrations.Interfaces
{
    public interface ITestManagerMigrationRunner
    {
        ITestManagerMigrationRunner WithConnectionStringParameters(ConnectionStringParameters parameters);
        Task<bool> RunMigrationsAsync(AppSettings appSettings);
    }
}
