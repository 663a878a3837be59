/*
 * Shows a repository browser for a URL when IsAvailable allows it. The token cancels the wait, and
 * the settings can supply a title.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IRepoBrowser
    {
        bool IsAvailable();

        Task<IRepoBrowserResult> ShowRepoBrowser(string url, CancellationToken cancellationToken, ShowRepoBrowserSettings settings = null);
    }
}
