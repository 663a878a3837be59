using UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners.Sequence;

namespace UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.ActivityDesigners
{
    /// <summary>
    /// The Business profile's designer of a Sequence: the sequence's activities, always shown (the
    /// sequence can't be collapsed), so it reads as the card that holds them.
    /// </summary>
    public class BusinessSequenceDesigner : SequenceDesigner
    {
        public BusinessSequenceDesigner()
        {
            Collapsible = false;
        }
    }
}
