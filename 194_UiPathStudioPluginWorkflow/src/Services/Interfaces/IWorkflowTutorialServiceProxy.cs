using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// The shell-side view of the workflow tutorial service: finds an activity of an open workflow
/// and reads, fixes and shows its properties for a tutorial step.
/// </summary>
public interface IWorkflowTutorialServiceProxy
{
    FindActivityResult FindActivity(FindActivityArgs args);

    PropertyInfo GetActivityProperty(FindActivityArgs args, string propertyName);

    void TryEnsureLiteral(FindActivityArgs args, string propertyName);

    bool TryScrollIntoView(FindActivityArgs args, bool setAsSelectedItem = false);
}
