namespace UiPath.Orchestrator.Analytics.Core.Model
{
    /// <summary>
    /// A process of a process group, and the cube the group's table goes to (vwProcessGroups).
    /// </summary>
    public class UiProcessGroupView
    {
        public string Cube { get; set; }

        public string GroupName { get; set; }
    }
}
