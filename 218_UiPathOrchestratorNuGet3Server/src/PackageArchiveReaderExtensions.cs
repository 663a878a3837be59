/*
 * Turns a NuGet package archive into a new package definition record for a feed, reading the
 * archive's nuspec manifest into the record's fields. ToComparableString gives each version a
 * fixed-width text key, so versions can be ordered by comparing strings. Dependency groups are
 * stored in the pipe-separated form produced by DependencyUtility.Flatten.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;

using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;

using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.NuGet3.Server
{
    public static class PackageArchiveReaderExtensions
    {
        /// <summary>
        /// The record starts listed, with zero downloads and all four latest-version flags false.
        /// The created, updated and published times are set to the current UTC time. A null
        /// feed.Tenant gives a null TenantId.
        /// </summary>
        public static UiPackageDefinition ReadPackageDefinition([NotNull] this PackageArchiveReader reader, InternalFeedInfo feed)
        {
            var entity = new UiPackageDefinition
            {
                TenantId = feed.Tenant?.Id,
                FeedId = feed.Id,
                Created = DateTime.UtcNow, 
                LastUpdated = DateTime.UtcNow, 
                Listed = true,
                Published = DateTime.UtcNow,
                DownloadCount = 0, 
                SemVer1IsAbsoluteLatest = false, 
                SemVer1IsLatest = false,
                SemVer2IsAbsoluteLatest = false, 
                SemVer2IsLatest = false
            };

            PopulateFromManifestMetadata(reader.GetNuspec(), entity);

            return entity;
        }
        
        /// <summary>
        /// Each numeric part is padded to ten digits so that text order matches numeric order, and
        /// numeric release labels are padded the same way. 1.2.3-beta.2 becomes "0000000001
        /// 0000000002 0000000003 0000000000 beta.0000000002", and 1.2.3 becomes "0000000001
        /// 0000000002 0000000003 0000000000.". Under ordinal comparison the space sorts before the
        /// period, so the prerelease orders before the release.
        /// </summary>
        public static string ToComparableString([NotNull] this NuGetVersion version)
        {
            var releaseLabels =
                version.ReleaseLabels.Select(label =>
                {
                    if (int.TryParse(label, out var num))
                    {
                        return num.ToString("D10", CultureInfo.InvariantCulture);
                    }
                    return label;
                });

            var sortableRelease = string.Join(".", releaseLabels);
            
            // Negative parts are clamped to zero before padding, because a minus sign would break
            // the fixed-width layout.
            return string.Format(CultureInfo.InvariantCulture,"{0:D10} {1:D10} {2:D10} {3:D10}{4}{5}", 
                Math.Max(0, version.Major),
                Math.Max(0, version.Minor),
                Math.Max(0, version.Patch),
                Math.Max(0, version.Revision),
                version.IsPrerelease ? ' ' : '.',
                sortableRelease);
        }

        private static void PopulateFromManifestMetadata([NotNull] Stream nuspecStream, UiPackageDefinition entity)
        {
            // Passing false to Manifest.ReadFrom skips schema validation of the nuspec.
            var manifestMetadata = Manifest.ReadFrom(nuspecStream, false).Metadata;
            entity.Identifier = manifestMetadata.Id;
            entity.Title = manifestMetadata.Title;
            entity.Version = manifestMetadata.Version.ToFullString();
            entity.NormalizedVersion = manifestMetadata.Version.ToLowerNormalizedString();
            entity.ComparableVersion = manifestMetadata.Version.ToComparableString();
            entity.IsPrerelease = manifestMetadata.Version.IsPrerelease;
            entity.IsSemVer2 = manifestMetadata.IsSemVer2();
            entity.Copyright = manifestMetadata.Copyright;
            entity.Tags = manifestMetadata.Tags;
            entity.RequireLicenseAcceptance = manifestMetadata.RequireLicenseAcceptance;
            entity.DevelopmentDependency = manifestMetadata.DevelopmentDependency;
            entity.Description = manifestMetadata.Description;
            entity.Summary = manifestMetadata.Summary;
            entity.ReleaseNotes = manifestMetadata.ReleaseNotes;
            entity.Language = manifestMetadata.Language;
            // Authors and owners are each stored as one comma-joined string. The URL fields stay
            // null when the manifest omits them.
            entity.Authors = string.Join(",", manifestMetadata.Authors);
            entity.Owners = string.Join(",", manifestMetadata.Owners);
            entity.IconUrl = manifestMetadata.IconUrl?.ToString();
            entity.LicenseUrl = manifestMetadata.LicenseUrl?.ToString();
            entity.ProjectUrl = manifestMetadata.ProjectUrl?.ToString();
            entity.MinClientVersion = manifestMetadata.MinClientVersionString;
            entity.Dependencies = manifestMetadata.DependencyGroups.Flatten();
        }

        /// <summary>
        /// A package counts as SemVer 2 when its own version is SemVer 2 or when any dependency's
        /// version range refers to a SemVer 2 version.
        /// </summary>
        private static bool IsSemVer2([NotNull] this ManifestMetadata manifestMetadata)
        {
            return manifestMetadata.Version.IsSemVer2
                   || manifestMetadata.DependencyGroups.SelectMany(x => x.Packages).Any(x => x.VersionRange.IsSemVer2());
        }
    }
}
