/*
 * Abstracts the ledger entity set so callers need not use the concrete context.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedgerDBContext
    {
        public DbSet<UiLedger> LedgerEntities { get; set; }
    }
}
