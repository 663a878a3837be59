namespace UiPath.Studio.Plugin.Workflow.Net6Windows;

public class ModernPropertyViewModel
{
}
