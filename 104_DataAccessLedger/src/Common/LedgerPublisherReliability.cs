/*
 * Publisher modes; FireAndForget is zero, the default, and Wait is one.
 */
namespace DataAccess.Ledger.Common
{
    public enum LedgerPublisherReliability
    {
        FireAndForget,
        Wait
    }
}
