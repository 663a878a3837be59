using System.Activities.Presentation;
using static UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners.DesignerContent;

namespace UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.ActivityDesigners
{
    /// <summary>
    /// The designer of an activity whose type could not be loaded: it only tells so; the
    /// activity's properties stay as the workflow file holds them.
    /// </summary>
    public class UnresolvedActivityDesigner : ActivityDesigner
    {
        public UnresolvedActivityDesigner()
        {
            Content = CreateLabel(LocalizationResources.strings.MissingActivityTitle);
        }
    }
}
