namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

/// <summary>
/// The project's custom-types schema file: the compiler command of each generated assembly, from
/// which the assemblies can be built again.
/// </summary>
public sealed class JitAssemblySchema
{
    public List<JitAssemblyCompilerCommand> JitAssemblyCompilerCommands { get; set; } = new();
}
