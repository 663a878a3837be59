namespace UiPath.Orchestrator.Analytics.Core.Model
{
    /// <summary>
    /// A queue of a queue group, and the cube the group's table goes to (vwQueueGroups).
    /// </summary>
    public class UiQueueGroupView
    {
        public string Cube { get; set; }

        public string GroupName { get; set; }
    }
}
