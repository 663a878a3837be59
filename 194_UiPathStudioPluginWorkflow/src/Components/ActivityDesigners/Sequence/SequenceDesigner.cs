using System.Activities.Presentation;
using System.Activities.Statements;

namespace UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners.Sequence
{
    /// <summary>
    /// The plug-in's designer of a Sequence (used when the profile overrides the framework's): the
    /// sequence's activities, one under the other, where more can be dropped.
    /// </summary>
    public class SequenceDesigner : ActivityDesigner
    {
        public SequenceDesigner()
        {
            Content = DesignerContent.CreateItemsPresenter(this, nameof(System.Activities.Statements.Sequence.Activities), LocalizationResources.strings.SequenceDescription);
        }
    }
}
