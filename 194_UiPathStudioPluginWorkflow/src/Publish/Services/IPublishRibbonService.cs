using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Publish.Services
{
    /// <summary>
    /// Entry point for the publish feature invoked from Studio Ribbon.
    /// </summary>
    public interface IPublishRibbonService
    {
        /// <summary>
        /// Gets a PublishCommand which implements publishing.
        /// </summary>
        IAsyncCommand<PublishOutputType?> PublishCommand { get; }
    }
}
