using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces
{
    /// <summary>
    /// Gives the activity that a designer's properties belong to a typed data table, or data row,
    /// made for the columns given.
    /// </summary>
    public interface IDesignerTypedDataTableService
    {
        ValueTask UseTypedDataRowAsync(IReadOnlyList<DataColumn> columns);

        ValueTask UseTypedDataTableAsync(IReadOnlyList<DataColumn> columns);
    }
}
