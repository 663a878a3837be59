/*
 * Builds the text of a VB expression that selects part of an Excel workbook, such as
 * Sheet("S1").Range("A1:B2"), by appending segments to one shared StringBuilder. Each segment
 * method puts a dot before its text when the buffer already has content. Names are quoted and
 * escaped unless the caller says they are already expressions. Because the buffer persists between
 * calls, the order of the calls sets the order of the chain. BuildAndReset returns the text and
 * starts a new buffer seeded with the optional variable name. The SelectionResponse overload picks
 * the segments from the selection kind and reports the CLR type the expression evaluates to.
 */
using System;
using System.Text;
using UiPath.Excel.Activities.Design.Business.AddInContract;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Excel.Activities.Design.Services.Helpers;

namespace UiPath.Excel.Activities.Design.Business
{
    /// <summary>
    /// Builder class for creating a VB expression from Excel workbook selection
    /// </summary>
    internal class ExcelExpressionBuilder : IExcelAddInExpressionBuilder
    {
        #region Fields
        /// <summary>
        /// Replaced, not cleared, by Initialize, so a string returned earlier is never affected by
        /// later appends.
        /// </summary>
        private StringBuilder _stringBuilder;
        /// <summary>
        /// Optional prefix written at the start of every new buffer, so with "wb" the call
        /// Sheet("S1") yields wb.Sheet("S1").
        /// </summary>
        private readonly string _variableName;
        private const string NewLine = "\n";
        private const string CarriageReturn = "\r";
        /// <summary>
        /// The quoted name becomes the format string, and the line feed and carriage return
        /// expressions fill its {0} and {1} slots.
        /// </summary>
        private const string EscapedExpressionTemplate = "string.Format(\"{0}\", {1}, {2})";
        #endregion


        #region Constructors
        /// <summary>
        /// Seeds the buffer right away, so the first segment appended after a variable name gets a
        /// leading dot.
        /// </summary>
        public ExcelExpressionBuilder(string variableName = null)
        {
            _variableName = variableName;
            Initialize();
        }
        #endregion


        #region Public Methods
        public IExcelExpressionBuilder Table(string tableName)
        {
            return Table(tableName, false);
        }
        /// <summary>
        /// Adds a VB code snippet that represents Excel selection of a Table 
        /// </summary>
        public IExcelExpressionBuilder Table(string tableNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();

            // A null name stays null and the interpolation prints nothing, giving Table().
            var tableName = isExpression ? tableNameOrExpression : SanitizeExcelName(tableNameOrExpression);

            _stringBuilder.Append($"Table({tableName})");

            return this;
        }

        /// <summary>
        /// The sheet segment is appended first, so the chain reads Sheet(...).PivotTable(...).
        /// </summary>
        internal ExcelExpressionBuilder PivotTable(string sheetName, string tableName)
        {
            Sheet(sheetName);
            PivotTable(tableName);

            return this;
        }
        /// <summary>
        /// Adds a VB code snippet that represents Excel selection of a Pivot Table 
        /// </summary>
        public IExcelExpressionBuilder PivotTable(string tableName)
        {
            return PivotTable(tableName, false);
        }

        public IExcelExpressionBuilder PivotTable(string tableNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();

            var tableName = isExpression ? tableNameOrExpression : SanitizeExcelName(tableNameOrExpression);

            _stringBuilder.Append($"PivotTable({tableName})");

            return this;
        }

        public IExcelExpressionBuilder Sheet(string sheetName)
        {
            return Sheet(sheetName, false);
        }
        /// <summary>
        /// Adds a VB code snippet that represents Excel selection of a Sheet 
        /// </summary>
        public IExcelExpressionBuilder Sheet(string sheetNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();

            var sheetName = isExpression ? sheetNameOrExpression : SanitizeExcelName(sheetNameOrExpression);

            _stringBuilder.Append($"Sheet({sheetName})");

            return this;
        }

        /// <summary>
        /// Appends two segments in order, so the result is Sheet("S1").Cell("A1") rather than a
        /// single combined call.
        /// </summary>
        public IExcelExpressionBuilder Cell(string sheetName, string cellName)
        {
            Sheet(sheetName);
            Cell(cellName);

            return this;
        }
        public IExcelExpressionBuilder Cell(string cellName)
        {
            return Cell(cellName, false);
        }
        /// <summary>
        /// Adds a VB code snippet that represents Excel selection of a Cell 
        /// </summary>
        public IExcelExpressionBuilder Cell(string cellNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();

            var cellName = isExpression ? cellNameOrExpression : SanitizeExcelName(cellNameOrExpression);

            _stringBuilder.Append($"Cell({cellName})");

            return this;
        }

        public IExcelExpressionBuilder Range(string sheetName, string rangeName)
        {
            Sheet(sheetName);
            Range(rangeName);

            return this;
        }
        public IExcelExpressionBuilder Range(string rangeName)
        {
            return Range(rangeName, false);
        }
        /// <summary>
        /// Adds a VB code snippet that represents Excel selection of a Range 
        /// </summary>
        public IExcelExpressionBuilder Range(string rangeNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();

            var rangeName = isExpression ? rangeNameOrExpression : SanitizeExcelName(rangeNameOrExpression);

            _stringBuilder.Append($"Range({rangeName})");

            return this;
        }

        public IExcelExpressionBuilder Column(string columnName)
        {
            return Column(columnName, false);
        }
        public IExcelExpressionBuilder Column(string columnNameOrExpression, bool isExpression)
        {
            // Unlike the other segment methods, an empty column name is rejected before anything
            // is appended, so the buffer stays unchanged.
            if (String.IsNullOrEmpty(columnNameOrExpression))
            {
                throw new Excel.ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelExpressionBuilder_ColumnNameIsEmpty);
            }

            AddDotSeparatorIfRequired();

            var columnName = isExpression ? columnNameOrExpression : SanitizeExcelName(columnNameOrExpression);

            _stringBuilder.Append($"ByField({columnName})");

            return this;
        }

        public IExcelExpressionBuilder ColumnByIndex(int columnIndex)
        {
            // The bounds are the one-based column limits shifted down by one, so the index taken
            // here is zero-based.
            if (columnIndex < (ExcelConstants.MinColumnIndex - 1) ||
               columnIndex > (ExcelConstants.XslxMaxColumnIndex - 1))
            {
                throw new Excel.ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelIndexInputViewModel_IndexIsInvalid);
            }

            AddDotSeparatorIfRequired();

            // The index goes in as a numeric literal, so it is not quoted.
            _stringBuilder.Append($"{ExcelConstants.ByIndexExpression}({columnIndex})");

            return this;
        }

        public IExcelExpressionBuilder ColumnByIndex(string columnIndexExpression)
        {
            if (String.IsNullOrEmpty(columnIndexExpression))
            {
                throw new ArgumentNullException(nameof(columnIndexExpression));
            }

            AddDotSeparatorIfRequired();

            _stringBuilder.Append($"{ExcelConstants.ByIndexExpression}({columnIndexExpression})");

            return this;
        }

        /// <summary>
        /// No dot separator is added, so on an empty buffer the result is just the quoted name,
        /// such as "Amount".
        /// </summary>
        public IExcelAddInExpressionBuilder ColumnName(string columnName)
        {
            _stringBuilder.Append(SanitizeExcelName(columnName));
            
            return this;
        }

        public void Clear()
        {
            _stringBuilder.Clear();
        }

        public string BuildAndReset()
        {
            // Initialize runs after the text is read, so the next chain starts again from the
            // variable name.
            String result = _stringBuilder.ToString();

            Initialize();

            return result;
        }

        public string BuildAndReset(SelectionResponse selection, Type autoCompleteType, out Type expressionType)
        {
            // In a sheet scope the sheet segment is left out, because the expression is resolved
            // against that sheet.
            if (ExcelTypeHelper.IsSheetType(autoCompleteType))
                return InternalDynamicSheetBuildAndReset(selection, out expressionType);
            
            return InternalDefaultBuildAndReset(selection, autoCompleteType, out expressionType);
        }
        #endregion


        #region Private Methods
        private void Initialize()
        {
            _stringBuilder = new StringBuilder();
            // With no variable name the buffer starts empty, so the first segment gets no leading
            // dot.
            if(_variableName != null)
                _stringBuilder.Append(_variableName ?? "");
        }


        private void AddDotSeparatorIfRequired()
        {
            // Only an empty buffer skips the dot, which keeps the first segment from starting with
            // one.
            if (_stringBuilder.Length > 0)
            {
                _stringBuilder.Append(".");
            }
        }

        private string SanitizeExcelName(string name)
        {
            if (name == null)
                return null;

            name = ItemNameToValidVbSubExpression(name);

            return name;
        }

        private static string ItemNameToValidVbSubExpression(string itemName)
        {
            itemName = EscapeChars(itemName);

            // Quotes are escaped first, so the quotes doubled here remain inside the format string
            // built below.
            if ((itemName?.Contains(NewLine) == true) || (itemName?.Contains(CarriageReturn) == true))
            {
                // Line feeds become {0} and carriage returns become {1}. For example, a\r\nb
                // becomes a{1}{0}b, which the template fills with the matching VB constants.
                string expressionFormat = itemName.Replace(NewLine, "{0}");
                expressionFormat = expressionFormat.Replace(CarriageReturn, "{1}");

                return String.Format(EscapedExpressionTemplate, expressionFormat, VbExpressions.VbLineFeed, VbExpressions.VbCarriageReturn);
            }

            // For example, the name My "T" becomes "My ""T""" after escaping and quoting.
            return SurroundWithQuotes(itemName);
        }
        private static string SurroundWithQuotes(string srcStr)
        {
            return $"\"{srcStr}\"";
        }

        private static string EscapeChars(string srcString)
        {
            // VB writes a quote inside a string literal as two quotes.
            srcString = srcString.Replace("\"", "\"\"");

            return srcString;
        }

        private string InternalDefaultBuildAndReset(SelectionResponse selection, Type autoCompleteType, out Type expressionType)
        {
            switch (selection.Type)
            {
                case SelectionType.Cell:
                    expressionType = typeof(ExcelValue);
                    // A cell selection becomes Sheet(...).Cell(...) and evaluates to an
                    // ExcelValue.
                    return Cell(selection.Sheet, selection.GetCellLocation()).BuildAndReset();
                case SelectionType.Range:
                    expressionType = typeof(RangeValue);
                    return Range(selection.Sheet, selection.GetRangeLocation()).BuildAndReset();
                case SelectionType.Table:
                    expressionType = typeof(RangeValue);
                    // Only the table name is used here, with no sheet segment, unlike a pivot
                    // table selection.
                    return Table(selection.Name).BuildAndReset();
                case SelectionType.PivotTable:
                    expressionType = typeof(RangeValue);
                    return PivotTable(selection.Sheet, selection.Name).BuildAndReset();
                case SelectionType.Column:
                    // In a current-row context the column selects a value from the row. Otherwise
                    // the expression is just the column's name as a String.
                    if (ExcelTypeHelper.IsCurrentRowType(autoCompleteType))
                    {
                        expressionType = typeof(ExcelValue);
                        // For example, a scope-relative address "3" becomes index 2, because the
                        // address is one-based and ColumnByIndex takes a zero-based index.
                        // Int32.Parse throws FormatException on text that is not numeric.
                        return selection.RelativeToScope ? ColumnByIndex(Int32.Parse(selection.Address) - 1).BuildAndReset() : 
                            Column(selection.Address).BuildAndReset();
                    }
                    expressionType = typeof(String);
                    return ColumnName(selection.Address).BuildAndReset();
                default:
                    expressionType = null;
                    throw new NotSupportedException($"Unknown selection response of type: {selection.Type}");
            }
        }

        private string InternalDynamicSheetBuildAndReset(SelectionResponse selection, out Type expressionType)
        {
            switch (selection.Type)
            {
                case SelectionType.Cell:
                    expressionType = typeof(ExcelValue);
                    // The same segments as the default path, minus the sheet, so a cell gives
                    // Cell("A1") alone.
                    return Cell(selection.GetCellLocation()).BuildAndReset();
                case SelectionType.Range:
                    expressionType = typeof(RangeValue);
                    return Range(selection.GetRangeLocation()).BuildAndReset();
                case SelectionType.Table:
                    // Tables and columns have no sheet-relative form here, so these selections
                    // throw before anything is appended.
                    throw new NotSupportedException(Properties.UiPath_Excel_Activities_Design.ExcelExpressionBuilder_DynamicSheetTableSelectionNotSupported);
                case SelectionType.PivotTable:
                    expressionType = typeof(RangeValue);
                    return PivotTable(selection.Name).BuildAndReset();
                case SelectionType.Column:
                    throw new NotSupportedException(Properties.UiPath_Excel_Activities_Design.ExcelExpressionBuilder_DynamicSheetColumnSelectionNotSupported);
                default:
                    expressionType = null;
                    throw new NotSupportedException($"Unknown selection response of type: {selection.Type}");
            }
        }
        #endregion
    }
}
