/*
 * Acknowledgement modes; NoAck is zero, the default value.
 */
namespace DataAccess.Ledger.Common
{
    public enum LedgerSubscriberReliability
    {
        NoAck,
        AckOnSuccess,
        AckOnDelivery
    }
}
