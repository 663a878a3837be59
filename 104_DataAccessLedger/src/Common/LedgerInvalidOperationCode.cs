/*
 * Reasons an operation is refused; ComponentDisabled is the zero, default value.
 */
namespace DataAccess.Ledger.Common
{
    public enum LedgerInvalidOperationCode
    {
        ComponentDisabled,
        SubscriberNoTopics,
        SubscriberChangeTopicsWhileRunning,
        SubscriberNoCallbackHandler,
        RedisManagerInitializedMissingConfiguration
    }
}
