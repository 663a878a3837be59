namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// Owns an open workflow designer and hands out the services of its editing context; null for
    /// a service the designer does not have.
    /// </summary>
    public interface IDesignerOwner
    {
        T GetService<T>() where T : class;
    }
}
