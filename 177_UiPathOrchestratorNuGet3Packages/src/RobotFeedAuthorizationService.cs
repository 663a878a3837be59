using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.NuGet3.Server;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Feeds;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.NuGet3.Packages
{
    /// <summary>
    /// On process feeds, the tenant's or a folder's (a personal workspace's feed is a process folder
    /// feed), a robot session may read a package only when a release ties that package to the robot.
    /// </summary>
    internal sealed class RobotFeedAuthorizationService : FeedAuthorizationService
    {
        private readonly ReleasesManager _releaseManager;
        private readonly IUiSession _uiSession;

        public RobotFeedAuthorizationService(IFeedPermissionChecker permissionChecker, IUiSession uiSession, ReleasesManager releaseManager)
            : base(permissionChecker)
        {
            _releaseManager = releaseManager;
            _uiSession = uiSession;
        }

        public override async Task<bool> IsAuthorizedAsync(InternalFeedInfo feed, FeedPermission permission, string packageId = null)
        {
            // The base permission check must pass first; this class can only narrow access, never
            // widen it.
            bool isAuthorized = await base.IsAuthorizedAsync(feed, permission, packageId);
            if (!isAuthorized)
            {
                return false;
            }

            if (feed.Purpose == FeedType.Processes || feed.Purpose == FeedType.ProcessFolder)
            {
                string robotKey = _uiSession.RobotKey;
                // Only reads made with a robot key are narrowed; users and write permissions keep
                // the base result.
                if ((permission == FeedPermission.Metadata || permission == FeedPermission.Download) && robotKey != null)
                {
                    return await _releaseManager.AnyWithProcessAndRobotAsync(packageId, robotKey);
                }
            }

            return true;
        }
    }
}
