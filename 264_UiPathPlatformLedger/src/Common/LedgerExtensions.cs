/*
 * Converts Entity Framework change-tracker data into ledger types. A tracked entry becomes a
 * UiLedger record by handing off to its entity, and an EF entity state maps onto the ledger's own
 * state enum.
 */
using System;
using Microsoft.Data.SqlClient;
using LedgerEntityState = UiPath.Platform.Ledger.Common.LedgerState;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using UiPath.Platform.Ledger.Config.Interfaces;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;
using LedgerEntityStateEf = System.Data.Entity.EntityState;

namespace UiPath.Platform.Ledger.Common;

public static class LedgerExtensions
{
    public static UiLedger ToUiLedger(this DbEntityEntry entity, LedgerEntryData ledgerEntryOptions)
    {
        // Only entries whose entity implements ILedgerEntity can be converted; anything else
        // throws NotSupportedException naming the runtime type.
        if (entity.Entity is ILedgerEntity ledgerEntity)
        {
            return ledgerEntity.ToUiLedger(ledgerEntryOptions);
        }

        throw new NotSupportedException($"{entity.Entity.GetType()} is not a {typeof(ILedgerEntity)}");
    }

    public static LedgerEntityState ToLedgerState(this LedgerEntityStateEf state)
    {
        // Detached falls to the default arm along with Unchanged.
        return state switch
        {
            LedgerEntityStateEf.Added => LedgerEntityState.New,
            LedgerEntityStateEf.Modified => LedgerEntityState.Modified,
            LedgerEntityStateEf.Deleted => LedgerEntityState.Deleted,
            _ => LedgerEntityState.Unchanged
        };
    }
}
