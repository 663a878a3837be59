namespace UiPath.Studio.Plugin.Workflow.Settings.Models;

public enum ProjectAnalysisScope
{
}
