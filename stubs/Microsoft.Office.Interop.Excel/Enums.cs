// Stand-in for Excel's interop enumerations: the names that parts 053 and 224 use. Excel is not rebuilt here,
// so the members carry no values of Excel's own; they only name the choices that the callers hand to Excel.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAutoFillType
    {
        xlFillDefault
    }

    public enum XlAutoFilterOperator
    {
        xlAnd,
        xlFilterValues,
        xlOr
    }

    public enum XlAxisGroup
    {
        xlPrimary
    }

    public enum XlAxisType
    {
        xlCategory,
        xlValue
    }

    public enum XlCellType
    {
        xlCellTypeBlanks,
        xlCellTypeFormulas,
        xlCellTypeLastCell,
        xlCellTypeVisible
    }

    public enum XlChartType
    {
        xlArea,
        xlAreaStacked,
        xlAreaStacked100,
        xlBarClustered,
        xlBarStacked,
        xlBarStacked100,
        xlColumnClustered,
        xlColumnStacked,
        xlColumnStacked100,
        xlDoughnut,
        xlLine,
        xlLineMarkers,
        xlLineMarkersStacked,
        xlLineMarkersStacked100,
        xlLineStacked,
        xlLineStacked100,
        xlPie,
        xlXYScatter,
        xlXYScatterLines,
        xlXYScatterLinesNoMarkers,
        xlXYScatterSmooth,
        xlXYScatterSmoothNoMarkers
    }

    public enum XlConnectionType
    {
        xlConnectionTypeOLEDB
    }

    public enum XlConsolidationFunction
    {
        xlAverage,
        xlCount,
        xlCountNums,
        xlMax,
        xlMin,
        xlProduct,
        xlStDev,
        xlStDevP,
        xlSum,
        xlUnknown,
        xlVar,
        xlVarP
    }

    public enum XlDVType
    {
        xlValidateDate,
        xlValidateDecimal,
        xlValidateList,
        xlValidateTime,
        xlValidateWholeNumber
    }

    public enum XlDeleteShiftDirection
    {
        xlShiftToLeft,
        xlShiftUp
    }

    public enum XlDirection
    {
        xlDown,
        xlToLeft,
        xlToRight,
        xlUp
    }

    public enum XlFileFormat
    {
        xlCSV,
        xlExcel12,
        xlExcel8,
        xlOpenXMLWorkbook,
        xlOpenXMLWorkbookMacroEnabled
    }

    public enum XlFindLookIn
    {
        xlFormulas,
        xlValues
    }

    public enum XlFixedFormatQuality
    {
        xlQualityMinimum,
        xlQualityStandard
    }

    public enum XlFixedFormatType
    {
        xlTypePDF
    }

    public enum XlHAlign
    {
        xlHAlignCenter,
        xlHAlignCenterAcrossSelection,
        xlHAlignDistributed,
        xlHAlignFill,
        xlHAlignGeneral,
        xlHAlignJustify,
        xlHAlignLeft,
        xlHAlignRight
    }

    public enum XlInsertShiftDirection
    {
        xlShiftDown
    }

    public enum XlLayoutRowType
    {
        xlCompactRow,
        xlOutlineRow,
        xlTabularRow
    }

    public enum XlListObjectSourceType
    {
        xlSrcRange
    }

    public enum XlLookAt
    {
        xlPart,
        xlWhole
    }

    public enum XlPageFieldOrder
    {
        xlDownThenOver
    }

    public enum XlPasteSpecialOperation
    {
        xlPasteSpecialOperationNone
    }

    public enum XlPasteType
    {
        xlPasteAll,
        xlPasteFormats,
        xlPasteFormulas,
        xlPasteValues
    }

    public enum XlPivotFieldDataType
    {
        xlText
    }

    public enum XlPivotFieldOrientation
    {
        xlColumnField,
        xlDataField,
        xlPageField,
        xlRowField
    }

    public enum XlPivotFieldRepeatLabels
    {
        xlRepeatLabels
    }

    public enum XlPivotTableMissingItems
    {
        xlMissingItemsDefault
    }

    public enum XlPivotTableSourceType
    {
        xlDatabase
    }

    public enum XlReferenceStyle
    {
        xlA1,
        xlR1C1
    }

    public enum XlSearchDirection
    {
        xlNext,
        xlPrevious
    }

    public enum XlSearchOrder
    {
        xlByColumns,
        xlByRows
    }

    public enum XlSheetVisibility
    {
        xlSheetVisible
    }

    public enum XlSortDataOption
    {
        xlSortNormal
    }

    public enum XlSortMethod
    {
        xlPinYin
    }

    public enum XlSortOn
    {
        xlSortOnValues
    }

    public enum XlSortOrder
    {
        xlAscending,
        xlDescending
    }

    public enum XlSortOrientation
    {
        xlSortColumns
    }

    public enum XlTextParsingType
    {
        xlDelimited,
        xlFixedWidth
    }

    public enum XlTextQualifier
    {
        xlTextQualifierDoubleQuote
    }

    public enum XlUnderlineStyle
    {
        xlUnderlineStyleDouble,
        xlUnderlineStyleDoubleAccounting,
        xlUnderlineStyleNone,
        xlUnderlineStyleSingle,
        xlUnderlineStyleSingleAccounting
    }

    public enum XlVAlign
    {
        xlVAlignBottom,
        xlVAlignCenter,
        xlVAlignDistributed,
        xlVAlignJustify,
        xlVAlignTop
    }

    public enum XlWindowState
    {
        xlMinimized,
        xlNormal
    }

    public enum XlYesNoGuess
    {
        xlGuess = 0,
        xlYes = 1,
        xlNo = 2
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
        xlShared = 2,
        xlExclusive = 3
    }
}
