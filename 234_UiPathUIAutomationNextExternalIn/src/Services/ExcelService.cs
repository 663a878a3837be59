using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Data;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.GoogleSheets.Helpers;
using UiPath.Semantic.Activities.Services.GoogleSheets.Models;
#if EXCEL_UAD_ENABLED
using UiPath.UiAutomation.Contracts;
using UiPath.UIAutomationNext.Models;
#else
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;
#endif
using UiPath.UIAutomationNext.Logger;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal class ExcelService : IExcelService
{
    private const int SpaceBetweenTables = 2;
    private readonly IExcelClientBuilder _excelBuilder;
    private readonly IExternalPackagesService _externalPackagesService;

    public ExcelService(IExcelClientBuilder excelBuilder, IExternalPackagesService externalPackagesService)
    {
        _excelBuilder = excelBuilder;
        _externalPackagesService = externalPackagesService;
    }

    public bool IsEnabled => _externalPackagesService.IsExcelAvailable;

    public async Task WriteSchemaAsync(SchemaMatching matching, DataTable[] dataTables, CancellationToken token)
    {
        if (!IsEnabled)
        {
            return;
        }

        var targetInfo = (ExcelDataTableInfo)matching.TargetSchema.DetectionData;
        var address = targetInfo.WriteAddress;

        if (dataTables.Length > 1)
        {
            address = IncreaseAddressRow(address, 0);
        }

        using var wrapper = _excelBuilder.Create();

        foreach (var dataTable in dataTables)
        {
            var toWrite = new ExcelDataTableInfo
            {
                ProcessId = targetInfo.ProcessId,
                WindowHandle = targetInfo.WindowHandle,
                SelectionAddress = address,
                WriteAddress = address,
                DataTable = dataTable
            };

            wrapper.Write(toWrite, targetInfo.DataTable != null);

            address = IncreaseAddressRow(address, dataTable.Rows.Count + SpaceBetweenTables + 1);
            await Task.Delay(150, token);
        }
    }

    public SheetRangeAddress GetRangeAddress(IUiNodeX node)
    {
        if (!IsEnabled)
        {
            return null;
        }

        using var wrapper = _excelBuilder.Create();
        return wrapper.GetRangeAddress(node);
    }

    public Task<Schema> GetSchemaBySelectionAsync(IUiNodeX node, SheetRangeAddress rangeAddress, Operation operation, CancellationToken token)
    {
        return Task.Run(() =>
        {
            if (!IsEnabled)
            {
                return null;
            }

            using var wrapper = _excelBuilder.Create();
            var tableInfo = wrapper.GetDataTableBySelection(node, rangeAddress, operation == Operation.Copy);

            if (tableInfo == null || tableInfo.DataTable?.Columns.Count > 200)
            {
                return null;
            }

            var tables = new System.Collections.Generic.List<SchemaElementTable>();
            var table = tableInfo.DataTable.ToSchemaElementTable();

            if (table != null)
            {
                tables.Add(table);
            }

            return new Schema(DetectionType.Excel, null, tables, null)
            {
                DetectionData = tableInfo
            };
        }, token);
    }

    public Task<Schema> GetSchemaByFilePathAsync(string filePath, SheetRangeAddress range, CancellationToken token)
    {
        return Task.Run(() =>
        {
            if (!IsEnabled)
            {
                return null;
            }

            using var wrapper = _excelBuilder.Create();
            var tableInfo = wrapper.GetDataTableByFilePath(filePath, range);

            if (tableInfo == null || tableInfo.DataTable?.Columns.Count > 200)
            {
                return null;
            }

            var tables = new System.Collections.Generic.List<SchemaElementTable>();
            var table = tableInfo.DataTable.ToSchemaElementTable();

            if (table != null)
            {
                tables.Add(table);
            }

            return new Schema(DetectionType.Excel, null, tables, null)
            {
                DetectionData = tableInfo
            };
        }, token);
    }

    public Task<Rectangle> GetSelectionAreaOnScreen(IUiNodeX node, CancellationToken token)
    {
        return Task.Run(() =>
        {
            if (!IsEnabled)
            {
                return Rectangle.Empty;
            }

            using var wrapper = _excelBuilder.Create();
            return wrapper.GetSelectionArea(node);
        }, token);
    }

    private static string IncreaseAddressRow(string address, int numberOfRows)
    {
        var range = SheetsRangeConverter.FromString(address);
        range.Start = range.Start.Offset(0, numberOfRows);
        range.Stop = range.Start.Offset(1, 1);
        return SheetsRangeConverter.ToString(range);
    }
}
