using System.Drawing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UiPath.Excel;
using UiPath.Excel.Activities.Design.Client;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.GoogleSheets.Helpers;
using UiPath.Semantic.Activities.Services.GoogleSheets.Models;
#if EXCEL_UAD_ENABLED
using UiPath.UiAutomation.Contracts;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
#else
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
#endif

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services
{
    internal class ExcelClientWrapper : IExcelClientWrapper
    {
        private readonly IDriverService _driverService;
        private readonly ITaggedLogger _logger;
        private IExcelClient _excelClient;

        public ExcelClientWrapper(
            IDriverService driverService,
            ITaggedLoggerFactory loggerFactory,
            IExcelIntegrationFactory excelIntegrationFactory)
        {
            _driverService = driverService;
            loggerFactory.TryCreate(nameof(ExcelClientWrapper), out _logger);

            _excelClient = excelIntegrationFactory.CreateExcelClient();
        }

        public void Dispose()
        {
            _excelClient?.Dispose();
            _excelClient = null;
        }

        public Rectangle GetSelectionArea(IUiNodeX node)
        {
            try
            {
                var (processId, windowHandle) = GetNodeInfo(node);
                var selectionArea = _excelClient.GetSelectedRangeAddressFromExcelWindow(processId, windowHandle)?.Border ?? Rectangle.Empty;

                if (selectionArea == Rectangle.Empty)
                {
                    return selectionArea;
                }

                selectionArea.Inflate(12, 12);
                var nodePosition = _driverService.GetPosition(node);

                if (!nodePosition.HasValue)
                {
                    return selectionArea;
                }

                selectionArea.Intersect(nodePosition.Value);
                return selectionArea;
            }
            catch (Exception ex)
            {
                ex.Trace();
                return Rectangle.Empty;
            }
        }

        public bool Write(ExcelDataTableInfo toWrite, bool append = false)
        {
            if (_excelClient == null)
            {
                return false;
            }

            try
            {
                _excelClient.PasteDataTable(
                    toWrite.ProcessId,
                    toWrite.WindowHandle,
                    toWrite.DataTable,
                    toWrite.WriteAddress ?? toWrite.SelectionAddress,
                    append ? PasteDataTableMode.WriteRange : PasteDataTableMode.WriteRangeAndHeaders);

                return true;
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                throw;
            }
        }

        public SheetRangeAddress GetRangeAddress(IUiNodeX node)
        {
            var (processId, windowHandle) = GetNodeInfo(node);

            var range = _excelClient.GetSelectedRangeAddressFromExcelWindow(processId, windowHandle);
            return new SheetRangeAddress(range.SheetName, range.LocalAddress);
        }

        public ExcelDataTableInfo GetDataTableBySelection(IUiNodeX node, SheetRangeAddress rangeAddress, bool readTableData)
        {
            var (processId, windowHandle) = GetNodeInfo(node);
            var options = new ReadRangeOptions
            {
                ProcessId = processId,
                WindowHwnd = windowHandle,
                SheetName = rangeAddress.SheetName,
                LocalAddress = rangeAddress.Address,
                ReadMode = readTableData ? ReadRangeMode.ReadHeaderAndData : ReadRangeMode.ReadHeaderAndTypes,
                IsR1C1Address = false
            };

            var rangeData = default(ExcelRangeData);

            try
            {
                rangeData = _excelClient.ReadRange(options);
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                throw new ExcelReadException(ex.Message, ex);
            }

            if (!readTableData)
            {
                var columnCount = rangeData.DataTable.Columns.Count;

                if (columnCount > 0)
                {
                    var resizedRange = ResizeExcelRange(rangeAddress.Address, columnCount);

                    // CellTypes doesn't reflect the new range; instead it keeps
                    // the original unresized range; and sets the rest as null
                    // Need to fetch again the data
                    var newCellTypes = _excelClient.ReadCellTypes(
                        processId,
                        windowHandle,
                        rangeAddress.SheetName,
                        resizedRange,
                        false,
                        1, // no headers
                        columnCount);

                    rangeData.CellTypes = newCellTypes;
                }
            }

            var table = rangeData.DataTable;
            table.RemoveEmptyRows();

            if (readTableData)
            {
                table.RemoveEmptyColumns();
            }

            return CreateTableInfo(rangeData, table, processId, windowHandle);
        }

        public ExcelDataTableInfo GetDataTableByFilePath(string filePath, SheetRangeAddress range)
        {
            var options = new ReadRangeOptions
            {
                SheetName = range?.SheetName,
                LocalAddress = range?.Address,
                ReadMode = ReadRangeMode.ReadHeaderAndData,
                IsR1C1Address = false
            };

            var rangeData = default(ExcelRangeData);

            try
            {
                rangeData = _excelClient.ReadRange(filePath, options);
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                throw new ExcelReadException(ex.Message, ex);
            }

            var table = rangeData.DataTable;
            table.RemoveEmptyRows();
            table.RemoveEmptyColumns();

            return CreateTableInfo(rangeData, table, 0, 0);
        }

        private (int processId, int windowHandle) GetNodeInfo(IUiNodeX node)
        {
            var processId = _driverService.GetAttribute<int>(node, UiNodeAttribute.ProcessId);
            var topNode = _driverService.GetTopParent(node);
            var windowHandle = _driverService.GetAttribute<int>(topNode, UiNodeAttribute.WindowHandle);
            return (processId, windowHandle);
        }

        private ExcelDataTableInfo CreateTableInfo(
            ExcelRangeData rangeData,
            DataTable dataTable,
            int processId,
            int windowHandle)
        {
            var isEmpty = dataTable == null || !dataTable.IsInitialized || dataTable.Columns.Count == 0;
            var cellTypes = CreateCellTypes(rangeData, dataTable, isEmpty);

            return new ExcelDataTableInfo
            {
                DataTable = isEmpty ? null : dataTable,
                ProcessId = processId,
                WindowHandle = windowHandle,
                SelectionAddress = rangeData.RangeAddress,
                WriteAddress = rangeData.WriteAddress,
                Node = _driverService.GetFromWindowHandle(windowHandle),
                CellTypes = cellTypes
            };
        }

        private static Dictionary<string, DataTableCellTypeInfo> CreateCellTypes(
            ExcelRangeData rangeData,
            DataTable dataTable,
            bool isEmpty)
        {
            var cellTypes = new Dictionary<string, DataTableCellTypeInfo>();

            if (!isEmpty && rangeData.CellTypes != null)
            {
                dataTable.Columns.ForEachWithIndex<DataColumn>((column, index) =>
                {
                    // CellTypes[0] because we only have 1 row with values
                    var cellFromExcel = rangeData.CellTypes[0][index];

                    var cellType = cellFromExcel == null ?
                            null :
                            new DataTableCellTypeInfo
                            {
                                CellType = cellFromExcel.CellType,
                                IsDropdown = cellFromExcel.IsDropdown,
                                DropdownOptions = cellFromExcel.DropdownOptions
                            };

                    cellTypes.Add(column.ColumnName, cellType);
                });
            }

            return cellTypes;
        }

        /// <summary>
        /// It changes the number of columns of a given excel range, in order
        /// to keep the number of rows and the row/column offset.
        /// </summary>
        /// <param name="oldRange">Excel range to change (ex.: "A3:H16").</param>
        /// <param name="numberOfColumns">Number of columns the new range will have.</param>
        /// <returns>Returns an excel range with the number of rows unchanged and the number of columns row as specified.</returns>
        private static string ResizeExcelRange(string oldRange, int numberOfColumns)
        {
            var range = SheetsRangeConverter.FromString(oldRange);
            range.Stop = new CellAddress(range.Start.Offset(numberOfColumns, 0).Column, range.Stop.Row);
            return SheetsRangeConverter.ToString(range);
        }
    }
}
