namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

public class JitAssemblyCompilerCommand
{
}
