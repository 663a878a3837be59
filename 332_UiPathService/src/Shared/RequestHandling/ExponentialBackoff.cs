namespace UiPath.Shared.RequestHandling
{
    /// <summary>
    /// A wait that doubles after each failure, from the least to the most delay (milliseconds), until reset.
    /// </summary>
    public sealed class ExponentialBackoff
    {
        private readonly int _minDelay;
        private readonly int _maxDelay;
        private int _nextDelay;

        public ExponentialBackoff(int minDelay, int maxDelay)
        {
            _minDelay = minDelay;
            _maxDelay = maxDelay;
            _nextDelay = minDelay;
        }

        public void Reset() => _nextDelay = _minDelay;

        public async Task Delay(CancellationToken ct)
        {
            var delay = _nextDelay;
            _nextDelay = Math.Min(delay * 2, _maxDelay);
            await Task.Delay(delay, ct);
        }
    }
}
