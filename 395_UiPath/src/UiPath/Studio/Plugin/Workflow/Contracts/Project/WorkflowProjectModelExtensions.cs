using System.Collections.Generic;
using System.Linq;
using UiPath.Project.ProjectData.Metadata;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Project
{
    public static class WorkflowProjectModelExtensions
    {
        /// <summary>
        /// The file records of the type that the project file keeps (its design options' file
        /// list); none when the project keeps none.
        /// </summary>
        public static IEnumerable<T> GetAllFileInfo<T>(this IWorkflowProjectModel project) where T : ProjectFileInfo
            => project.InternalProject?.DesignOptions?.FileInfoCollection?.OfType<T>() ?? Enumerable.Empty<T>();
    }
}
