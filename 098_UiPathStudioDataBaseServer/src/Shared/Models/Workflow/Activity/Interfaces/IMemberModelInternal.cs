namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces
{
    /// <summary>
    /// A member of a parsed activity with the name it is declared under; the display name may differ.
    /// </summary>
    public interface IMemberModelInternal : IMemberModel
    {
        string Name { get; }
    }
}
