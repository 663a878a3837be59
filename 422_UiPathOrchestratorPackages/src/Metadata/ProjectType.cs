namespace UiPath.Orchestrator.Packages.Metadata
{
    /// <summary>
    /// What a package's project builds, from its output type; Legacy for a package whose project
    /// names none.
    /// </summary>
    public enum ProjectType
    {
        Legacy,
        Workflow,
        Library,
        Tests,
    }

    public static class ProjectTypeExtensions
    {
        public static bool IsTestAutomation(this ProjectType projectType) => projectType == ProjectType.Tests;

        public static bool IsTestAutomation(this ProjectType? projectType) => projectType == ProjectType.Tests;
    }
}
