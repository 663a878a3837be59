namespace UiPath.Studio.Contracts.ProjectItems
{
    /// <summary>
    /// What a node of the project tree stands for.
    /// </summary>
    public enum ProjectItemType
    {
        Root,
        Folder,
        File,
        /// <summary>The node that lists the project's package dependencies.</summary>
        ReferenceRootCollection,
        Dependency,
        /// <summary>The node that lists the project's web service references.</summary>
        WorkflowServiceRootCollection,
        WorkflowService,
        /// <summary>The project's folder.</summary>
        ProjectDirectory,
        /// <summary>The project.json file.</summary>
        ProjectJson,
        /// <summary>A UI project node.</summary>
        UiProject,
        /// <summary>A workflow file.</summary>
        Workflow,
        /// <summary>The workflow file that handles the project's unhandled exceptions.</summary>
        GlobalExceptionHandlerFile,
        /// <summary>The folder that holds the project's mock workflows.</summary>
        MockingFolder,
        /// <summary>An object of the object library (an application, version, screen or element).</summary>
        Library,

        // The name the workflow plug-in's dependency walk gives the dependencies node.
        Dependencies = ReferenceRootCollection
    }
}
