using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Finds the project's package that holds an assembly: the package whose folder contains the
    /// assembly, or that lists it among its assemblies; the project's packages come first, then the
    /// packages they depend on. Null when no package holds it.
    /// </summary>
    internal class PackageHelperService : IPackageHelperService
    {
        public ProjectPackage GetPackageName(IEnumerable<ParentDependency> dependencies, string assemblyLocation)
        {
            if (dependencies == null || string.IsNullOrEmpty(assemblyLocation))
            {
                return null;
            }

            var list = dependencies.Where(d => d?.Package != null).ToList();
            return list.Select(d => d.Package).FirstOrDefault(p => Holds(p, assemblyLocation))
                ?? list.Select(d => GetPackageName(d.PackageDependencies, assemblyLocation)).FirstOrDefault(p => p != null);
        }

        private static bool Holds(ProjectPackage package, string assemblyLocation)
        {
            if (!string.IsNullOrEmpty(package.FullPath))
            {
                var folder = package.FullPath.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                if (Normalize(assemblyLocation).StartsWith(Normalize(folder), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return package.Assemblies?.Any(a => string.Equals(Normalize(a), Normalize(assemblyLocation), StringComparison.OrdinalIgnoreCase)) == true;
        }

        private static string Normalize(string path) => path?.Replace('\\', '/');
    }
}
