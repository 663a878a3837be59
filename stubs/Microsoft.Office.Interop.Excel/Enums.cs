// Stand-in for Excel's interop enumerations: the names that parts 053 and 224 use. Only the text-import
// enums carry numbers: 224's own enums give them and are cast into these. Excel is not rebuilt here.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAutoFillType { xlFillDefault }

    public enum XlAutoFilterOperator { xlAnd, xlOr, xlFilterValues }

    public enum XlAxisGroup { xlPrimary, xlSecondary }

    public enum XlAxisType { xlCategory, xlValue, xlSeriesAxis }

    public enum XlCellType { xlCellTypeFormulas, xlCellTypeBlanks, xlCellTypeLastCell, xlCellTypeVisible }

    public enum XlChartType
    {
        xlArea,
        xlLine,
        xlPie,
        xlXYScatter,
        xlDoughnut,
        xlXYScatterSmooth,
        xlXYScatterSmoothNoMarkers,
        xlXYScatterLines,
        xlXYScatterLinesNoMarkers,
        xlAreaStacked,
        xlAreaStacked100,
        xlColumnClustered,
        xlColumnStacked,
        xlColumnStacked100,
        xlBarClustered,
        xlBarStacked,
        xlBarStacked100,
        xlLineStacked,
        xlLineStacked100,
        xlLineMarkers,
        xlLineMarkersStacked,
        xlLineMarkersStacked100
    }

    public enum XlConnectionType { xlConnectionTypeOLEDB }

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
        xlVar,
        xlVarP,
        xlUnknown
    }

    public enum XlDVType { xlValidateWholeNumber, xlValidateDecimal, xlValidateList, xlValidateDate, xlValidateTime }

    public enum XlDeleteShiftDirection { xlShiftToLeft, xlShiftUp }

    public enum XlDirection { xlDown, xlToLeft, xlToRight, xlUp }

    public enum XlFileFormat { xlCSV, xlOpenXMLWorkbook, xlOpenXMLWorkbookMacroEnabled, xlExcel12, xlExcel8 }

    public enum XlFindLookIn { xlFormulas, xlValues }

    public enum XlFixedFormatQuality { xlQualityStandard, xlQualityMinimum }

    public enum XlFixedFormatType { xlTypePDF }

    public enum XlHAlign
    {
        xlHAlignGeneral,
        xlHAlignFill,
        xlHAlignCenterAcrossSelection,
        xlHAlignCenter,
        xlHAlignDistributed,
        xlHAlignJustify,
        xlHAlignLeft,
        xlHAlignRight
    }

    public enum XlInsertShiftDirection { xlShiftDown, xlShiftToRight }

    public enum XlLayoutRowType { xlCompactRow, xlTabularRow, xlOutlineRow }

    public enum XlListObjectSourceType { xlSrcRange }

    public enum XlLookAt { xlWhole, xlPart }

    public enum XlPageFieldOrder { xlDownThenOver, xlOverThenDown }

    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone }

    public enum XlPasteType { xlPasteAll, xlPasteFormats, xlPasteFormulas, xlPasteValues }

    public enum XlPivotFieldDataType { xlDate, xlNumber, xlText }

    public enum XlPivotFieldOrientation { xlHidden, xlRowField, xlColumnField, xlPageField, xlDataField }

    public enum XlPivotFieldRepeatLabels { xlDoNotRepeatLabels, xlRepeatLabels }

    public enum XlPivotTableMissingItems { xlMissingItemsDefault, xlMissingItemsNone }

    public enum XlPivotTableSourceType { xlDatabase }

    public enum XlReferenceStyle { xlA1, xlR1C1 }

    public enum XlSearchDirection { xlNext, xlPrevious }

    public enum XlSearchOrder { xlByRows, xlByColumns }

    public enum XlSheetVisibility { xlSheetVisible, xlSheetHidden, xlSheetVeryHidden }

    public enum XlSortDataOption { xlSortNormal, xlSortTextAsNumbers }

    public enum XlSortMethod { xlPinYin, xlStroke }

    public enum XlSortOn { xlSortOnValues }

    public enum XlSortOrder { xlAscending, xlDescending }

    public enum XlSortOrientation { xlSortRows, xlSortColumns }

    public enum XlTextParsingType { xlDelimited = 1, xlFixedWidth = 2 }

    public enum XlTextQualifier { xlTextQualifierDoubleQuote = 1, xlTextQualifierSingleQuote = 2, xlTextQualifierNone = -4142 }

    public enum XlUnderlineStyle
    {
        xlUnderlineStyleNone,
        xlUnderlineStyleSingle,
        xlUnderlineStyleDouble,
        xlUnderlineStyleSingleAccounting,
        xlUnderlineStyleDoubleAccounting
    }

    public enum XlVAlign
    {
        xlVAlignTop,
        xlVAlignCenter,
        xlVAlignBottom,
        xlVAlignJustify,
        xlVAlignDistributed
    }

    public enum XlWindowState { xlMaximized, xlMinimized, xlNormal }

    public enum XlYesNoGuess { xlGuess, xlYes, xlNo }

    public enum XlSaveAsAccessMode { xlNoChange, xlShared, xlExclusive }
}
