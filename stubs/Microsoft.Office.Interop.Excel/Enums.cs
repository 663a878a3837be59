// Stand-in for Excel's interop enumerations: the names that parts 053 and 224 use, with the values of Excel's
// type library, so that the choices handed to a running Excel mean the same there. Excel is not rebuilt here.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAutoFillType { xlFillDefault = 0 }

    public enum XlAutoFilterOperator { xlAnd = 1, xlOr = 2, xlFilterValues = 7 }

    public enum XlAxisGroup { xlPrimary = 1, xlSecondary = 2 }

    public enum XlAxisType { xlCategory = 1, xlValue = 2, xlSeriesAxis = 3 }

    public enum XlCellType { xlCellTypeFormulas = -4123, xlCellTypeBlanks = 4, xlCellTypeLastCell = 11, xlCellTypeVisible = 12 }

    public enum XlChartType
    {
        xlArea = 1,
        xlLine = 4,
        xlPie = 5,
        xlXYScatter = -4169,
        xlDoughnut = -4120,
        xlXYScatterSmooth = 72,
        xlXYScatterSmoothNoMarkers = 73,
        xlXYScatterLines = 74,
        xlXYScatterLinesNoMarkers = 75,
        xlAreaStacked = 76,
        xlAreaStacked100 = 77,
        xlColumnClustered = 51,
        xlColumnStacked = 52,
        xlColumnStacked100 = 53,
        xlBarClustered = 57,
        xlBarStacked = 58,
        xlBarStacked100 = 59,
        xlLineStacked = 63,
        xlLineStacked100 = 64,
        xlLineMarkers = 65,
        xlLineMarkersStacked = 66,
        xlLineMarkersStacked100 = 67
    }

    public enum XlConnectionType { xlConnectionTypeOLEDB = 1 }

    public enum XlConsolidationFunction
    {
        xlAverage = -4106,
        xlCount = -4112,
        xlCountNums = -4113,
        xlMax = -4136,
        xlMin = -4139,
        xlProduct = -4149,
        xlStDev = -4155,
        xlStDevP = -4156,
        xlSum = -4157,
        xlVar = -4164,
        xlVarP = -4165,
        xlUnknown = 1000
    }

    public enum XlDVType { xlValidateWholeNumber = 1, xlValidateDecimal = 2, xlValidateList = 3, xlValidateDate = 4, xlValidateTime = 5 }

    public enum XlDeleteShiftDirection { xlShiftToLeft = -4159, xlShiftUp = -4162 }

    public enum XlDirection { xlDown = -4121, xlToLeft = -4159, xlToRight = -4161, xlUp = -4162 }

    public enum XlFileFormat { xlCSV = 6, xlOpenXMLWorkbook = 51, xlOpenXMLWorkbookMacroEnabled = 52, xlExcel12 = 50, xlExcel8 = 56 }

    public enum XlFindLookIn { xlFormulas = -4123, xlValues = -4163 }

    public enum XlFixedFormatQuality { xlQualityStandard = 0, xlQualityMinimum = 1 }

    public enum XlFixedFormatType { xlTypePDF = 0 }

    public enum XlHAlign
    {
        xlHAlignGeneral = 1,
        xlHAlignFill = 5,
        xlHAlignCenterAcrossSelection = 7,
        xlHAlignCenter = -4108,
        xlHAlignDistributed = -4117,
        xlHAlignJustify = -4130,
        xlHAlignLeft = -4131,
        xlHAlignRight = -4152
    }

    public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }

    public enum XlLayoutRowType { xlCompactRow = 0, xlTabularRow = 1, xlOutlineRow = 2 }

    public enum XlListObjectSourceType { xlSrcRange = 1 }

    public enum XlLookAt { xlWhole = 1, xlPart = 2 }

    public enum XlPageFieldOrder { xlDownThenOver = 1, xlOverThenDown = 2 }

    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone = -4142 }

    public enum XlPasteType { xlPasteAll = -4104, xlPasteFormats = -4122, xlPasteFormulas = -4123, xlPasteValues = -4163 }

    public enum XlPivotFieldDataType { xlDate = 2, xlNumber = -4145, xlText = -4158 }

    public enum XlPivotFieldOrientation { xlHidden = 0, xlRowField = 1, xlColumnField = 2, xlPageField = 3, xlDataField = 4 }

    public enum XlPivotFieldRepeatLabels { xlDoNotRepeatLabels = 1, xlRepeatLabels = 2 }

    public enum XlPivotTableMissingItems { xlMissingItemsDefault = -1, xlMissingItemsNone = 0 }

    public enum XlPivotTableSourceType { xlDatabase = 1 }

    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }

    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }

    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }

    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }

    public enum XlSortDataOption { xlSortNormal = 0, xlSortTextAsNumbers = 1 }

    public enum XlSortMethod { xlPinYin = 1, xlStroke = 2 }

    public enum XlSortOn { xlSortOnValues = 0 }

    public enum XlSortOrder { xlAscending = 1, xlDescending = 2 }

    public enum XlSortOrientation { xlSortRows = 2, xlSortColumns = 1 }

    public enum XlTextParsingType { xlDelimited = 1, xlFixedWidth = 2 }

    public enum XlTextQualifier { xlTextQualifierDoubleQuote = 1, xlTextQualifierSingleQuote = 2, xlTextQualifierNone = -4142 }

    public enum XlUnderlineStyle
    {
        xlUnderlineStyleNone = -4142,
        xlUnderlineStyleSingle = 2,
        xlUnderlineStyleDouble = -4119,
        xlUnderlineStyleSingleAccounting = 4,
        xlUnderlineStyleDoubleAccounting = 5
    }

    public enum XlVAlign
    {
        xlVAlignTop = -4160,
        xlVAlignCenter = -4108,
        xlVAlignBottom = -4107,
        xlVAlignJustify = -4130,
        xlVAlignDistributed = -4117
    }

    public enum XlWindowState { xlMaximized = -4137, xlMinimized = -4140, xlNormal = -4143 }

    public enum XlYesNoGuess { xlGuess = 0, xlYes = 1, xlNo = 2 }

    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
}
