namespace UiPath.Studio.Plugin.Workflow.Settings.Models;

public class GovernedEnumParameter<T>
{
}
