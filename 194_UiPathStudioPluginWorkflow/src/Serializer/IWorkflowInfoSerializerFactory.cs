using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Serializer
{
    /// <summary>
    /// Factory for providing <see cref="IWorkflowInfoSerializer"/> instances.
    /// </summary>
    internal interface IWorkflowInfoSerializerFactory
    {
        /// <summary>
        /// Creates an <see cref="IWorkflowInfoSerializer"/> instance.
        /// </summary>
        /// <param name="designer">The <see cref="IWorkflowDesigner"/>.</param>
        IWorkflowInfoSerializer Create(IWorkflowDesigner designer);

        /// <summary>
        /// Creates a serializer for a workflow file by name, without a designer.
        /// </summary>
        IWorkflowInfoSerializer Create(string fileName);
    }
}
