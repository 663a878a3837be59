using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// The Business profile's designer decorations: the header message goes once the workflow is changed (the
    /// profile's HideDesignerHeaderMesssageBehavior asks for it). No designer of this version shows a header
    /// message, so there is none to hide.
    /// </summary>
    public class BusinessDesignerDecoratorService : IDesignerDecoratorService
    {
        public void HideHeaderMessage(string designerId)
        {
        }
    }
}
