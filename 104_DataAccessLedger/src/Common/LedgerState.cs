/*
 * MapMessagesAsync casts stored ints to this enum: 0 Unknown, 1 Create, 2 Delete, 3 Update.
 */
namespace DataAccess.Ledger.Common
{
    public enum LedgerState
    {
        Unknown,
        Create,
        Delete,
        Update
    }
}
