using UiPath.Orchestrator.Application.Filters;

namespace UiPath.Orchestrator.Application.Interfaces.Filters
{
    /// <summary>
    /// Exception filter interface
    /// </summary>
    public interface IUiApiExceptionFilter
    {
        /// <summary>
        /// Execution entry point
        /// </summary>
        ErrorDetails Execute(ExceptionFilterParams filterParams);
    }
}
