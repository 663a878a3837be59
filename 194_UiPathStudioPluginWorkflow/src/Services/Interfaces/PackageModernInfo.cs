namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public class PackageModernInfo
{
}
