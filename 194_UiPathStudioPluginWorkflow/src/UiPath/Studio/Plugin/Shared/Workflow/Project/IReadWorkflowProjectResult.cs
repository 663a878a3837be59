using System.Collections.Generic;
using UiPath.NuGet;

namespace UiPath.Studio.Plugin.Shared.Workflow.Project
{
    /// <summary>
    /// A workflow project as it was read from its project file, before it is opened: the migrations
    /// that run on reading change it and say why.
    /// </summary>
    public interface IReadWorkflowProjectResult
    {
        IReadWorkflowProject Project { get; }

        /// <summary>
        /// Why the project was changed on reading, as the user is told.
        /// </summary>
        List<string> MigrationReasons { get; }

        bool IsMigrated { get; set; }
    }

    /// <summary>
    /// The package dependencies of a project that was read.
    /// </summary>
    public interface IReadWorkflowProject
    {
        IEnumerable<Package> Dependencies { get; }

        void SetDependencies(IEnumerable<Package> dependencies);
    }
}
