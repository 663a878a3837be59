using System;
using System.Collections.Generic;

namespace UiPath.Shared
{
    public static class DictionaryExtensions
    {
        /// <summary>The key's value; a missing one is made by the factory and added.</summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> factory)
        {
            if (!dictionary.TryGetValue(key, out var value))
            {
                value = factory(key);
                dictionary.Add(key, value);
            }
            return value;
        }
    }

    /// <summary>The processes installed in the robot's packages folder.</summary>
    public static class ProjectUtils
    {
        /// <summary>The package's install finished (its folder is marked successful, or holds the install's hash file).</summary>
        public static bool IsInstalled(UiPath.NuGet.Package package, string packagesFolder) =>
            UiPath.Service.Core.ProjectInstaller.IsInstalled(new UiPath.Service.Core.InstallProjectCommand(package,
                new UiPath.Service.Core.ProjectPackageSources(Array.Empty<global::NuGet.Configuration.PackageSource>(), Array.Empty<global::NuGet.Configuration.PackageSource>()),
                packagesFolder));

        /// <summary>The project.json of the installed package: a .NET project's, else a legacy one's.</summary>
        public static string GetProjectJsonPath(UiPath.NuGet.Package package, string packagesFolder)
        {
            var folder = UiPath.NuGet.InstallPackageCommand.GetPackageFolder(package, packagesFolder);
            var path = UiPath.Project.WorkflowProjectConstants.GetProjectJsonPath(folder, TargetFramework.Windows);
            return System.IO.File.Exists(path) ? path : UiPath.Project.WorkflowProjectConstants.GetProjectJsonPath(folder, TargetFramework.Legacy);
        }
    }
}
