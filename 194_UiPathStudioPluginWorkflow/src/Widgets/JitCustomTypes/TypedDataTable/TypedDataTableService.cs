/*
 * Switches a designer activity's generic type argument between plain DataTable or DataRow and a
 * generated typed class. The public entry points require a view model. With no columns they revert
 * the activity to a default type. With columns they generate or reuse a typed class and morph the
 * activity to it. Generated assemblies are cached in an immutable dictionary keyed by a hash of
 * idRef, kind and columns. Every read and write of that cache happens under _storeLock, so
 * concurrent requests for the same schema build only once.
 */
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.ViewState;
using System.Collections.Immutable;
using System.Data;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Models;
using UiPath.Studio.Plugin.Workflow.Widgets.ProvideArgument;
using UiPath.StudioCommon.CustomEntities;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Helpers;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Helpers;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable;

internal class TypedDataTableService : ITypedDataTableService
{
    
    private readonly IJitAssemblyManager _assemblyManager;
    
    private readonly IActivityTypeMorphingService _activityTypeMorphingService;
    private readonly AsyncLock _storeLock = new();

    private readonly ITypedDataTableGenerator _typedDataTableGenerator;
    /// <summary>
    /// Replaced wholesale on each addition, always under _storeLock.
    /// </summary>
    private ImmutableDictionary<string, CustomTypesAssembly> _store = ImmutableDictionary.Create<string, CustomTypesAssembly>();

    public TypedDataTableService(IJitAssemblyManager assemblyManager, ITypedDataTableGenerator typedDataTableGenerator,
        IActivityTypeMorphingService activityTypeMorphingService)
    {
        _assemblyManager = assemblyManager;
        _typedDataTableGenerator = typedDataTableGenerator;
        _activityTypeMorphingService = activityTypeMorphingService;
    }


    public async ValueTask UseTypedDataTableAsync(UseTypedDataTableForActivityRequest request)
    {
        if (request.ViewModel is null )
            throw new ArgumentException("ViewModel is required", nameof(request));
        
        // A null or empty column list means revert to the untyped DataTable instead of generating.
        if (request.Columns is null || request.Columns.Count == 0)
        {
            await UseDefaultTypedDataTableAsync(request.ViewModel);
            return;
        }

        await UseTypedDataTableInternalAsync(request);
    }

    public async ValueTask UseTypedDataRowAsync(UseTypedDataTableForActivityRequest request)
    {
        if (request.ViewModel is null )
            throw new ArgumentException("ViewModel is required", nameof(request));

        if (request.Columns is null || request.Columns.Count == 0)
        {
            await UseDefaultTypedDataRowAsync(request.ViewModel);
            return;
        }

        await UseTypedDataRowInternalAsync(request);
    }

    /// <summary>
    /// Indexes the first generic argument, so a non-generic activity throws here. It returns when
    /// the argument is already DataTable or DataRow; otherwise it morphs to DataTable whatever the
    /// store holds.
    /// </summary>
    private async ValueTask UseDefaultTypedDataTableAsync(
        IDesignerPropertiesViewModel viewModel)
    {
        using (await _storeLock.Acquire())
        {
            var activityViewModel = (Activity)viewModel.ModelItem.GetCurrentValue();
            var activityType = activityViewModel.GetType();
            var genericArgumentType = activityType.GetGenericArguments()[0];
            if (genericArgumentType == typeof(DataTable) || genericArgumentType == typeof(DataRow)) return;

            var storeValue =
                _store.FirstOrDefault(x => x.Value.Assembly == genericArgumentType.Assembly).Value;

            MorphActivity(viewModel.ModelItem, typeof(DataTable));
        }
    }

    private async ValueTask UseTypedDataTableInternalAsync(UseTypedDataTableForActivityRequest request)
    {
        var (viewModel, columns) = request;
        var viewModelActivity = (Activity)viewModel.ModelItem.GetCurrentValue();
        // The idRef from the workflow view state ties the type to this activity; the same idRef,
        // kind and columns hash to the same cached assembly.
        var (typedDataTable, _, _) =
            await GenerateTypeAsync(WorkflowViewState.GetIdRef(viewModelActivity), typeof(DataTable), columns,
                request.ReferencedAssemblies);
        MorphActivity(viewModel.ModelItem, typedDataTable);
    }

    /// <summary>
    /// Unlike the DataTable variant, it uses FirstOrDefault, so a non-generic activity returns
    /// instead of throwing.
    /// </summary>
    private async ValueTask UseDefaultTypedDataRowAsync(
        IDesignerPropertiesViewModel viewModel)
    {
        using (await _storeLock.Acquire())
        {
            // Morphs only when the activity's type argument comes from an assembly held in the store.
            var typeArgument = ((Activity)viewModel.ModelItem.GetCurrentValue()).GetType().GetGenericArguments().FirstOrDefault();
            if (typeArgument is null || !_store.Values.Any(x => x.Assembly == typeArgument.Assembly)) return;

            MorphActivity(viewModel.ModelItem, typeof(DataRow));
        }
    }

    private async ValueTask UseTypedDataRowInternalAsync(UseTypedDataTableForActivityRequest request)
    {
        var (viewModel, columns) = request;
        var viewModelActivity = (Activity)viewModel.ModelItem.GetCurrentValue();

        var (typedDataRow, _, _) =
            await GenerateTypeAsync(WorkflowViewState.GetIdRef(viewModelActivity), typeof(DataRow), columns,
                request.ReferencedAssemblies);
        MorphActivity(viewModel.ModelItem, typedDataRow);
    }

    /// <summary>
    /// The callback builds a new instance of the activity's generic type definition closed over the
    /// target type; that needs a public parameterless constructor, and `as` yields null for a
    /// non-Activity result.
    /// </summary>
    private void MorphActivity(ModelItem activity, Type targetType)
    {
        _activityTypeMorphingService.MorphModelItem(activity, targetType,
            (oldActivity, typeArgument) =>
                Activator.CreateInstance(oldActivity.GetType().GetGenericTypeDefinition()
                    .MakeGenericType(typeArgument)) as Activity);
    }

    private async ValueTask<GenerateTypeResult> GenerateTypeAsync(string idRef, Type kind,
        IReadOnlyList<DataColumn> columns, IReadOnlyCollection<Assembly> referencedAssemblies)
    {
        using (await _storeLock.Acquire())
        {
            // Deduplicated before hashing and building, so the hash and the generated class see
            // the same column list.
            columns = ValidateColumns(columns);
            var hash = TypedDataTableUtils.GetTypedDataTableObjectHash(idRef, kind, columns);
            // On a cache miss the generator builds and loads a new assembly under a fresh id; on a
            // hit, no compilation happens.
            if (!_store.TryGetValue(hash, out var storeValue))
            {
                storeValue = await _typedDataTableGenerator.BuildDynamicEntityAssemblyAsync(kind, idRef, hash,
                    columns, referencedAssemblies);
                _store = _store.SetItem(hash, storeValue);
            }

            // Takes the first exported type assignable to kind; for DataTable that is the
            // generated table class. A null store value or no match throws KeyNotFoundException.
            var value =
                storeValue?.Assembly.GetExportedTypes().FirstOrDefault(kind.IsAssignableFrom) ?? throw new KeyNotFoundException($"Typed {kind.Name} not found");

            var result =
                new GenerateTypeResult(value, null, storeValue);

            // Runs while the lock is still held, so processing finishes before another request can
            // read the store.
            await _assemblyManager.Process(result);
            return result;
        }
    }

    /// <summary>
    /// Keeps the first column for each name and preserves order: [A, B, A] gives [A, B]. The
    /// HashSet uses the default ordinal, case-sensitive comparer, so "Id" and "id" are both kept; a
    /// null element throws on ColumnName.
    /// </summary>
    internal static IReadOnlyList<DataColumn> ValidateColumns(IReadOnlyList<DataColumn> columns)
    {
        if (columns is null)
            throw new ArgumentNullException(nameof(columns));

        var seen = new HashSet<string>();
        var distinct = new List<DataColumn>();

        foreach (var c in columns)
        {
            if (!seen.Contains(c.ColumnName))
            {
                distinct.Add(c);
                seen.Add(c.ColumnName);
             }
        }
    
        return distinct;
    }

}
