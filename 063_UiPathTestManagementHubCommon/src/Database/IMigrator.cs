/*
 * Contract for registering migration services into DI from given settings.
 */
namespace UiPath.TestManagementHub.Common.Database;

using Microsoft.Extensions.DependencyInjection;

public interface IMigrator
{
    void AddMigrationServices(IServiceCollection services, MigrationSettings migrationSettings);
}
