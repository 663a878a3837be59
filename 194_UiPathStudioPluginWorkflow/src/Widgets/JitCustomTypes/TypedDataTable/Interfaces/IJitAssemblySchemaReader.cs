namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces;

/// <summary>Reads the custom-types schema of a project.</summary>
public interface IJitAssemblySchemaReader
{
    /// <summary>The paths of the generated assemblies that the project's schema names.</summary>
    IEnumerable<string> GetAssemblyPathsFromSchema(string projectDirectory);
}
