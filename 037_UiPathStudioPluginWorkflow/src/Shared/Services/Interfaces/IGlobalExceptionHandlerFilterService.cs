using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Says which project items can be set as the project's global exception handler.
    /// </summary>
    public interface IGlobalExceptionHandlerFilterService
    {
        bool IsSupported(IProjectItem projectItem);
    }
}
