/*
 * Declares initializing typed data-table generation with a project's referenced assemblies, then
 * building a CustomTypesAssembly from a kind, an idRef, a hash and a column list.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces;

internal interface ITypedDataTableGenerator
{
    ValueTask InitializeAsync(string projectDirectory, IReadOnlyCollection<Assembly> referencedAssemblies);

    ValueTask<CustomTypesAssembly> BuildDynamicEntityAssemblyAsync(System.Type kind, string idRef, string hash, IReadOnlyList<DataColumn> columns,
        IReadOnlyCollection<Assembly> referencedAssemblies);
}
