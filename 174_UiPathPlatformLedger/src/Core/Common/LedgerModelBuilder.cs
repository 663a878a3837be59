/*
 * Registers the ledger entity types on an EF Core model, setting each one's primary key and named
 * indexes over entity, event, subscriber and ledger columns. The context extension's
 * OnModelCreating calls AddLedgerModel before any caller-supplied configuration, so a caller can
 * still change what is set here.
 */
using UiPath.Platform.Ledger.Model;
using Microsoft.EntityFrameworkCore;

namespace UiPath.Platform.Ledger.Core.Common
{
    public static class LedgerModelBuilder
    {
        public static void AddLedgerModel(this ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UiLedger>(option =>
            {
                option.HasKey(col => col.LedgerId);                
                // Despite Unique in their names, these two indexes are not marked IsUnique, so
                // duplicate EntityId or EntityName values are allowed.
                option.HasIndex(col => new { col.EntityId }).HasDatabaseName("X_Unique_NonClusteredIndex_EntityId");
                option.HasIndex(col => new { col.EntityName }).HasDatabaseName("IX_Unique_NonClusteredIndex_EntityName");
                option.HasIndex(col => new { col.LedgerId, col.EntityName }).HasDatabaseName("IX_NonClusteredIndex_LedgerId_EntityName");
                option.HasIndex(col => new { col.LedgerId, col.EventName }).HasDatabaseName("IX_NonClusteredIndex_LedgerId_EventName");
                option.HasIndex(col => new { col.EventName }).HasDatabaseName("IX_NonClusteredIndex_EventName");
            }
            );

            modelBuilder.Entity<UiLedgerSubscriber>(option =>
            {
                option.HasKey(col => col.Id);

                option.HasIndex(col => new { col.SubscriberId, col.ClientId })
                      .HasDatabaseName("[IX_NonClusteredIndex_SubscriberId_ClientId]");

                option.HasIndex(col => new { col.SubscriberId, col.ClientId, col.Lease })
                      .HasDatabaseName("[IX_NonClusteredIndex_SubscriberId_ClientId_Lease]");

                // This is the only unique subscriber index, so each SubscriberId appears at most
                // once, which also makes every SubscriberId and ClientId pair unique.
                option.HasIndex(col => new { col.SubscriberId })
                      .HasDatabaseName("[IX_Unique_NonClusteredIndex_SubscriberId]").IsUnique();

            }
            );

            modelBuilder.Entity<UiLedgerDeliveries>(option =>
            {
                option.HasKey(col => col.Id);

                // HasFilter(null) drops the IS NOT NULL filter SQL Server would add to a unique
                // index over nullable columns, so rows with null SubscriberId or ClientId also
                // count as duplicates.
                option.HasIndex(col => new { col.SubscriberId, col.LedgerId, col.ClientId })
                      .HasDatabaseName("[IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_Deliveries]")
                      .HasFilter(null)
                      .IsUnique();

            }
            );

            modelBuilder.Entity<UiLedgerDeferredQueue>(option =>
            {
                option.HasKey(col => col.Id);

                // The same unfiltered uniqueness allows one row per DeferralId, SubscriberId and
                // LedgerId combination, nulls included.
                option.HasIndex(col => new { col.DeferralId, col.SubscriberId, col.LedgerId })
                      .HasDatabaseName($"IX_Unique_NonClusteredIndex_DeferralId_SubscriberId_LedgerId")
                      .HasFilter(null)
                      .IsUnique();

            }
            );

            modelBuilder.Entity<UiLedgerDlq>(option =>
            {
                option.HasKey(col => col.Id);

                // One dead-letter row is allowed per SubscriberId, LedgerId and PartitionId, again
                // without a null filter.
                option.HasIndex(col => new { col.SubscriberId, col.LedgerId, col.PartitionId })
                      .HasDatabaseName($"IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_PartitionId")
                      .HasFilter(null)
                      .IsUnique();
            }
            );

            modelBuilder.Entity<UiLedgerRetriesQueue>(option =>
            {
                option.HasKey(col => col.Id);

                // This unique index keeps the default filter, so rows whose SubscriberId is null
                // are exempt from the uniqueness check.
                option.HasIndex(col => new { col.SubscriberId, col.LedgerId })
                      .HasDatabaseName("[IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerRetriesQueue]")
                      .IsUnique();
            }
          );
        }
    }
}
