/*
 * Base policy for iterating worksheet rows. For each row, the iterator asks whether to skip it and
 * whether to stop. Emptiness is passed lazily, so it is computed only if a policy reads it. By
 * default hidden rows are skipped and iteration never stops, and subclasses change this through
 * the hooks and stop checks.
 */
using System;

namespace UiPath.Excel.Activities.QuickHandle
{
    internal abstract class RowsProcessor
    {
        protected readonly CurrentRowQuickHandle CurrentRowQuickHandle;

        protected RowsProcessor(CurrentRowQuickHandle currentRowQuickHandle)
        {
            CurrentRowQuickHandle = currentRowQuickHandle;
        }

        internal virtual bool ShouldSkipCurrentRow(Lazy<bool> isRowEmpty)
        {
            return !CurrentRowQuickHandle.IsCurrentRowVisible();
        }

        /// <summary>
        /// Each hook runs before its stop check, so a subclass can update its state first and then
        /// decide.
        /// </summary>
        internal virtual bool IteratorShouldStop(Lazy<bool> isRowEmpty)
        {
            if (isRowEmpty.Value)
            {
                OnEmptyRow();
                return StopOnEmptyRow();
            }
            
            OnRowWithData();
            return StopOnRowWithData();
        }

        protected virtual void OnEmptyRow()
        {
        }
        protected virtual bool StopOnEmptyRow()
        {
            return false;
        }
        
        protected virtual void OnRowWithData()
        {

        }
        protected virtual bool StopOnRowWithData()
        {
            return false;
        }
    }
}
