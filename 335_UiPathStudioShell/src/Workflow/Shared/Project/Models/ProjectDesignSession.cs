using System.Collections.Generic;
using UiPath.Shared;

namespace UiPath.Studio.Workflow.Shared.Project.Models
{
    /// <summary>
    /// What the web designer asked for when it handed a project to the studio: the project's
    /// folder, the framework to convert it to, the packages to add, the file to select, and the
    /// activity to insert with its place (parent and index).
    /// </summary>
    public class ProjectDesignSession
    {
        public string ProjectPath { get; set; }

        public TargetFramework TargetFramework { get; set; }

        public List<UiPath.NuGet.Package> NewPackages { get; } = new List<UiPath.NuGet.Package>();

        public string SelectedFilePath { get; set; }

        public string AddedActivityFullyQualifiedName { get; set; }

        public string InsertParentIdRef { get; set; }

        public int InsertPositionIndex { get; set; }
    }
}
