/*
 * Holds one package entry as deserialized from the type cache package list and search responses,
 * with display data, icon URLs and counts of found activities and triggers.
 */
namespace UiPath.Studio.Orchestrator.TypeCache.Models;

public sealed class ActivitiesPackageDto
{
    /// <summary>
    /// Key used to merge packages in GetPackagesDictionary.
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
}
