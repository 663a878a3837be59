namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Controls the process that a project's workflows are designed in; GetService gives that
    /// process's endpoint of the requested type.
    /// </summary>
    public interface IProjectProcessController : IServiceHost
    {
    }
}
