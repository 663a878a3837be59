using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shell.NewItemWizard
{
    /// <summary>
    /// One target framework choice of the new item wizard: its name, its description and the framework.
    /// </summary>
    public sealed class NewItemWizardTargetFrameworkViewModel
    {
        public string DisplayName { get; set; }

        public string Description { get; set; }

        public TargetFramework Value { get; set; }
    }
}
