namespace UiPath.Platform.Ledger.Common
{
    /// <summary>
    /// Codes for operations the ledger components refuse, such as empty deferral or partition ids.
    /// </summary>
    public enum LedgerInvalidOperationCode
    {
        ComponentDisabled,
        SubscriberNoTopics,
        SubscriberChangeTopicsWhileRunning,
        SubscriberNoCallbackHandler,
        RedisManagerInitializedMissingConfiguration,
        SubscriberNoBatchCallbackHandler,
        DeferralIdCannotBeEmpty,
        PartitionIdCannotBeEmpty,
        // The name the EF6 provider gives a disabled component.
        Disabled = ComponentDisabled
    }
}
