/*
 * Registers the ledger tables with an Entity Framework model builder. For each of the six ledger
 * entity types it sets the primary key and declares named indexes, several of them unique.
 * AddLedgerModel is meant to be called from a context's model-creation step so that these keys and
 * constraints are part of the built model.
 */
using System.Data.Entity;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Common
{
    public static class LedgerModelBuilder
    {
        public static void AddLedgerModel(this DbModelBuilder modelBuilder)
        {
            // UiLedger rows are keyed by LedgerId, and none of its indexes call IsUnique, so
            // several rows may share an EntityId, EntityName or EventName.
            modelBuilder.Entity<UiLedger>().HasKey(col => col.LedgerId);
            modelBuilder.Entity<UiLedger>().HasIndex(col => col.EntityId).HasName("X_Unique_NonClusteredIndex_EntityId");
            modelBuilder.Entity<UiLedger>().HasIndex(col => col.EntityName).HasName("IX_Unique_NonClusteredIndex_EntityName");
            modelBuilder.Entity<UiLedger>().HasIndex(col => new { col.LedgerId, col.EntityName }).HasName("IX_NonClusteredIndex_LedgerId_EntityName");
            modelBuilder.Entity<UiLedger>().HasIndex(col => new { col.LedgerId, col.EventName }).HasName("IX_NonClusteredIndex_LedgerId_EventName");

            modelBuilder.Entity<UiLedgerSubscriber>().HasKey(col => col.Id);
            modelBuilder.Entity<UiLedgerSubscriber>().HasIndex(col => new { col.SubscriberId, col.ClientId }).HasName("[IX_NonClusteredIndex_SubscriberId_ClientId]");
            modelBuilder.Entity<UiLedgerSubscriber>().HasIndex(col => new { col.SubscriberId, col.ClientId, col.Lease }).HasName("[IX_NonClusteredIndex_SubscriberId_ClientId_Lease]");
            // This index is unique on SubscriberId alone, so a subscriber id may occur in at most
            // one row whatever its ClientId or Lease.
            modelBuilder.Entity<UiLedgerSubscriber>().HasIndex(col => new { col.SubscriberId }).IsUnique().HasName("[IX_Unique_NonClusteredIndex_SubscriberId]");

            modelBuilder.Entity<UiLedgerDeliveries>().HasKey(col => col.Id);
            // A subscriber can have at most one delivery row per ledger entry and client; a second
            // insert for the same triple fails at the database on save.
            modelBuilder.Entity<UiLedgerDeliveries>().HasIndex(col => new { col.SubscriberId, col.LedgerId, col.ClientId }).IsUnique().HasName("[IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_Deliveries]");

            modelBuilder.Entity<UiLedgerDeferredQueue>().HasKey(col => col.Id);
            modelBuilder.Entity<UiLedgerDeferredQueue>().HasIndex(col => new { col.DeferralId, col.SubscriberId, col.LedgerId }).IsUnique().HasName("IX_Unique_NonClusteredIndex_DeferralId_SubscriberId_LedgerId");

            modelBuilder.Entity<UiLedgerDlq>().HasKey(col => col.Id);
            // Dead-lettered rows are unique per subscriber, ledger entry and partition, while the
            // retries queue below allows only one row per subscriber and ledger entry.
            modelBuilder.Entity<UiLedgerDlq>().HasIndex(col => new { col.SubscriberId, col.LedgerId, col.PartitionId }).IsUnique().HasName("IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_PartitionId");

            modelBuilder.Entity<UiLedgerRetriesQueue>().HasKey(col => col.Id);
            modelBuilder.Entity<UiLedgerRetriesQueue>().HasIndex(col => new { col.SubscriberId, col.LedgerId }).IsUnique().HasName("[IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerRetriesQueue]");
        }
    }
}
