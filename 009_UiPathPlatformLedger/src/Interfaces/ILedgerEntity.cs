/*
 * Lets an object supply its id, name and custom payload to the ledger.
 */
namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedgerEntity
    {
        string GetEntityId();
        object GetCustomData();
        string GetEntityName();
    }
}
