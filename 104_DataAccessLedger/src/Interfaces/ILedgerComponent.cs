namespace DataAccess.Ledger.Interfaces
{
    /// <summary>
    /// Marks every ledger component (publisher, subscriber, provider and their composites).
    /// </summary>
    public interface ILedgerComponent
    {
    }
}
