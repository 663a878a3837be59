using System.Data.Entity;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Platform.Ledger.Interfaces;

/// <summary>
///     Allows access to the LedgerDBContext stored in LedgerConfiguration.
///     Needed to remove the direct dependency of the interface to
///     Entity framework or Sql through the LedgerDBContext property.
/// </summary>
public interface ILedgerDBContext
{
    // DbSets

    DbSet<UiLedger> LedgerEntities { get; set; }
}
