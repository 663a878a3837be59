/*
 * Declares custom-type generation for a project: initializing with the referenced assemblies,
 * reading generation arguments from the schema, and building a CustomTypesAssembly from arguments.
 * An existing assembly is fetched by EntityAssemblyKey, with the bool result reporting success.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

internal interface ICustomTypesGenerator
{
    ValueTask InitializeAsync(string projectDirectory, IReadOnlyCollection<Assembly> referencedAssemblies);

    ValueTask<CustomTypesAssembly> InitializeNestedTypesAsync(string projectDirectory, CustomTypeGenerateArgs customTypeGenerateArgs);

    IEnumerable<CustomTypeGenerateArgs> GetAssembliesGenerateArgsFromSchema(string projectDirectory, IReadOnlyCollection<Assembly> referencedAssemblies);

    ValueTask<CustomTypesAssembly> BuildDynamicEntityAssembly(CustomTypeGenerateArgs args);

    bool GetJitAssembly(EntityAssemblyKey entityAssemblyKey, out CustomTypesAssembly customAssemblyWrapper);
}
