namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// Owns an open workflow designer and hands out the services of its editing context; null for
    /// a service the designer does not have.
    /// </summary>
    public interface IDesignerOwner
    {
        /// <summary>The designer's id, which the designer's decorations are kept under.</summary>
        string UniqueId { get; }

        /// <summary>The workflow file that the designer shows.</summary>
        string FilePath { get; }

        T GetService<T>() where T : class;
    }
}
