namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Helpers;

/// <summary>
/// The name under which the kind of a generated typed table (DataTable or DataRow) is stored in the
/// custom-types schema: one that Type.GetType resolves again when the assemblies are restored.
/// </summary>
internal static class DataTypeNameHelper
{
    public static string GetName(Type type) => type.AssemblyQualifiedName;
}
