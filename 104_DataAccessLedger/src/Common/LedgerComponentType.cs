namespace DataAccess.Ledger.Common
{
    /// <summary>
    /// Role of a component: single part or composite pair.
    /// </summary>
    public enum LedgerComponentType
    {
        Subscriber,
        Publisher,
        Provider,
        PubSub,
        SubProv
    }
}
