/*
 * Declares reading a project's JitAssemblySchema and appending a compiler command to it.
 */
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

public interface IJitAssemblySchemaWriter
{
    JitAssemblySchema GetJitAssemblySchema(string projectDirectory);

    void AppendCommandToSchema(string projectDirectory, JitAssemblyCompilerCommand compilerCommand);
}
