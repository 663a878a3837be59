/*
 * Exposes the Entity Framework Core set of UiLedger rows.
 */
using DataAccess.Ledger.Model;
using Microsoft.EntityFrameworkCore;

namespace DataAccess.Ledger.Interfaces
{
    public interface ILedgerDBContext
    {
        DbSet<UiLedger> LedgerEntities { get; set; }
    }
}
