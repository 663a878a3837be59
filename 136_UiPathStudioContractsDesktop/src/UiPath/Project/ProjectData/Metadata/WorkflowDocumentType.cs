namespace UiPath.Project.ProjectData.Metadata
{
    /// <summary>
    /// The kind of workflow that a document template makes.
    /// </summary>
    public enum WorkflowDocumentType
    {
        Workflow,
        Sequence,
        Flowchart,
        StateMachine,
        GlobalHandler,
        RPA
    }
}
