/*
 * Serializes NuGet dependency groups into one pipe-separated string and parses that string back
 * into per-framework groups. Flatten writes one "id:range:framework" entry per package, or
 * "::framework" for a group with no packages, so empty groups survive the round trip. Unflatten
 * splits on '|', parses each entry with ParseDependency and regroups the entries by framework, so
 * Flatten's output is the input Unflatten expects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using NuGet.Packaging;
using NuGet.Versioning;

using UiPath.Orchestrator.NuGet3.Protocol.JsonApi;

namespace UiPath.Orchestrator.NuGet3.Server
{
    internal static class DependencyUtility
    {
        public static string Flatten(this IEnumerable<PackageDependencyGroup> dependencyGroups)
        {
            return string.Join("|", EnumerateDependencies(dependencyGroups));
        }

        /// <summary>
        /// Trace "A:1.0.0:net45|::netstandard2.0": the first entry puts A into a net45 group. The
        /// second creates a netstandard2.0 group with no items, which is returned with null
        /// Dependencies. Null or empty input returns an empty list.
        /// </summary>
        public static List<DependencyGroupItem> Unflatten(string dependencies)
        {
            if (string.IsNullOrEmpty(dependencies))
            {
                return new List<DependencyGroupItem>(0);
            }

            // Framework keys compare case-insensitively, so "NET45" and "net45" entries merge into
            // one group.
            var groups = new Dictionary<string, List<DependencyItem>>(StringComparer.OrdinalIgnoreCase);
            var groupSplit = dependencies.Split(GroupSplit, StringSplitOptions.RemoveEmptyEntries);

            foreach (var d in groupSplit)
            {
                string framework;
                string dependencyId;
                VersionRange versionRange;
                (framework, dependencyId, versionRange) = ParseDependency(d);
                
                List<DependencyItem> dependencyItems;
                if (!groups.TryGetValue(framework, out dependencyItems))
                {
                    dependencyItems = new List<DependencyItem>();
                    groups.Add(framework, dependencyItems);
                }

                // An entry with an empty id only registers its framework group. A repeated id
                // within a group keeps the first range seen, with ids compared case-insensitively.
                if (!string.IsNullOrEmpty(dependencyId) && !dependencyItems.Any(p => string.Equals(p.Id, dependencyId, StringComparison.OrdinalIgnoreCase)))
                {
                    dependencyItems.Add(new DependencyItem { Id = dependencyId, Range = versionRange });
                }
            }

            return groups
              .Select(x =>
                      new DependencyGroupItem
                          {
                              TargetFramework = string.IsNullOrEmpty(x.Key) ? null : x.Key,
                              Dependencies = x.Value.Count == 0 ? null : x.Value
                          })
              .ToList();
        }
        
        /// <summary>
        /// Splits one entry on ':' into id, range and framework, in that order. A blank or literal
        /// "null" range becomes VersionRange.All, and a blank or "null" framework becomes the empty
        /// string. An entry with no ':' throws InvalidOperationException, and VersionRange.Parse
        /// throws on range text it cannot read.
        /// </summary>
        private static (string, string, VersionRange) 
            ParseDependency(string dep)
        {
            var splitDependency = dep.Trim().Split(PartSplit, StringSplitOptions.None);
            var dependencyId = splitDependency[0];
            var versionRange = VersionRange.All;
            var targetFramework = string.Empty;
            
            if (splitDependency.Length > 1)
            {
                var versionRangeString = splitDependency[1];

                if (!string.IsNullOrWhiteSpace(versionRangeString) && !string.Equals(NullString, versionRangeString, StringComparison.OrdinalIgnoreCase))
                {
                    versionRange = VersionRange.Parse(versionRangeString);
                }

                if (splitDependency.Length > 2)
                {
                    var framework = splitDependency[2];

                    if (!string.IsNullOrWhiteSpace(framework) && !string.Equals(NullString, framework, StringComparison.OrdinalIgnoreCase))
                    {
                        targetFramework = framework;
                    }
                }

                return (targetFramework, dependencyId, versionRange);
            }

            throw new InvalidOperationException("Invalid dependency format");
        }
        
        private static readonly char[] GroupSplit = new char[] { '|' };
        private static readonly char[] PartSplit = new char[] { ':' };
        private const string NullString = "null";
        
        internal static IEnumerable<string> EnumerateDependencies(IEnumerable<PackageDependencyGroup> dependencyGroups)
        {
            foreach (var group in dependencyGroups)
            {
                // "any" is mapped to null so it formats as an empty framework field, which
                // Unflatten reads back as a group without a target framework.
                var frameworkShortName = group.TargetFramework.GetShortFolderName();
                
                if (string.Equals("any", frameworkShortName, StringComparison.OrdinalIgnoreCase))
                {
                    frameworkShortName = null;
                }

                if (!group.Packages.Any())
                {
                    yield return string.Format(CultureInfo.InvariantCulture, "::{0}", frameworkShortName);
                }
                else
                {
                    foreach (var p in group.Packages)
                    {
                        // A null VersionRange gives an empty middle field, which ParseDependency
                        // reads back as VersionRange.All.
                        yield return string.Format(CultureInfo.InvariantCulture,"{0}:{1}:{2}", p.Id, p.VersionRange?.ToShortString(), frameworkShortName);
                    }
                }
            }
        }
    }
}
