/*
 * Lets an entity report its id, its name and its ledger serialization.
 */
namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerEntity
    {
        string GetEntityId();
        string SerializeEntityToLedger();
        string GetEntityName();
    }
}
