using System.Linq;
using UiPath.NuGet;
using UiPath.Project;
using UiPath.Studio.Plugin.Shared.Workflow.Project;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services;

public interface IEmergencyMigrationService
{
    void PerformEmergencyMigration(IReadWorkflowProjectResult readResult);
}
