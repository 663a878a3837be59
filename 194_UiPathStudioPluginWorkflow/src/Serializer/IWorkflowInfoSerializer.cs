using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.StudioCommon.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Serializer
{
    /// <summary>
    /// Responsible for reading/writing data from/to workflow's .json metadata file.
    /// </summary>
    public interface IWorkflowInfoSerializer
    {
        /// <summary>
        /// Path of the .json metadata file this serializer reads and writes.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Designer this serializer is bound to, when it was created from one.
        /// </summary>
        IWorkflowDesigner Designer { get; }

        /// <summary>
        /// Reads/deserializes information from .json file.
        /// </summary>
        /// <returns><see cref="WorkflowInformation"/></returns>
        WorkflowInformation GetWorkflowInformation();

        /// <summary>
        /// Writes/serializes information to .json file.
        /// </summary>
        /// <param name="info">The <see cref="WorkflowInformation"/>.</param>
        void SetWorkflowInformation(WorkflowInformation info);

        /// <summary>
        /// Writes information to .json file.
        /// </summary>
        void Save();
    }
}
