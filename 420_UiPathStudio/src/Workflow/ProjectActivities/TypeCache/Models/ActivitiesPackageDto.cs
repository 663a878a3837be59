/*
 * Carries one activities package from a search result: its identity, display data, counts of found
 * activities and triggers, category flags and target platforms.
 */
namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public sealed class ActivitiesPackageDto
    {
        /// <summary>
        /// Serves as the key in the dictionary built by
        /// ActivitiesSearchResultsDto.GetPackagesDictionary.
        /// </summary>
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string IconUrl { get; set; }
        public string SvgIconUrl { get; set; }
        public int FoundActivitiesCounter { get; set; }
        public int FoundTriggersCounter { get; set; }
        public bool IsDefaultForCategory { get; set; }
        public string PackageCategoryDisplayName { get; set; }
        public bool HasActivities { get; set; }
        public bool HasTriggers { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string DapId { get; set; }
        public bool IsExperimental { get; set; }
        /// <summary>
        /// True only when DapId has at least one character; a null or empty DapId gives false.
        /// </summary>
        public bool IsDynamicActivityPackage => !string.IsNullOrEmpty(this.DapId);
        public TargetPlatformDto[] TargetPlatforms { get; set; }
        public string ConnectorKey { get; set; }
    }
}
