using System.Activities.Presentation;
using System.Activities.Statements;
using static UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners.DesignerContent;

namespace UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.ActivityDesigners
{
    /// <summary>
    /// The plug-in's designer of an If: its condition, then the activity run when it holds and the
    /// one run when it doesn't.
    /// </summary>
    public class IfDesigner : ActivityDesigner
    {
        public IfDesigner()
        {
            Content = Stack(
                CreateLabel(LocalizationResources.strings.If_ConditionDescription),
                CreateArgumentBox(this, nameof(If.Condition), typeof(bool), "In", LocalizationResources.strings.If_ConditionDescription),
                CreateLabel(nameof(If.Then)),
                CreateItemPresenter(this, nameof(If.Then), nameof(If.Then)),
                CreateLabel(nameof(If.Else)),
                CreateItemPresenter(this, nameof(If.Else), nameof(If.Else)));
        }
    }
}
