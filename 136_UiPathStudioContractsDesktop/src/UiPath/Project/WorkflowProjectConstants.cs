using System.IO;
using UiPath.Shared;

namespace UiPath.Project
{
    /// <summary>
    /// Where an installed process package keeps its project: under lib/net45 for legacy projects,
    /// under content for the others; the project file is project.json there.
    /// </summary>
    public static class WorkflowProjectConstants
    {
        public const string ProjectJsonFileName = "project.json";

        public static string GetProjectFolder(string packageFolder, TargetFramework targetFramework) =>
            targetFramework == TargetFramework.Legacy
                ? Path.Combine(packageFolder, "lib", "net45")
                : Path.Combine(packageFolder, "content");

        public static string GetProjectJsonPath(string packageFolder, TargetFramework targetFramework) =>
            Path.Combine(GetProjectFolder(packageFolder, targetFramework), ProjectJsonFileName);
    }
}
