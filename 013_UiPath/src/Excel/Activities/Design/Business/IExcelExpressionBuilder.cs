/*
 * Declares a fluent builder for Excel item references: every step returns the builder, so sheet,
 * table, pivot table, cell, range, column and chart parts can be chained before BuildAndReset
 * yields the finished string.
 */
namespace UiPath.Excel.Activities.Design.Business
{
    public interface IExcelExpressionBuilder
    {
        IExcelExpressionBuilder Table(string tableName);
        
        /// <summary>
        /// The isExpression overloads take either a plain name or expression text, as the flag
        /// says.
        /// </summary>
        IExcelExpressionBuilder Table(string tableNameOrExpression, bool isExpression);
        
        IExcelExpressionBuilder PivotTable(string tableName);
        
        IExcelExpressionBuilder PivotTable(string tableNameOrExpression, bool isExpression);

        /// <summary>
        /// Two-string overloads take the sheet name first, then the item name.
        /// </summary>
        IExcelExpressionBuilder PivotTable(string sheetName, string tableName);

        IExcelExpressionBuilder Sheet(string sheetName);

        IExcelExpressionBuilder Sheet(string sheetNameOrExpression, bool isExpression);

        IExcelExpressionBuilder Cell(string sheetName, string cellName);
        
        IExcelExpressionBuilder Cell(string cellName);
        
        IExcelExpressionBuilder Cell(string cellNameOrExpression, bool isExpression);

        IExcelExpressionBuilder Range(string sheetName, string rangeName);
        
        IExcelExpressionBuilder Range(string rangeName);
        
        IExcelExpressionBuilder Range(string rangeNameOrExpression, bool isExpression);

        IExcelExpressionBuilder Column(string columnName);

        IExcelExpressionBuilder Column(string columnNameOrExpression, bool isExpression);

        /// <summary>
        /// Columns can be chosen by name or by index, with the index given as an int or as
        /// expression text.
        /// </summary>
        IExcelExpressionBuilder ColumnName(string columnName);
        
        IExcelExpressionBuilder ColumnByIndex(int columnIndex);

        IExcelExpressionBuilder ColumnByIndex(string columnIndexExpression);

        IExcelExpressionBuilder Chart(string chartName);

        IExcelExpressionBuilder Chart(string sheet, string chartName);

        IExcelExpressionBuilder Chart(string chartNameOrExpression, bool isExpression);

        void Clear();

        string BuildAndReset();
    }
}
