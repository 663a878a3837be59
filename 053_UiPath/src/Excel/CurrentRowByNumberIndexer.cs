/*
 * Exposes the current row's cells by zero-based position relative to the range's first column,
 * forwarding every get and set to the row handle given at construction.
 */
using System;

namespace UiPath.Excel
{
    internal class CurrentRowByNumberIndexer : ICurrentRowByNumberIndexer
    {
        private readonly CurrentRowQuickHandle _currentRowQuickHandle;

        internal CurrentRowByNumberIndexer(CurrentRowQuickHandle currentRowQuickHandle)
        {
            _currentRowQuickHandle = currentRowQuickHandle ?? throw new ArgumentNullException(nameof(currentRowQuickHandle));
        }

        /// <summary>
        /// Positions are not range-checked here; the handle reads or writes cells outside the range
        /// for them, and throws only when the absolute column would fall below 1.
        /// </summary>
        public ExcelValue this[int index]
        {
            get => _currentRowQuickHandle.GetValueByRelativeColIndex(index);
            set => _currentRowQuickHandle.SetValueByRelativeColIndex(index, value);
        }
    }
}
