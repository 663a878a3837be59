/*
 * Writes a value into one Excel cell. When AutoIncrementRow is on, it can shift the write down by
 * a row count that grows each time the same activity instance writes to the same cell. The offset
 * is kept in a per-instance dictionary keyed by workbook, worksheet and address, so it lasts
 * across repeated executions of that instance, such as inside a loop. The actual write happens
 * inside the workbook's ready-state callback. There the cancellation check runs, and then either
 * the cell value is persisted directly or the value is written as text at the computed row offset.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class WriteCellX : NativeActivity
    {

        /// <summary>
        /// Maps a workbook, worksheet and cell address key to the last row offset used for it; it
        /// lives as long as this activity instance.
        /// </summary>
        private readonly Dictionary<string, int> _autoIncrementMap;

        /// <summary>
        /// Create a new instance of the <see cref="WriteCellX"/> class.
        /// </summary>
        public WriteCellX()
        {
            _autoIncrementMap = new Dictionary<string, int>();
        }

        #region Properties

        /// <summary>
        /// The cell item to write to
        /// </summary>
        [LocalizedCategory(nameof(Resources.Destination))]
        [LocalizedDisplayName(nameof(Resources.WriteCellX_WhereToWrite))]
        [RequiredArgument]
        public InArgument<IReadWriteCellRef> Cell { get; set; }

        /// <summary>
        /// The value to write to the cell
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.WriteCellX_WhatToWrite))]
        [RequiredArgument]
        public InArgument<object> Value { get; set; }

        /// <summary>
        /// Specifies whether the value should be written into every row of the read range. The value can be either of <b>True</b> or <c>False</c>. If no row selector is provided this argument has no effect on the activity results.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.WriteCellX_AutoIncrementRow))]
        [DefaultValue(false)]
        public bool AutoIncrementRow { get; set; }

        #endregion

        #region Execution

        protected override void Execute(NativeActivityContext context)
        {
            var cell = Cell.Get(context);
            var value = Value.Get(context);

            CheckParams(cell);

            // The offset is computed and stored before writing, so it advances even if the write
            // is later cancelled.
            var rowOffset = ComputeAndPersistRowOffset(cell);

            WriteCellInternal(cell, value, rowOffset, () => context.IsCancellationRequested);
        }

        private int ComputeAndPersistRowOffset(IReadWriteCellRef cell)
        {
            if (!AutoIncrementRow)
            {
                return 0;
            }

            var workBook = cell.AsInternal().Parent.GetWorkbook();
            // The key joins workbook full name, worksheet and address, so the same address on
            // another sheet or workbook counts separately.
            string key = workBook.FullName + "_" + cell.Worksheet + "_" + cell.Address;

            // The first write for a key uses offset 0, and each later write adds 1. Example: three
            // executions on A1 use offsets 0, 1 and 2.
            int rowOffset = 0;
            if (_autoIncrementMap.ContainsKey(key))
            {
                rowOffset = _autoIncrementMap[key] + 1;
                _autoIncrementMap[key] = rowOffset;
            }
            else
            {
                _autoIncrementMap.Add(key, rowOffset);
            }

            return rowOffset;
        }

        internal static void CheckParams(IReadWriteCellRef cell)
        {
            if (!ExcelActivityArgumentHelper.IsValidExcelCellRef(cell))
            {
                // An invalid cell reference is reported as ArgumentNullException, with the
                // localized cell-argument message.
                throw new ArgumentNullException(string.Format(Resources.CellArgumentInvalid, Resources.Cell));
            }
        }

        internal static void WriteCellInternal(IReadWriteCellRef cell, object value, int rowOffset, Func<bool> cancel)
        {
            var workBook = cell.AsInternal().Parent.GetWorkbook();
            workBook.ExecuteInReadyState(() =>
            {
                // Cancellation is checked only once the workbook is ready, just before writing.
                if (cancel())
                {
                    return;
                }
                // The direct persist path is taken only at offset 0 and only when the cell
                // reference is itself an ExcelValue; this path keeps the original value.
                if (rowOffset == 0 && cell is ExcelValue excelValue)
                {
                    excelValue.SetOriginalValueAndPersist(value);
                }
                else
                {
                    // This path writes the value's string form, or null for a null value, offset
                    // by rowOffset rows from the cell's address.
                    workBook.MetadataOperations.WriteCellWithOffset(cell.Worksheet, cell.Address, value?.ToString(), rowOffset, true);
                }
            });
        }

        #endregion
    }
}
