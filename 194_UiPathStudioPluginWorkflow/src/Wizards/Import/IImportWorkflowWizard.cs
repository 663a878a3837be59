using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Wizards.Import;

/// <summary>The project tree's "import workflows" action: offered on the tree's items, it copies chosen workflow files into the project.</summary>
public interface IImportWorkflowWizard : IActionUiService<IProjectItem>
{
}
