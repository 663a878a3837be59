/*
 * Package metadata as listed from a feed: descriptive fields, optional download count and publish
 * date, icon, license and project links, and dependencies. Instances are comparable for ordering.
 * Versions is the only settable member, so it can be assigned separately from the other fields.
 */
using System;
using System.Collections.Generic;

namespace UiPath.PackageExplorer.Core.Models.Interfaces
{
    public interface IPackageInfo : System.IComparable<IPackageInfo>
    {
        string Id { get; }
        string Title { get; }
        string Description { get; }
        string Version { get; }
        bool IsPrerelease { get; }
        string Author { get; }
        string Owner { get; }
        string Tags { get; }
        long? DownloadCount { get; }
        Uri IconUrl { get; }
        Uri LicenseUrl { get; }
        bool RequireLicenseAcceptance { get; }
        Uri ProjectUrl { get; }
        DateTime? PublishedDate { get; }
        IReadOnlyCollection<IPackageDependencyInfo> Dependencies { get; }
        IEnumerable<string> Versions {get; set;}
    }
}
