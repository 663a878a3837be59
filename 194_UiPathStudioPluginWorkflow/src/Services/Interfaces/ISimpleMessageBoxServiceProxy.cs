namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The workflow domain's message boxes as the other domain reaches them: the same service,
    /// registered under this name for the cross-domain side.
    /// </summary>
    public interface ISimpleMessageBoxServiceProxy : ISimpleMessageBoxService
    {
    }
}
