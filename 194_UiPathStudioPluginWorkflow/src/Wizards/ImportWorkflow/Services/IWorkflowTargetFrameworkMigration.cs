/*
 * Contract that migrates a workflow file between target frameworks. Both framework arguments are
 * nullable.
 */
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Services
{
    public interface IWorkflowTargetFrameworkMigration
    {
        void Migrate(string fileName, TargetFramework? currentTargetFramework, TargetFramework? referencedTargetFramework);
    }
}
