/*
 * Reference contracts for workbook content. Cell, range, sheet, current-row, table, chart and
 * pivot-table references build on each other. The public read interfaces give addresses, worksheet
 * names and DataTable reads, and the internal interfaces add an attachment check and a parent that
 * does the work. IWorkbookQuickHandle is the disposable entry point: a selected range, cell and
 * sheet, and indexers for sheets and tables.
 */
using System;
using System.Data;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using System.Collections.Generic;
using System.Activities.Presentation.Converters;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Business;
using UiPath.Excel.Contract;

namespace UiPath.Excel
{
    /// <summary>
    /// Internal side of a cell reference: whether it is bound to Excel, and the parent used to read
    /// through.
    /// </summary>
    internal interface IInternalCellRef
    {
        bool IsAttachedToExcel();
        IQuickHandleParent Parent { get; }
    }

    public interface IReadCellRef
    {
        string Address { get; }
        string Worksheet { get; }
    }

    /// <summary>
    /// Internal side of a range reference. It adds a DataTable conversion and the range's type to
    /// the attachment check and parent.
    /// </summary>
    internal interface IInternalRangeRef
    {
        bool IsAttachedToExcel();
        IQuickHandleParent Parent { get; }
        DataTable ToDataTable();
        ExcelRangeType RangeType { get;  }
    }

    /// <summary>
    /// Basic readable interface for a range
    /// </summary>
    public interface IReadRangeRef
    {
        string Worksheet { get; }

        string Address { get; }

        string FirstCell { get; }

        string FullRangeName { get; }

        int GetNumberOfColumns();

        /// <summary>
        /// By default extendUsedRange is true; pass false to keep to the range as given.
        /// </summary>
        IEnumerable<string> GetTableOrRangeColumns(bool extendUsedRange = true);

        DataTable ToRawDataTable();

        /// <summary>
        /// readFormattingOptions may be null; the other flags control headers, duplicate header
        /// names, visible-only reading and whether single-cell ranges grow.
        /// </summary>
        DataTable ReadAsDataTable(
            bool hasHeaders,
            bool allowDuplicateHeaderNames,
            bool visibleOnly,
            bool extendSingleCellRanges,
            ReadFormattingOptions? readFormattingOptions);

        int RowCount { get; }
    }

    /// <summary>
    /// A sheet is both a readable and a read-write range, with a name added.
    /// </summary>
    public interface ISheetRef : IReadWriteRangeRef, IReadRangeRef
    {
        string Name { get;}
    }


    public interface ICurrentRowQuickHandle : IWellDefinedReadWriteRangeRef, IReadWriteRangeRef
    {
       /// <summary>
       /// The new keyword hides a matching indexer from a base interface, so column-name access
       /// through this type binds here.
       /// </summary>
       new ExcelValue this[string column] { get; set; }

        /// <summary>
        /// Gives index-based and name-based access to the current row, as well as the column-name
        /// indexer.
        /// </summary>
        ICurrentRowByNumberIndexer ByIndex { get; }

        ICurrentRowByNameIndexer ByField { get; }
    }

    /// <summary>
    /// A table reference gives its column names and table name on top of the range contracts.
    /// </summary>
    public interface ITableRef : IWellDefinedReadWriteRangeRef, IReadWriteRangeRef
    {
        IEnumerable<string> Columns { get; }

        string TableName { get; }
    }

    public interface ICurrentRowByNameIndexer
    {
        ExcelValue this[string name] { get; set; }
    }

    /// <summary>
    /// Points to a chart by name and parent sheet, with its ChartInfo.
    /// </summary>
    public interface IChartRef
    {
        string ChartName { get; }
        string ParentSheet { get; }
        ChartInfo ChartInfo { get; }
    }

    public interface IPivotTableRef : IReadRangeRef
    {
        string TableName { get; }
    }

    /// <summary>
    /// Browsable(false) keeps this interface out of property browsers. As it is IDisposable, the
    /// owner must dispose it.
    /// </summary>
    [Browsable(false)]
    public interface IWorkbookQuickHandle : IDisposable
    {
        RangeValue SelectedRange
        {
            get; set;
        }

        ExcelValue SelectedCell
        {
            get; set;
        }

        /// <summary>
        /// Read-only, unlike SelectedRange and SelectedCell.
        /// </summary>
        WorksheetQuickHandle SelectedSheet { get; }

        IWorksheetIndexer Sheet { get; }

        ITableIndexer Table { get; }

        string FilePath { get; }

        /// <summary>
        /// One pivot-table reference, exposed as a readable range.
        /// </summary>
        IPivotTableRef AllPivotTables { get; }
    }
}
