/*
 * Converts type cache DTOs from Orchestrator into toolbox activity models. A search result is
 * mapped by finding each activity's package by id and parsing the activity's assembly-qualified
 * name. An activity becomes null when its package is missing, its name cannot be parsed or its
 * capabilities are not met, and the callers filter those out. A package on its own can also become
 * a placeholder model that is shown while its activities load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using UiPath.Studio.Orchestrator.TypeCache.Models;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models
{
    internal static class TypeCacheDtosExtensions
    {
        /// <summary>
        /// A null result gives an empty sequence. The returned sequence is lazy, so the mapping and
        /// any error traces happen only when it is enumerated.
        /// </summary>
        public static IEnumerable<ActivityModel> AsActivitiesModels(this ActivitiesSearchResultsDto searchResult)
        {
            if (searchResult == null)
            {
                return Array.Empty<ActivityModel>();
            }

            var packagesDictionary = searchResult.GetPackagesDictionary();

            return searchResult.GetAllActivities()
                .Select((a) => a.AsActivityModel(packagesDictionary))
                .Where(a => a != null);
        }

        public static ActivityModel AsActivityModel(this ActivityDto a, ActivitiesPackageDto package)
        {
            var split = a.AssemblyQualifiedName.Split(',');

            if (split.Length < 3)
            {
                Trace.TraceError($"Invalid activity fully qualified name: {a.AssemblyQualifiedName}");
                return null;
            }

            var nameWithNamespace = split[0];
            // The last dot separates the namespace from the class, so Ns.Sub.MyActivity gives
            // SearchClassName MyActivity and NamespaceString Ns.Sub.
            var dotIndex = nameWithNamespace.LastIndexOf(".");

            // When the activity lists no capabilities, the helper receives null rather than an
            // empty list.
            if (!ActivityHelper.HasRequiredCapabilities(
                a.RequiredCapabilities?.Select(c => c.Name).ToList()))
            {
                return null;
            }

            return new ActivityModel
            {
                AssemblyName = split[1],
                ClassName = a.AssemblyQualifiedName,
                SearchClassName = nameWithNamespace[(dotIndex + 1)..],
                FactoryClassName = a.AssemblyQualifiedName,
                NamespaceString = nameWithNamespace[..dotIndex],
                PackageName = package.Name,
                PackageDisplayName = package.DisplayName,
                PackageVersion = package.Version,
                Name = a.DisplayName,
                ActivityNameSynonyms = new List<string>(),
                CategoryPath = string.IsNullOrWhiteSpace(a.Category) ? null : a.Category,
                Description = a.Description,
                SvgIconUrl = a.SvgIconUrl,
                IsTrigger = !string.IsNullOrEmpty(a.TriggerType)
            };
        }

        /// <summary>
        /// Builds a placeholder that holds only package data, with the loading text as its name and
        /// category and the package name as its description.
        /// </summary>
        public static ActivityModel AsDummyActivityModel(this ActivitiesPackageDto package)
        {
            return new ActivityModel()
            {
                PackageName = package.Name,
                PackageDisplayName = package.DisplayName,
                PackageVersion = package.Version,
                ActivityNameSynonyms = new List<string>(),
                Name = strings.ActivitiesToolWindow_DiscoveredNode_Loading,
                Description = package.Name,
                CategoryPath = strings.ActivitiesToolWindow_DiscoveredNode_Loading
            };
        }

        internal static ActivityModel AsActivityModel(this ActivityDto a, IDictionary<int, ActivitiesPackageDto> packagesDictionary)
        {
            // Traces an error and returns null when the activity refers to a package id that is
            // not among the search result's packages.
            if (!packagesDictionary.TryGetValue(a.PackageId, out var package))
            {
                Trace.TraceError($"No package with id {a.PackageId} in {nameof(packagesDictionary)} for activity {a.AssemblyQualifiedName}");
                return null;
            }

            return AsActivityModel(a, package);
        }
    }
}
