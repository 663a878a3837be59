/*
 * Row processor that ends iteration after three consecutive empty rows. Each hook checks the
 * counter before updating it, so the stop is decided on the row after the third empty one,
 * whatever it holds. Trace: empty, empty, empty brings the count to 3, and any fourth row sets the
 * flag and stops. A row with data resets the count but never clears the flag.
 */
namespace UiPath.Excel.Activities.QuickHandle
{
    internal class StopAfterThreeConsecutiveEmptyProcessor : RowsProcessor
    {
        private int _consecutiveEmptyRows;
        private bool _shouldStopBeforeNextRow;
        private const int MaxConsecutiveEmptyRows = 3;

        public StopAfterThreeConsecutiveEmptyProcessor(CurrentRowQuickHandle currentRowQuickHandle) : base(currentRowQuickHandle)
        {
        }

        protected override bool StopOnEmptyRow()
        {
            return _shouldStopBeforeNextRow;
        }

        protected override bool StopOnRowWithData()
        {
            return _shouldStopBeforeNextRow;
        }

        protected override void OnEmptyRow()
        {
            SetShouldStopIfNeeded();
            _consecutiveEmptyRows++;
        }

        protected override void OnRowWithData()
        {
            SetShouldStopIfNeeded();
            _consecutiveEmptyRows = 0;
        }

        private void SetShouldStopIfNeeded()
        {
            // Equality is enough because the check runs before every increment, so the count
            // cannot pass 3 without meeting it.
            if (_consecutiveEmptyRows == MaxConsecutiveEmptyRows)
            {
                _shouldStopBeforeNextRow = true;
            }
        }
    }
}
