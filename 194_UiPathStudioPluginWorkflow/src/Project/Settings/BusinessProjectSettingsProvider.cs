/*
 * Serves business projects by registering only the two PiP toggles from its parent. It skips the
 * pause, background-process, persistence and modern-behavior toggles, and unregistering removes
 * only those two.
 */
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings
{
    class BusinessProjectSettingsProvider : DevelopmentProjectSettingsProvider
    {
        public BusinessProjectSettingsProvider(BaseProjectSettingsProviderServices services) : base(services)
        {
        }

        public override void RegisterSettings(WorkflowProjectModel workflowProjectModel)
        {
            RegisterPiPSettings(workflowProjectModel);
        }

        public override void UnregisterSettings()
        {
            UnregisterPiPSettings();
        }
    }
}
