/*
 * Names the feed operations that can be gated and declares an async check of one permission on a
 * feed, optionally for one package id.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server {
    public enum FeedPermission
    {
        Metadata,
        Download,
        Upload,
        Relist,
        Delete,
    }
	
    public interface IFeedAuthorizationService {
        Task<bool> IsAuthorizedAsync(InternalFeedInfo feed, FeedPermission permission, string packageId = null);
    }
}
