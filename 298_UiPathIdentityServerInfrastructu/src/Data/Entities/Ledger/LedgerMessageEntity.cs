namespace UiPath.IdentityServer.Infrastructure.Data.Entities.Ledger;

/// <summary>
/// The body of a ledger message about one entity, keyed by the entity's id.
/// </summary>
public abstract class LedgerMessageEntity<TKey>
{
    public TKey Id { get; set; }
}
