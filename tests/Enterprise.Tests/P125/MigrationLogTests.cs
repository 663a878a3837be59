using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using Xunit;

namespace Enterprise.Tests.P125;

public class MigrationLogTests
{
    [Fact]
    public async Task AnImportedObjectIsFoundUnderItsOldIdentifier()
    {
        using var host = new ProjectMigrationHost();
        var logs = host.Get<IObjectMigrationLogService>();
        await logs.CreateAsync(new CreateObjectMigrationLog
        {
            EntityType = MigrationEntityType.TestCase, Status = MigrationStatus.Completed,
            ProjectMigrationJobId = host.JobId, ProjectId = host.ProjectId,
            OldObjectIdentifier = "old-1", NewObjectIdentifier = "new-1", EntityName = "Login"
        });

        var found = await logs.GetAsync(new ObjectMigrationLogRequestModel
        {
            ProjectMigrationJobId = host.JobId, EntityType = MigrationEntityType.TestCase,
            OldObjectIdentifier = "old-1", Top = 1
        });

        Assert.Equal("new-1", Assert.Single(found.Data).NewObjectIdentifier);
    }
}
