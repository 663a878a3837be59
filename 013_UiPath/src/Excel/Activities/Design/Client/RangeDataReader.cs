/*
 * Reads Excel ranges into ExcelRangeData from three entry points: an add-in selection response, a
 * set of sheet and address options, or a start cell when only cell types are needed. Each entry
 * point first rejects addresses containing a comma and then resolves a range on the workbook
 * handle. The two data paths share ReadRangeByMode, which picks a reader by read mode and fills
 * the table, header flag and write address. It can also read cell types over the write range.
 * Every reader it creates receives the settings given to the constructor.
 */
using System;
using System.Data;
using System.Linq;
using UiPath.Excel.Activities.Design.Business.AddInContract;

namespace UiPath.Excel.Activities.Design.Client;

internal class RangeDataReader : IRangeDataReader
{
    private readonly ExcelClientSettings _settings;
    private const string ExcelMultipleAddressSeparator = ",";

    public RangeDataReader(ExcelClientSettings settings)
    {
        _settings = settings;
    }

    public ExcelRangeData ReadDataFromExcelAddInSessionResponse(IExcelApiConnector excelApiConnector, ExcelAddInSession session,
        UiPath.Excel.Activities.Design.Business.AddInContract.SelectionResponse selectionResponse)
    {
        // This runs before the handle is opened, so a comma-separated address throws without
        // touching the workbook.
        CheckForMultipleRangeAddress(selectionResponse.Address);

        using IWorkbookQuickHandleInternal workbookHandle = excelApiConnector.GetExcelHandle(session.ExcelWrapper).AsInternal();
        IReadRangeRef? range = null;
        // A range selection with no address reads the whole sheet, and a table selection reads by
        // table name. Any other selection type leaves range null, and ReadRangeByMode then returns
        // null.
        switch (selectionResponse.Type)
        {
            case Business.AddInContract.SelectionType.Range:
                if (selectionResponse.Address != null)
                    range = workbookHandle.Sheet[selectionResponse.Sheet].Range[selectionResponse.Address];
                else if (selectionResponse.Address == null)
                    range = workbookHandle.Sheet[selectionResponse.Sheet];
                break;
            case Business.AddInContract.SelectionType.Table:
                range = workbookHandle.Table[selectionResponse.Name];
                break;
        }
        // Only the session's read mode is set on these options.
        return ReadRangeByMode(workbookHandle, range, new ReadRangeOptions(){ReadMode = session.ReadRangeMode});
    }

    public ExcelRangeData? ReadDataFromExcelAddress(IWorkbookQuickHandle workbookHandle, ReadRangeOptions options)
    {
        CheckForMultipleRangeAddress(options.LocalAddress);

        // The text is parsed as R1C1 or A1 and rendered back through ToStringAddress, so the range
        // indexer receives the parser's output rather than the raw text.
        var parsed = options.IsR1C1Address
            ? ExcelAddressParser.ParseRangeR1C1Address(options.LocalAddress)
            : ExcelAddressParser.ParseRangeA1Address(options.LocalAddress);
        var rangeExcel = workbookHandle.Sheet[options.SheetName].Range[parsed.ToStringAddress()];

        return ReadRangeByMode(workbookHandle, rangeExcel, options);
    }

    public CellTypeWrapper[][] ReadCellTypes(IWorkbookQuickHandle workbookHandle, string sheetName, string startAddress, bool isR1C1Address, int rows, int columns)
    {
        CheckForMultipleRangeAddress(startAddress);

        var parsedAddress = isR1C1Address ? ExcelAddressParser.ParseRangeR1C1Address(startAddress) : ExcelAddressParser.ParseRangeA1Address(startAddress);
        var firstCellExcel = workbookHandle.Sheet[sheetName].Range[parsedAddress.ToStringAddress()];

        // Cell types here always come from the generic reader, whatever the read mode.
        GenericDataReader dataExtractor = new GenericDataReader(_settings);
        return dataExtractor.ReadCellTypes(workbookHandle, firstCellExcel, rows, columns);
    }

    private void CheckForMultipleRangeAddress(string? address)
    {
        // A comma marks a multi-area address such as A1:B2,D4. Null and comma-free addresses pass.
        if (address?.Contains(ExcelMultipleAddressSeparator) == true)
            throw new ExcelException(Properties.UiPath_Excel_Activities_Design.Client_RangeDataReader_MultipleSelection_NotSupported);
    }

    private ExcelRangeData? ReadRangeByMode(IWorkbookQuickHandle workbookHandle, IReadRangeRef? range, ReadRangeOptions options)
    {
        // A null range, which comes from an unhandled selection type, returns null instead of
        // data.
        if (range is null) return null;
        // The address has the form worksheet!address, for example Sheet1!A1:C5.
        var excelRangeData = new ExcelRangeData()
        {
            RangeAddress = range.Worksheet + "!" + range.Address,
        };

        GenericDataReader dataExtractor;
        switch (options.ReadMode)
        {
            // Both header modes use the header-only reader; the types variant differs only in the
            // extra cell-type read below.
            case ReadRangeMode.ReadHeader:
            case ReadRangeMode.ReadHeaderAndTypes:
                dataExtractor = new HeaderOnlyDataReader(_settings);
                break;
            case ReadRangeMode.ReadHeaderAndData:
                // A single cell (one row, one column) goes to the smart-select reader, which
                // widens it to surrounding data. Larger ranges are read as given.
                dataExtractor = range.GetNumberOfColumns() == 1 && range.RowCount == 1
                    ? new SmartSelectDataReader(_settings)
                    : new GenericDataReader(_settings);
                break;
            default:
                dataExtractor = new GenericDataReader(_settings);
                break;
        }

        System.Data.DataTable rangeData = dataExtractor.ReadRangeData(workbookHandle, range, out string writeAddress, out bool headerFound);
        excelRangeData.DataTable = rangeData;
        excelRangeData.HeaderFound = headerFound;
        // A reader may leave writeAddress null, and then the full range address is used.
        excelRangeData.WriteAddress = writeAddress ?? excelRangeData.RangeAddress;
        if (options.ReadMode == ReadRangeMode.ReadHeaderAndTypes)
        {
            var writeRange = workbookHandle.Sheet[range.Worksheet].Range[excelRangeData.WriteAddress];
            // Cell types are read over the write range. The size is the requested rows and columns
            // or, when those are unset, the original range's row and column counts.
            excelRangeData.CellTypes = dataExtractor.ReadCellTypes(workbookHandle, writeRange, options.CellTypeRows ?? range.RowCount, options.CellTypeColumns ?? range.GetNumberOfColumns());
        }

        return excelRangeData;
    }
}
