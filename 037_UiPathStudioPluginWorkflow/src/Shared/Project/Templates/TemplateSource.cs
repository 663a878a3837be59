namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Templates
{
    /// <summary>
    /// Where a user's project template was found: installed with a template package.
    /// </summary>
    public enum TemplateSource
    {
        Installed
    }
}
