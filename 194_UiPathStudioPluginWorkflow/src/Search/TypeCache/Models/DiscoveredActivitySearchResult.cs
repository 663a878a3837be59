/*
 * Turns an activity that the online type cache found, but that is not installed yet, into a search
 * result for the command palette. Create copies the model's names, package data and icon into the
 * result and marks it as discovered. CreateSearchInfo later rebuilds the lookup data from the
 * stored id and icon.
 */
using System.Collections.Generic;

using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models
{
    public sealed class DiscoveredActivitySearchResult : ActivitySearchResult
    {
        public DiscoveredActivitySearchResult(
            SearchResultId id,
            string name,
            string description,
            IEnumerable<string> tags,
            string locationId,
            double relevance,
            string scopeActivityFullName,
            ActivityAnalytics analytics = null)
            : base(id, name, description, tags, locationId, relevance, scopeActivityFullName, analytics) { }

        public string PackageId { get; set; }

        public string PackageVersion { get; set; }

        public string SvgIcon { get; set; }

        /// <summary>
        /// The object initializer runs after the base constructor, so its Description replaces the
        /// model description passed in. The result therefore shows the installable node followed by
        /// the package display name. Every discovered activity gets the same relevance of 2 and the
        /// single Activity tag.
        /// </summary>
        public static DiscoveredActivitySearchResult Create(
            ActivityModel activityModel,
            string locationId = null,
            AddActivityTrigger addActivityTrigger = AddActivityTrigger.Search)
            => new(
                new ActivitySearchResultId()
                {
                    ActivityTypeName = activityModel.SearchClassName,
                    ActivityAssemblyQualifiedName = activityModel.ClassName,
                    AnalyticsFriendlyName = "CommandPalette_UsedDiscoveredActivity"
                },
                activityModel.Name,
                activityModel.Description,
                new[] { "Activity" },
                locationId,
                2,
                null)
            {
                Description = $"{strings.ActivitiesToolWindow_InstallableNode} > {activityModel.PackageDisplayName}",
                Priority = ActivitySearchResultPriority.Discovered,
                LocationId = locationId,
                PackageId = activityModel.PackageName,
                PackageVersion = activityModel.PackageVersion,
                SvgIcon = activityModel.SvgIconUrl,
                Analytics = new() { Source = ActivitySource.Registry, Trigger = addActivityTrigger }
            };

        /// <summary>
        /// Reads both names back from the id built in Create. There the type name is the short
        /// class name and the assembly-qualified name is the full name from the model.
        /// </summary>
        public override ActivitySearchInfo CreateSearchInfo()
            => new()
            {
                ActivityAssemblyQualifiedName = ActivitySearchResultId.ActivityAssemblyQualifiedName,
                ActivityTypeName = ActivitySearchResultId.ActivityTypeName,
                SvgIcon = SvgIcon,
            };
    }
}
