/*
 * Keeps the user's favorite activities as an in-memory list of persistent entries, read from and
 * written to the favorites XML file named by the path constants. The constructor only queues
 * Initialize on the dispatcher. When it runs, Initialize rebuilds the list, loads the file, and
 * seeds three built-in statements if the load produced nothing. AddFavorite and RemoveFavorite
 * change the list and save it at once. GetCurrentActivities shows only entries allowed in the
 * toolbox, sorted by name.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal sealed class FavoriteActivitiesService : ActivitiesServiceBase, IFavoriteActivitiesService
    {
        public const string FavoritesRootKey = "Favorites";
        private readonly IPathConstants _pathConstants;

        public FavoriteActivitiesService(IFileSystem fileSystem,
            IPathConstants pathConstants,
            IDispatcherService dispatcherService) : base(fileSystem)
        {
            _pathConstants = pathConstants;

            // Loading is queued on the dispatcher instead of run inline, so the list is filled
            // only after that queued call runs.
            dispatcherService.BeginInvoke(() => Initialize(), true);
        }

        public override IReadOnlyCollection<ActivityModel> GetCurrentActivities()
        {
            // Entries with AllowedInToolbox false, including the seeded defaults, stay in the list
            // but are not returned here.
            return _activities.Where(a => a.AllowedInToolbox)
                .Select(f => f.Model)
                .OrderBy(m => m.Name)
                .ToList();
        }

        public override void Initialize()
        {
            // A new list replaces any earlier one, so a second Initialize drops in-memory entries
            // and reloads them from the file.
            _activities = new UniqueLinkedList<PersistentActivityModel>();

            Load(_pathConstants.FavoriteActivitiesXml, true);

            // Runs after Load on purpose: any favorite read from the file makes
            // AddPredefinedFavorites return early.
            AddPredefinedFavorites();
        }

        public void AddFavorite(ActivityModel newActivity, bool allowedInToolbox = false)
        {
            var persistentActivity = new PersistentActivityModel
            {
                Model = newActivity,
                AllowedInToolbox = allowedInToolbox
            };

            // New favorites are appended, so the stored order is insertion order; the name sort
            // only applies to GetCurrentActivities.
            _activities.AddLast(persistentActivity);
            Save(FavoritesRootKey, _pathConstants.FavoriteActivitiesXml, true);
        }

        public void RemoveFavorite(ActivityModel oldActivity)
        {
            if (oldActivity == null)
                return;

            // Matches by ClassName, not by reference, so a different ActivityModel instance for
            // the same class still removes the entry.
            foreach (var activity in _activities)
                if (string.Equals(activity.Model.ClassName, oldActivity.ClassName))
                {
                    _activities.Remove(activity);
                    // Only the first match is removed, and the loop stops right after changing the
                    // list it is enumerating.
                    break;
                }

            // The save runs even when no entry matched.
            Save(FavoritesRootKey, _pathConstants.FavoriteActivitiesXml, false);
        }

        private void AddPredefinedFavorites()
        {
            // Seeding happens only on an empty list, so saved favorites are never mixed with the
            // defaults.
            if (_activities.Count > 0)
                return;

            // Each default stores only a ClassName built from the activity type's
            // assembly-qualified name and is kept out of the toolbox.
            var assign = new PersistentActivityModel
            {
                Model = new ActivityModel
                {
                    ClassName = ActivityModelHelper.NameWithNamespace(
                        typeof(System.Activities.Statements.Assign).AssemblyQualifiedName)
                },
                AllowedInToolbox = false
            };

            _activities.AddLast(assign);

            var sequence = new PersistentActivityModel
            {
                Model = new ActivityModel
                {
                    ClassName = ActivityModelHelper.NameWithNamespace(
                        typeof(System.Activities.Statements.Sequence).AssemblyQualifiedName)
                },
                AllowedInToolbox = false
            };

            _activities.AddLast(sequence);

            var writeLine = new PersistentActivityModel
            {
                Model = new ActivityModel
                {
                    ClassName = ActivityModelHelper.NameWithNamespace(
                        typeof(System.Activities.Statements.WriteLine).AssemblyQualifiedName)
                },
                AllowedInToolbox = false
            };

            _activities.AddLast(writeLine);
        }
    }
}
