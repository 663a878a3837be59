/*
 * Settlement states of a LedgerMessage. Pending has the value 0, so it is the status before any
 * call.
 */
namespace UiPath.Platform.Ledger.Common
{
    public enum LedgerMessageStatus
    {
        Pending,
        Deferred,
        Completed,
        Failed
    }
}
