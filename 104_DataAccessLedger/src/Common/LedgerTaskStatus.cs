/*
 * Fail is zero, so an unset LedgerTaskStatus reads as failure.
 */
namespace DataAccess.Ledger.Common
{
    public enum LedgerTaskStatus
    {
        Fail,
        Success
    }
}
