/*
 * Tracks recently used activities in a list read from and written to the recents XML file, with
 * Initialize queued on the dispatcher by the constructor. AddRecent puts an activity at the front
 * and saves right away. SetAllowedActivities passes the cap of ten to the base class.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal sealed class RecentActivitiesService : ActivitiesServiceBase, IRecentActivitiesService
    {
        public const string RecentsRootKey = "Recents";
        private const int MaxRecents = 10;
        private readonly IPathConstants _pathConstants;

        public RecentActivitiesService(IFileSystem fileSystem,
            IPathConstants pathConstants,
            IDispatcherService dispatcherService) : base(fileSystem)
        {
            _pathConstants = pathConstants;

            dispatcherService.BeginInvoke(() => Initialize(), true);
        }

        public override IReadOnlyCollection<ActivityModel> GetCurrentActivities()
        {
            // No sorting is applied, so entries keep list order, which puts the newest use first.
            return _activities.Where(a => a.AllowedInToolbox).Select(f => f.Model).ToList();
        }

        public override void Initialize()
        {
            _activities = new UniqueLinkedList<PersistentActivityModel>();

            Load(_pathConstants.RecentActivitiesXml, false);
        }

        public void AddRecent(ActivityModel newActivity)
        {
            // A null activity is ignored and causes no save.
            if (newActivity == null) return;

            var persistentActivity = new PersistentActivityModel
            {
                Model = newActivity,
                AllowedInToolbox = false
            };

            // New entries go to the front and start hidden from the toolbox until
            // SetAllowedActivities allows them.
            _activities.AddFirstUnique(persistentActivity);

            Save(RecentsRootKey, _pathConstants.RecentActivitiesXml, false);
        }

        public void SetAllowedActivities(IReadOnlyCollection<ActivityModel> allowedActivities)
        {
            // MaxRecents (10) is handed to the base overload as its limit.
            SetAllowedActivities(allowedActivities, MaxRecents);
        }
    }
}
