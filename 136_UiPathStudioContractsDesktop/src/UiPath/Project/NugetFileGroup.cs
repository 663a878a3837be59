namespace UiPath.Project
{
    /// <summary>
    /// Files that go into a package: those of a folder that match a filter, placed under a folder
    /// of the package.
    /// </summary>
    public class NugetFileGroup
    {
        public NugetFileGroup(string sourceFolder, string includeFilter, string targetFolder)
        {
            SourceFolder = sourceFolder;
            IncludeFilter = includeFilter;
            TargetFolder = targetFolder;
        }

        public string SourceFolder { get; }

        public string IncludeFilter { get; }

        public string TargetFolder { get; }
    }
}
