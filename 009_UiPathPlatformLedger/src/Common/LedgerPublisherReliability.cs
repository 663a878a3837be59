namespace UiPath.Platform.Ledger.Common
{
    /// <summary>
    /// Publisher modes: fire and forget, or wait.
    /// </summary>
    public enum LedgerPublisherReliability
    {
        FireAndForget,
        Wait,
        // The name the EF Core ledger context gives the waiting mode.
        ExactlyOnce = Wait
    }
}
