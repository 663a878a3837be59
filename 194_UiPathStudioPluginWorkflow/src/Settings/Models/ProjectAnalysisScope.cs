namespace UiPath.Studio.Plugin.Workflow.Settings.Models;

/// <summary>Which files of a project the workflow analyzer looks at.</summary>
public enum ProjectAnalysisScope
{
    All,
    Rpa,
    RpaXamlsOnly
}
