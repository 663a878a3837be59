namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces;

public interface IJitAssemblySchemaReader
{
}
