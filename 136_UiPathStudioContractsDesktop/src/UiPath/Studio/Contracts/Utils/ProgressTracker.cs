namespace UiPath.Studio.Contracts.Utils
{
    /// <summary>Reports the share of the items done, as a whole percentage, each time one more is done.</summary>
    public class ProgressTracker
    {
        private readonly ProgressChangedDelegate _currentProgress;
        private readonly int _totalItems;

        private int _doneItems;

        public ProgressTracker(ProgressChangedDelegate currentProgress, int totalItems)
        {
            _currentProgress = currentProgress;
            _totalItems = totalItems;
        }

        /// <summary>
        /// Reports progress as a whole percentage: with 3 of 7 items done, 3 * 100 / 7 is 300 / 7,
        /// which is 42 by integer division before the cast to double. A total of zero throws
        /// DivideByZeroException.
        /// </summary>
        public void IncrementDoneItems()
        {
            _doneItems++;
            // The division happens in int before the cast, so the fraction is dropped; the
            // callback may be null and is then skipped.
            _currentProgress?.Invoke(_doneItems * 100 / _totalItems, null);
        }
    }
}
