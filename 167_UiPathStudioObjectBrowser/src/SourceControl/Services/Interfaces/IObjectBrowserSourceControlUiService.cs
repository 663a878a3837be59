/*
 * Declares source-control UI helpers: enumerating action descriptions for an object node model or
 * for a path, and asynchronously fetching an image badge for a node model.
 */
namespace UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Media;
    using Contracts.Desktop;
    using UiPath.Studio.ObjectBrowser.NodeModels;

    public interface IObjectBrowserSourceControlUiService
    {
        IEnumerable<ActionControlDescription> EnumerateActions(IObjectNodeModel model);

        IEnumerable<ActionControlDescription> EnumerateActions(string path);

        Task<ImageSource> GetSourceControlBadge(IObjectNodeModel model);
    }
}
