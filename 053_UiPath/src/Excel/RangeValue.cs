/*
 * Represents worksheet data either as a reference to a range, table or pivot table, or as a
 * detached in-memory DataTable. A reference is ExcelTableMetadata plus the parent handle. Its data
 * is read only on conversion to a DataTable, and that read is cached in InnerValue. Persist writes
 * InnerValue back to the metadata's address; the indexers and the DataTable setters call it after
 * assigning data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel
{
    public class RangeValue : WorkbookQuickHandlePart, IInternalRangeRef, ITableRef, IWellDefinedReadWriteRangeRef, IPivotTableRef
    {
        /// <summary>
        /// Null for detached DataTable-only values, which is why each metadata accessor uses a
        /// null-conditional read.
        /// </summary>
        private ExcelTableMetadata Metadata { get; set; }

        public string Worksheet => this.Metadata?.Worksheet;

        public string Address => this.Metadata?.Address;

        public string FullRangeName => this.Metadata?.FullRangeName;

        public RangeValue ToRangeValue()
        {
            return this;
        }

        public string FirstCell => this.Metadata?.FirstCell;

        public IEnumerable<string> Columns => this.Metadata?.Columns;

        public string TableName => this.Metadata?.TableName;

        /// <summary>
        /// Once filled, implicit conversion returns it without rereading the sheet, so later edits
        /// in Excel are not seen. ToRawDataTable and ConvertToDataTable overwrite it.
        /// </summary>
        internal DataTable InnerValue { get; private set; }

        public ExcelRangeType RangeType { get; }

        DataTable IInternalRangeRef.ToDataTable()
        {
            return this;
        }

        IQuickHandleParent IInternalRangeRef.Parent => this.Parent;

        bool IInternalRangeRef.IsAttachedToExcel()
        {
            return this.IsAttachedToExcel();
        }

        [Obsolete("Use DataTableOutValue instead")]
        public DataTable DataTableValue
        {
            get
            {
                return this.InnerValue;
            }

            set
            {
                this.InnerValue = value;
                this.Persist();
            }
        }

        /// <summary>
        /// The getter hands out a new empty table on every call rather than the data; only the
        /// setter, which stores and persists, carries the value.
        /// </summary>
        public DataTable DataTableOutValue
        {
            get { return new DataTable(); }
            set
            {
                this.InnerValue = value;
                this.Persist();
            }
        }

        /// <summary>
        /// Goes through the implicit conversion, so on an attached value without data this reads
        /// the range and caches it.
        /// </summary>
        public int RowCount
        {
            get
            {
                DataTable dt = this;
                return dt.Rows.Count;
            }
        }

        internal RangeValue(IQuickHandleParent parent, ExcelTableMetadata metadata)
            : base(parent)
        {
            this.Metadata = metadata;
            this.RangeType = this.Metadata?.RangeType ?? ExcelRangeType.Range;
        }

        /// <summary>
        /// With a null parent the value is never attached, so Persist throws NotSupportedException
        /// and conversion returns value directly.
        /// </summary>
        internal RangeValue(DataTable value)
            : base(null)
        {
            this.InnerValue = value ?? throw new ArgumentNullException(nameof(value));
            this.RangeType = ExcelRangeType.DataTable;
        }

        internal RangeValue(RangeValue value, IQuickHandleParent parent, ExcelTableMetadata metadata)
            : base(parent)
        {
            this.Metadata = metadata;
            this.RangeType = this.Metadata?.RangeType ?? ExcelRangeType.Range;
            // Assigning a RangeValue to this DataTable property runs the implicit conversion,
            // which snapshots value's data or reads it from its own source range.
            this.InnerValue = value ?? throw new ArgumentNullException(nameof(value));
        }

        internal void Persist()
        {
            if (!this.IsAttachedToExcel())
            {
                throw new NotSupportedException("Excel metadata not set");
            }

            // When known, the worksheet is set on the workbook before WriteRange, which receives
            // only the address. The last flag is true only for non-table targets whose data lacks
            // default column names.
            if (this.Worksheet != null)
            {
                ((Workbook)this.Parent.GetWorkbook()).SetSheet(this.Worksheet, false);
            }

            ((Workbook)this.Parent.GetWorkbook()).WriteRange(this.Address, this.InnerValue, !this.IsTable() && !this.InnerValue.HasDefaultColumnNames());
        }

        public static implicit operator DataTable(RangeValue rangeValue)
        {
            if (rangeValue?.InnerValue != null)
            {
                return rangeValue.InnerValue;
            }

            // A null rangeValue reaches ConvertToDataTable and ends in NotSupportedException
            // rather than a null table.
            return ConvertToDataTable(rangeValue, false);
        }

        public static implicit operator RangeValue(DataTable dataTable)
        {
            if (dataTable == null)
            {
                throw new ArgumentNullException(nameof(dataTable));
            }

            return new RangeValue(dataTable);
        }

        /// <summary>
        /// Always rereads with raw values and replaces the cached InnerValue, so later implicit
        /// conversions return these raw values too.
        /// </summary>
        public DataTable ToRawDataTable()
        {
            return ConvertToDataTable(this, true);
        }

        public int GetNumberOfColumns()
        {
            return this.Parent.GetWorkbook().MetadataOperations.GetExcelMetadataForRange(this.Address, this.Worksheet, false, false).NumberOfColumns;
        }

        public IEnumerable<string> GetTableOrRangeColumns(bool extendUsedRange = true)
        {
            if (this.Columns != null)
            {
                return this.Columns;
            }

            // Without table columns, the header names are taken from the first row of the range.
            return this.Parent.GetWorkbook().ReadRangeRow(this.Worksheet, this.Address, 1, extendUsedRange);
        }

        /// <summary>
        /// Unlike ConvertToDataTable, this reads afresh on every call and leaves InnerValue
        /// untouched.
        /// </summary>
        public DataTable ReadAsDataTable(bool hasHeaders, bool allowDuplicateHeaderNames, bool visibleOnly, bool extendSingleCellRanges, ReadFormattingOptions? readFormattingOptions)
        {
            if (this.Address == null)
            {
                throw new NotSupportedException();
            }

            var toReturn = ((IWorkbookQuickHandleInternal)this.Parent).CustomReadRangeToDataTable(
                this.Address,
                this.Worksheet,
                this.Columns,
                readFormattingOptions,
                hasHeaders,
                visibleOnly,
                extendSingleCellRanges,
                allowDuplicateHeaderNames);

            // Table metadata fixes the column count; a read that returns a different count throws
            // ApplicationException.
            if (this.Columns != null && toReturn.Columns.Count != this.Columns.Count())
            {
                throw new ApplicationException(UiPath_Excel_Activities.TableOnDataColumnsMismatch);
            }

            toReturn.TableName = this.TableName ?? this.Address;
            return toReturn;
        }

        internal bool IsAttachedToExcel()
        {
            return this.Metadata?.Address != null && this.Parent != null;
        }

        internal bool IsTable()
        {
            return this.Columns != null;
        }

        private static DataTable ConvertToDataTable(RangeValue rangeValue, bool useRawValues)
        {
            if (rangeValue?.Address == null)
            {
                throw new NotSupportedException();
            }

            var result = rangeValue.Parent.ReadRangeToDataTable(rangeValue.Address, rangeValue.Worksheet, rangeValue.Columns, useRawValues);

            if (rangeValue.Columns != null && result.Columns.Count != rangeValue.Columns.Count())
            {
                throw new ApplicationException(UiPath_Excel_Activities.TableOnDataColumnsMismatch);
            }

            result.TableName = rangeValue.TableName ?? rangeValue.Address;
            rangeValue.InnerValue = result;
            return result;
        }
    }
}
