/*
 * Adds, deletes and number-formats columns of named Excel tables (ListObjects) through a
 * WorkbookApplication. Most COM objects are obtained through the application's XlObject helper and
 * held only inside using blocks. A successful insert or format ends by auto-saving the workbook,
 * while deletion is handed straight to the application.
 */
using System;
using Microsoft.Office.Interop.Excel;
using UiPath.Excel.Contract;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    internal class WorkbookColumnOperations : IWorbookColumnOperations
    {
        private readonly WorkbookApplication _app;

        public WorkbookColumnOperations(WorkbookApplication workbookApplication)
        {
            // A null application is rejected here, so every method can use _app without checking
            // it.
            _app = workbookApplication ?? throw new ArgumentNullException(nameof(workbookApplication));
        }

        /// <summary>
        /// Add column to table
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="columnName">Column name</param>
        /// <param name="position">Position</param>
        public void InsertColumn(string tableName, string columnName, int? position)
        {
            ListObject table;
            using (_app.XlObject(() =>_app.GetTable(tableName), out table, ExcelContext.InsertColumn))
            {
                // A null name skips both this duplicate check and the renaming below.
                if (columnName != null && WorkbookApplication.ColumnExists(columnName, table))
                    throw new ArgumentException(UiPath_Excel.ColumnExists);

                ListColumns columns;
                using (_app.XlObject(() => table.ListColumns, out columns, ExcelContext.InsertColumn))
                {
                    // A null position, or one past Count, appends. With 3 columns, position 5
                    // gives Add(4), an append. Position 1 gives Add(2), so the position is treated
                    // as zero-based and the new column lands after the current first one.
                    var atTheEnd = position == null || position > columns.Count;
                    ListColumn newColumn;
                    using (_app.XlObject(() => atTheEnd ? columns.Add(columns.Count + 1) : columns.Add(position.Value + 1), out newColumn, ExcelContext.InsertColumn))
                    {
                        if (columnName != null)
                        {
                            try
                            {
                                // If the rename raises ExcelException, the column just added is
                                // deleted before rethrowing, so a rejected name leaves the table
                                // as it was.
                                ExcelContextHelper.Execute(() => newColumn.Name = columnName, ExcelContext.InsertColumn);
                            }
                            catch (ExcelException)
                            {
                                newColumn.Delete();
                                throw;
                            }
                        }
                    }
                }
            }
            // Runs only after every scope has closed and only when no exception escaped.
            _app.AutoSaveWorkbook();
        }

        /// <summary>
        /// Delete column from table
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="columnName">Column name</param>
        public void DeleteColumn(string tableName, string columnName)
        {
            _app.DeleteColumn(tableName, columnName);
        }

        /// <summary>
        /// Set the number format for a Table column.
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <param name="columnName">Column that should be formatted</param>
        /// <param name="format">Excel format</param>
        public void SetTableColumnFormat(string tableName, string columnName, string format)
        {
            var table = _app.GetTable(tableName);
            // Checked up front so that a missing column gives a named ExcelException instead of a
            // COM error from the indexer.
            if (!WorkbookApplication.ColumnExists(columnName, table))
                throw new ExcelException(string.Format(UiPath_Excel.ColumnDoesNotExist, columnName));
            ListColumn column = null;
            try
            {
                // The finally block releases the column even when setting the format throws, and
                // any COMException is wrapped into an ExcelException.
                column = table.ListColumns[columnName];
                Range range;
                using (_app.XlObject(() => column.Range, out range, ExcelContext.Generic))
                {
                    range.NumberFormat = format;
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new ExcelException(UiPath_Excel.SetTableColumnFormatException, e);
            }
            finally
            {
                WorkbookApplication.ReleaseAndClearComObject(ref column);
            }

            _app.AutoSaveWorkbook();
        }
    }
}
