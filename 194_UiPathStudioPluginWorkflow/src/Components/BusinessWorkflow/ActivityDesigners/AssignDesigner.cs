using System.Activities.Presentation;
using System.Activities.Statements;
using static UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners.DesignerContent;

namespace UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.ActivityDesigners
{
    /// <summary>
    /// The plug-in's designer of an Assign: the location written to and the value written there.
    /// </summary>
    public class AssignDesigner : ActivityDesigner
    {
        public AssignDesigner()
        {
            Content = Stack(
                CreateLabel(LocalizationResources.strings.AssignToDisplayName),
                CreateArgumentBox(this, nameof(Assign.To), typeof(object), "Out", LocalizationResources.strings.AssignToDisplayName),
                CreateLabel(LocalizationResources.strings.AssignValueDisplayName),
                CreateArgumentBox(this, nameof(Assign.Value), typeof(object), "In", LocalizationResources.strings.AssignValueDisplayName));
        }
    }
}
