/*
 * Carries the inputs for applying a typed data table to an activity. The null! defaults mean each
 * property must be set at init, and deconstruction yields only the view model and columns, not
 * ReferencedAssemblies.
 */
using System.Activities.DesignViewModels;
using System.Data;
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Models;

public record UseTypedDataTableForActivityRequest
{
    public IDesignerPropertiesViewModel ViewModel { get; init; } = null!;
    public IReadOnlyList<DataColumn> Columns { get; init; } = null!;
    public IReadOnlyCollection<Assembly> ReferencedAssemblies { get; init; } = null!;

    public void Deconstruct(out IDesignerPropertiesViewModel viewModel, out IReadOnlyList<DataColumn> columns)
    {
        viewModel = ViewModel;
        columns = Columns;
    }
}
