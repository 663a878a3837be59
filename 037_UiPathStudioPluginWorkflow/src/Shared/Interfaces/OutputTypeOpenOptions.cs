/*
 * Open options that hold the single output type a caller allows.
 */
using UiPath.Project.ProjectData;

namespace UiPath.Studio.Plugin.Workflow.Shared.Interfaces
{
    public class OutputTypeOpenOptions : IOutputTypeOpenOptions
    {
        public OutputType AllowedOutputType { get; set; }
    }
}
