namespace UiPath.Studio.Plugin.Workflow.Wizards.ActivityTestBench.Services.Interfaces;

public interface IFindActivityReferencesUiService
{
}
