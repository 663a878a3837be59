/*
 * Helpers that change a definition's listing state and read its delimited text fields as lists.
 * Unlist and Relist update Published together with Listed, and do nothing when the package is
 * already in the requested state. Tags, authors and owners are split on commas, semicolons, tabs
 * and line breaks.
 */
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.NuGet3.Protocol.JsonApi;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.NuGet3.Server.Stores
{
    internal static class UiPackageDefinitionExtensions
    {
        private static readonly char[] SplitChars = { ',', ';', '\t', '\n', '\r' };

        public static void Unlist(this UiPackageDefinition pkg)
        {
            if (pkg.Listed)
            {
                pkg.Listed = false;
                // Published is overwritten with a fixed early date, so the earlier publish time is
                // lost.
                pkg.Published = new DateTime(1900, 1, 1);
            }
        }

        public static void Relist(this UiPackageDefinition pkg)
        {
            if (!pkg.Listed)
            {
                pkg.Listed = true;
                // Published then reflects the relist moment in UTC, not the first release.
                pkg.Published = DateTime.UtcNow;
            }
        }

        public static int GetDownloads(this UiPackageDefinition pkg)
        {
            // Negative stored counts are clamped, e.g. -5 becomes 0 while 12 stays 12.
            return Math.Max(0, pkg.DownloadCount);
        }

        public static List<string> GetTags(this UiPackageDefinition pkg)
        {
            return SplitOrEmpty(pkg.Tags);
        }

        public static List<string> GetAuthors(this UiPackageDefinition pkg)
        {
            return SplitOrEmpty(pkg.Authors);
        }

        public static List<string> GetOwners(this UiPackageDefinition pkg)
        {
            return SplitOrEmpty(pkg.Owners);
        }

        public static List<DependencyGroupItem> GetDependencyGroups(this UiPackageDefinition pkg)
        {
            return DependencyUtility.Unflatten(pkg.Dependencies);
        }

        public static bool HasAnyLatestFlag(this UiPackageDefinition pkg)
        {
                // True if any of the four SemVer1 or SemVer2 latest flags is set.
                return pkg.SemVer1IsLatest || pkg.SemVer1IsAbsoluteLatest || pkg.SemVer2IsLatest || pkg.SemVer2IsAbsoluteLatest;
        }


        private static List<string> SplitOrEmpty(string value)
        {
            // Null or empty gives an empty list; empty pieces are dropped, so "a,,b;\r\nc" gives
            // a, b, c, but spaces are kept, so "a, b" gives "a" and " b".
            return !string.IsNullOrEmpty(value)
                ? new List<string>(value.Split(SplitChars, StringSplitOptions.RemoveEmptyEntries))
                : new List<string>(0);
        }
    }
}
