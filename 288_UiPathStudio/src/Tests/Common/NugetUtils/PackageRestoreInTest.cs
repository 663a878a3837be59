/*
 * Stands in for a package restore by giving tests the DLL paths found in the app's System
 * Activities assemblies directory.
 */
using System.Collections.Generic;
using System.IO;

namespace UiPath.Studio.Tests.Common.NugetUtils
{
    public static class PackageRestoreInTest
    {
        /// <summary>
        /// Directory.GetFiles with a pattern searches only the top directory, so DLLs in subfolders
        /// are not listed.
        /// </summary>
        public static PackageRestoreInTestResult GetBuildTimeSystemActivitiesRestore() => 
            new PackageRestoreInTestResult{AssemblyPaths = Directory.GetFiles(UiPath.Shared.Deployment.GetAppDirectoryPath("UiPath.System.Activities.Assemblies"), "*.dll")};
    }

    public class PackageRestoreInTestResult
    {
        public IReadOnlyCollection<string> AssemblyPaths { get; set; }
    }
}
