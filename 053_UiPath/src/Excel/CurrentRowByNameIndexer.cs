/*
 * Exposes a current-row handle through a by-name indexer. Each get and set is passed straight to
 * the same-named indexer on the wrapped handle.
 */
using System;

namespace UiPath.Excel
{
    internal class CurrentRowByNameIndexer : ICurrentRowByNameIndexer
    {
        private readonly CurrentRowQuickHandle _currentRowQuickHandle;
        internal CurrentRowByNameIndexer(CurrentRowQuickHandle currentRowQuickHandle)
        {
            // Requires a handle up front, so the indexer never runs against null.
            _currentRowQuickHandle = currentRowQuickHandle ?? throw new ArgumentNullException("currentRowQuickHandle");
        }

        public ExcelValue this[string name]
        {
            get => _currentRowQuickHandle[name];
            set => _currentRowQuickHandle[name] = value;
        }
    }
}
