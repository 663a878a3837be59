namespace UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Services.Interfaces
{
    /// <summary>
    /// The project's execution templates (workflows that other workflows run inside of). The
    /// document factories take it; extract as library (part 415) reads a package's templates.
    /// </summary>
    public interface IExecutionTemplateService
    {
        System.Collections.Generic.IEnumerable<Models.ExecutionTemplateModel> GetPackageTemplates(UiPath.Studio.Contracts.Packaging.ProjectPackage package, UiPath.Shared.TargetFramework targetFramework);
    }
}
