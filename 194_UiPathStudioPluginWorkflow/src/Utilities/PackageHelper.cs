/*
 * Finds which project package ships an assembly by walking the dependency tree depth-first.
 * Children are searched before the dependency itself, so the deepest match wins, and the first
 * match in enumeration order ends the search. Paths are compared with IsPathEqual, and
 * dependencies without a Package are skipped. A null list or no match gives null, and
 * GetPackageName then returns null.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Shared.Extensions;
using UiPath.Project;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    internal static class PackageHelper
    {
        public static ProjectPackage GetPackageName(IEnumerable<ParentDependency> dependencies, string assemblyLocation) =>
            GetCandidateRecursive(dependencies, assemblyLocation)?.Package;

        private static ParentDependency GetCandidateRecursive(IEnumerable<ParentDependency> dependencies, string assemblyLocation)
        {
            if (dependencies == null)
                return null;
            foreach (var dependency in dependencies)
            {
                var candidate = GetCandidateRecursive(dependency.PackageDependencies, assemblyLocation);
                if (candidate != null)
                    return candidate;
                if (dependency.Package?.Assemblies.Any(a => a.IsPathEqual(assemblyLocation)) == true)
                    return dependency;
            }
            return null;
        }
    }
}
