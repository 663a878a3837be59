/*
 * Declares two asynchronous operations that use a typed data row or a typed data table for a
 * UseTypedDataTableForActivityRequest.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Models;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.TypedDataTable.Interfaces;

internal interface ITypedDataTableService
{
    ValueTask UseTypedDataRowAsync(UseTypedDataTableForActivityRequest request);
    ValueTask UseTypedDataTableAsync(UseTypedDataTableForActivityRequest request);
}
