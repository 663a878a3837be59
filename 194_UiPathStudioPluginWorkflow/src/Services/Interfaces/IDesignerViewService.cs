namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The workflow domain's service over the views of the open designers; the details windows take
    /// it at construction.
    /// </summary>
    public interface IDesignerViewService
    {
    }
}
