/*
 * Builds Excel expression text by appending member-access segments to one StringBuilder, for
 * example a sheet indexer followed by a cell indexer, joined by dots and optionally started by a
 * variable name. Each locator method either turns a literal name into a quoted string using the
 * subclass's rule or inserts a caller-supplied expression unchanged, then wraps it in the
 * subclass's indexer brackets. Two-argument overloads put a Sheet segment before the item segment.
 * BuildAndReset returns the accumulated text and restarts from the prefix alone, so one instance
 * can build many expressions in turn. The selection overload turns a picked cell, range, table,
 * pivot table, column or chart into an expression and reports the type of value it yields.
 */
using System;
using System.Linq;
using System.Text;
using UiPath.Excel.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Business.AddInContract;
using UiPath.Excel.Activities.Design.Services.Helpers;

namespace UiPath.Excel.Activities.Design.Services
{
    internal abstract class BaseExcelExpressionBuilder : IExcelAddInExpressionBuilder
    {
        /// <summary>
        /// These are the raw line-feed and carriage-return characters that subclasses look for when
        /// escaping names for their target language.
        /// </summary>
        protected const string NewLine = "\n";
        protected const string CarriageReturn = "\r";

        /// <summary>
        /// Holds the expression built so far; its length decides whether the next segment needs a
        /// leading dot.
        /// </summary>
        protected StringBuilder StringBuilder;
        /// <summary>
        /// Optional prefix written at the start of every new expression; when it is null,
        /// expressions begin directly with their first segment.
        /// </summary>
        private readonly string _variableName;

        protected BaseExcelExpressionBuilder(string variableName = null)
        {
            _variableName = variableName;
            Initialize();
        }

        public virtual IExcelExpressionBuilder Table(string tableName)
        {
            return Table(tableName, false);
        }

        /// <summary>
        /// With the C# builder and the prefix wb, Table("Sales") yields wb.Table["Sales"]. When
        /// isExpression is true, text such as name is inserted unquoted, giving wb.Table[name].
        /// </summary>
        public virtual IExcelExpressionBuilder Table(string tableNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();
            string tableLocator = isExpression ? tableNameOrExpression : SanitizeExcelName(tableNameOrExpression);

            StringBuilder.Append($"{nameof(IWorkbookQuickHandle.Table)}{WrapWithIndexerParentheses(tableLocator)}");
            return this;
        }

        public virtual IExcelExpressionBuilder PivotTable(string sheetName, string tableName)
        {
            Sheet(sheetName);
            PivotTable(tableName);
            return this;
        }

        public virtual IExcelExpressionBuilder PivotTable(string tableName)
        {
            return PivotTable(tableName, false);
        }

        public virtual IExcelExpressionBuilder PivotTable(string tableNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();
            string tableLocator = isExpression ? tableNameOrExpression : SanitizeExcelName(tableNameOrExpression);

            StringBuilder.Append($"{nameof(WorksheetQuickHandle.PivotTable)}{WrapWithIndexerParentheses(tableLocator)}");
            return this;
        }

        public virtual IExcelExpressionBuilder Sheet(string sheetName)
        {
            return Sheet(sheetName, false);
        }

        public virtual IExcelExpressionBuilder Sheet(string sheetNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();
            string sheetLocator = isExpression ? sheetNameOrExpression : SanitizeExcelName(sheetNameOrExpression);

            StringBuilder.Append($"{nameof(IWorkbookQuickHandle.Sheet)}{WrapWithIndexerParentheses(sheetLocator)}");
            return this;
        }

        /// <summary>
        /// Like the other two-argument overloads, this chains a Sheet segment first: on an empty C#
        /// builder, Cell("Data", "B2") gives Sheet["Data"].Cell["B2"].
        /// </summary>
        public virtual IExcelExpressionBuilder Cell(string sheetName, string cellName)
        {
            Sheet(sheetName);
            Cell(cellName);
            return this;
        }

        public virtual IExcelExpressionBuilder Cell(string cellName)
        {
            return Cell(cellName, false);
        }

        public virtual IExcelExpressionBuilder Cell(string cellNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();
            string cellLocator = isExpression ? cellNameOrExpression : SanitizeExcelName(cellNameOrExpression);

            StringBuilder.Append($"{nameof(WorksheetQuickHandle.Cell)}{WrapWithIndexerParentheses(cellLocator)}");
            return this;
        }

        public virtual IExcelExpressionBuilder Range(string sheetName, string rangeName)
        {
            Sheet(sheetName);
            Range(rangeName);
            return this;
        }

        public virtual IExcelExpressionBuilder Range(string rangeName)
        {
            return Range(rangeName, false);
        }

        public virtual IExcelExpressionBuilder Range(string rangeNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();
            string rangeLocator = isExpression ? rangeNameOrExpression : SanitizeExcelName(rangeNameOrExpression);

            StringBuilder.Append($"{nameof(WorksheetQuickHandle.Range)}{WrapWithIndexerParentheses(rangeLocator)}");
            return this;
        }

        public virtual IExcelExpressionBuilder Column(string columnName)
        {
            return Column(columnName, false);
        }

        public virtual IExcelExpressionBuilder Column(string columnNameOrExpression, bool isExpression)
        {
            // Null or empty input is rejected before the dot is written, so a failed call leaves
            // the builder unchanged.
            if (string.IsNullOrEmpty(columnNameOrExpression)) throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelExpressionBuilder_ColumnNameIsEmpty);

            AddDotSeparatorIfRequired();
            string columnName = isExpression ? columnNameOrExpression : SanitizeExcelName(columnNameOrExpression);

            StringBuilder.Append(
                $"{nameof(ICurrentRowQuickHandle.ByField)}{WrapWithIndexerParentheses(columnName)}");
            return this;
        }

        public virtual IExcelExpressionBuilder ColumnByIndex(int columnIndex)
        {
            // The index is zero-based: both bounds are the column constants shifted down by one,
            // which matches the one-based-to-zero-based conversion in
            // InternalDefaultBuildAndReset.
            if (columnIndex < ExcelConstants.MinColumnIndex - 1 || columnIndex > ExcelConstants.XslxMaxColumnIndex - 1) throw new ExcelException(Properties.UiPath_Excel_Activities_Design.ExcelIndexInputViewModel_IndexIsInvalid);
            AddDotSeparatorIfRequired();

            // The number is written as digits, not quoted, so it stays a numeric argument in the
            // generated code.
            StringBuilder.Append(
                $"{nameof(ICurrentRowQuickHandle.ByIndex)}{WrapWithIndexerParentheses(columnIndex.ToString())}");
            return this;
        }

        public virtual IExcelExpressionBuilder ColumnByIndex(string columnIndexExpression)
        {
            // An empty expression also raises ArgumentNullException; valid text is inserted as
            // given, without quoting or a range check.
            if (string.IsNullOrEmpty(columnIndexExpression)) throw new ArgumentNullException(nameof(columnIndexExpression));
            AddDotSeparatorIfRequired();

            StringBuilder.Append(
                $"{nameof(ICurrentRowQuickHandle.ByIndex)}{WrapWithIndexerParentheses(columnIndexExpression)}");
            return this;
        }

        public virtual IExcelExpressionBuilder Chart(string chartName)
        {
            return Chart(chartName, false);
        }

        public virtual IExcelExpressionBuilder Chart(string sheet, string chartName)
        {
            Sheet(sheet);
            Chart(chartName);
            return this;
        }

        public virtual IExcelExpressionBuilder Chart(string chartNameOrExpression, bool isExpression)
        {
            AddDotSeparatorIfRequired();
            string chartLocator = isExpression ? chartNameOrExpression : SanitizeExcelName(chartNameOrExpression);

            StringBuilder.Append($"{nameof(WorksheetQuickHandle.Chart)}{WrapWithIndexerParentheses(chartLocator)}");
            return this;
        }

        public virtual IExcelExpressionBuilder ColumnName(string columnName)
        {
            // Only the quoted literal is appended, with no dot and no member name. On a builder
            // without a prefix, the result is just the escaped column name as a string literal.
            StringBuilder.Append(SanitizeExcelName(columnName));
            return this;
        }

        public virtual void Clear()
        {
            // This also removes the variable prefix and does not restore it, unlike BuildAndReset,
            // so the next segment starts the expression without a dot.
            StringBuilder.Clear();
        }

        public virtual string BuildAndReset()
        {
            var result = StringBuilder.ToString();
            // The builder is reinitialized after its text is read, so the next chain starts from
            // the prefix again.
            Initialize();
            return result;
        }

        /// <summary>
        /// Segments are appended to whatever the builder already holds, so call this only when it
        /// contains just its initial prefix. A sheet-typed autocomplete target gets expressions
        /// relative to that sheet, with no Sheet segment.
        /// </summary>
        public virtual string BuildAndReset(SelectionResponse selection, Type autoCompleteType, out Type expressionType)
        {
            if (ExcelTypeHelper.IsSheetType(autoCompleteType))
            {
                return InternalDynamicSheetBuildAndReset(selection, out expressionType);
            }

            return InternalDefaultBuildAndReset(selection, autoCompleteType, out expressionType);
        }

        /// <summary>
        /// Subclasses define the target language: the brackets around an indexer argument, and how
        /// a raw name becomes a valid string literal.
        /// </summary>
        protected abstract string WrapWithIndexerParentheses(string expression);
        protected abstract string ItemNameToValidSubExpression(string itemName);

        /// <summary>
        /// Performs no escaping; callers must escape the content before wrapping it.
        /// </summary>
        protected static string SurroundWithQuotes(string srcStr)
        {
            return $"\"{srcStr}\"";
        }

        protected void AddDotSeparatorIfRequired()
        {
            // A dot goes before every segment except the first one in an empty builder; after the
            // prefix wb, a first Sheet segment becomes wb.Sheet[...].
            if (StringBuilder.Length > 0)
            {
                StringBuilder.Append(".");
            }
        }

        protected string SanitizeExcelName(string name)
        {
            // A null name stays null, and null interpolates as empty text inside the indexer
            // brackets.
            if (name == null) return null;

            name = ItemNameToValidSubExpression(name);
            return name;
        }

        private void Initialize()
        {
            StringBuilder = new StringBuilder();

            if (_variableName != null)
            {
                StringBuilder.Append($"{_variableName}");
            }
        }

        private string InternalDefaultBuildAndReset(SelectionResponse selection, Type autoCompleteType, out Type expressionType)
        {
            switch (selection.Type)
            {
                case SelectionType.Cell:
                    // Each case builds through the public methods and then calls BuildAndReset, so
                    // the builder is back at its prefix when this method returns.
                    expressionType = typeof(ExcelValue);
                    return Cell(selection.Sheet, selection.GetCellLocation()).BuildAndReset();
                case SelectionType.Range:
                    expressionType = typeof(RangeValue);
                    return Range(selection.Sheet, selection.GetRangeLocation()).BuildAndReset();
                case SelectionType.Table:
                    expressionType = typeof(RangeValue);
                    // A table is located from the workbook by its name alone, without a Sheet
                    // segment.
                    return Table(selection.Name).BuildAndReset();
                case SelectionType.PivotTable:
                    expressionType = typeof(RangeValue);
                    return PivotTable(selection.Sheet, selection.Name).BuildAndReset();
                case SelectionType.Column:
                    // For a current-row target, the column becomes an ExcelValue accessor: by
                    // header name when the selection is not relative to scope, otherwise by
                    // position.
                    if (ExcelTypeHelper.IsCurrentRowType(autoCompleteType))
                    {
                        expressionType = typeof(ExcelValue);
                        if (!selection.RelativeToScope)
                        {
                            return Column(selection.Address).BuildAndReset();
                        }
                        else
                        {
                            // Here the address holds a one-based number, so "3" yields ByIndex[2]
                            // in C#. A non-numeric address makes int.Parse throw a
                            // FormatException.
                            return ColumnByIndex(int.Parse(selection.Address) - 1).BuildAndReset();
                        }
                    }
                    else
                    {
                        // Any other target gets only the quoted column name, typed as string.
                        expressionType = typeof(string);
                        return ColumnName(selection.Address).BuildAndReset();
                    }
                case SelectionType.Chart:
                    expressionType = typeof(ChartQuickHandle);
                    return Chart(selection.Sheet, selection.Name).BuildAndReset();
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
                    // The expression is built relative to the sheet the target already represents,
                    // so no Sheet segment is added.
                    return Cell(selection.GetCellLocation()).BuildAndReset();
                case SelectionType.Range:
                    expressionType = typeof(RangeValue);
                    return Range(selection.GetRangeLocation()).BuildAndReset();
                case SelectionType.Table:
                    // Tables and columns cannot be expressed relative to a sheet here, so both are
                    // rejected.
                    throw new NotSupportedException(Properties.UiPath_Excel_Activities_Design.ExcelExpressionBuilder_DynamicSheetTableSelectionNotSupported);
                case SelectionType.PivotTable:
                    expressionType = typeof(RangeValue);
                    return PivotTable(selection.Name).BuildAndReset();
                case SelectionType.Chart:
                    expressionType = typeof(ChartQuickHandle);
                    return Chart(selection.Name).BuildAndReset();
                case SelectionType.Column:
                    throw new NotSupportedException(Properties.UiPath_Excel_Activities_Design.ExcelExpressionBuilder_DynamicSheetColumnSelectionNotSupported);
                default:
                    expressionType = null;
                    throw new NotSupportedException($"Unknown selection response of type: {selection.Type}");
            }
        }
    }
}
