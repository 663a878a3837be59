namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models
{
    /// <summary>The mark that a designer shows on one of its activities (by its IdRef).</summary>
    public class MarkedModelItem
    {
        public MarkedModelItem(string activityId, ActivityMarkType markType)
        {
            ActivityId = activityId;
            MarkType = markType;
        }

        public string ActivityId { get; }

        public ActivityMarkType MarkType { get; }
    }
}
