/*
 * Declares the project's store of generated assemblies: listing them as Assembly objects, clearing
 * previous workflow states, and reading the schema or assemblies from disk. It also covers looking
 * one up by key, storing one or many, and loading a generated assembly for a compiler command.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

public interface IJitAssemblyRepository
{
    List<Assembly> GetJitAssemblies();

    ValueTask ClearPreviousWorkflowStates(string projectDirectory);

    JitAssemblySchema GetJitAssemblySchema(string projectDirectory);

    IEnumerable<CustomTypesAssembly> GetAssembliesFromDisk(string projectDirectory);

    bool GetJitAssembly(EntityAssemblyKey entityAssemblyKey, out CustomTypesAssembly customAssemblyWrapper);

    ValueTask StoreSingleAssemblyAsync(string projectDirectory, CustomTypesAssembly customAssemblyWrapper);
    
    ValueTask StoreAssembliesAsync(string projectDirectory, IEnumerable<CustomTypesAssembly> customAssemblyWrappers);

    ValueTask<CustomTypesAssembly> LoadGeneratedAssemblyAsync(string projectDirectory, CustomTypesAssembly customAssemblyWrapper, JitAssemblyCompilerCommand compilerCommand);
}
