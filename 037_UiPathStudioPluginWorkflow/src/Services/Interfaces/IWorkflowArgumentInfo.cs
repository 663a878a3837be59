using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Provides information about a workflow argument
    /// </summary>
    public interface IWorkflowArgumentInfo
    {
        /// <summary>
        /// Gets the argument type
        /// </summary>
        string ArgumentType { get; }

        /// <summary>
        /// Gets the direction of an argument
        /// </summary>
        ArgumentDirection Direction { get; }

        /// <summary>
        /// Gets the name of the argument
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a value indicating whether the argument is required
        /// </summary>
        bool Required { get; }

        /// <summary>
        /// Gets the argument type
        /// </summary>
        string Type { get; }
    }
}
