/*
 * Open options limited to a single allowed project output type.
 */
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Interfaces
{
    public interface IOutputTypeOpenOptions : IOpenOptions
    {
        OutputType AllowedOutputType { get; }
    }
}
