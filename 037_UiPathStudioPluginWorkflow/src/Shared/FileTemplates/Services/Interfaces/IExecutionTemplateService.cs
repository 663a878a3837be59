namespace UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Services.Interfaces
{
    /// <summary>
    /// The project's execution templates (workflows that other workflows run inside of). The
    /// document factories take it; no member of it is called in this build.
    /// </summary>
    public interface IExecutionTemplateService
    {
    }
}
