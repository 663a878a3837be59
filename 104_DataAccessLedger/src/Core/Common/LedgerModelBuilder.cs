/*
 * Configures keys and indexes for the five ledger entity types. Both paths in the context's
 * OnModelCreating call it, and the extension calls it as well, so every ledger context gets the
 * same schema.
 */
namespace DataAccess.Ledger.Core.Common
{
    using Microsoft.EntityFrameworkCore;
    using DataAccess.Ledger.Model;
    public static class LedgerModelBuilder
    {
        public static void BuildLedgerModel(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UiLedger>((option) =>
            {
                // The EntityId index is not marked unique, so several ledger rows may share one
                // EntityId.
                option.HasKey(col => col.LedgerId);
                option.HasIndex(col => new { col.EntityId }).HasName("X_Unique_NonClusteredIndex_EntityId");
            });
            modelBuilder.Entity<UiLedgerSubscriber>((option) =>
            {
                option.HasKey(col => col.Id);
                option.HasIndex(col => new { col.SubscriberId, col.ClientId }).HasName("[IX_NonClusteredIndex_SubscriberId_ClientId]");
                option.HasIndex(col => new { col.SubscriberId, col.ClientId, col.Lease }).HasName("[IX_NonClusteredIndex_SubscriberId_ClientId_Lease]");
                // The unique index allows at most one subscriber row per SubscriberId; the two
                // composite indexes above are not unique.
                option.HasIndex(col => new { col.SubscriberId }).HasName("[IX_Unique_NonClusteredIndex_SubscriberId]").IsUnique();
            });
            modelBuilder.Entity<UiLedgerDeliveries>((option) =>
            {
                option.HasKey(col => col.Id);
                // Unique on the pair, so a ledger entry can appear at most once per subscriber in
                // deliveries; for example, subscriber 5 and ledger 9 may appear in only one row.
                option.HasIndex(col => new { col.SubscriberId, col.LedgerId }).HasName("[IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_Deliveries]").IsUnique();
            });

            modelBuilder.Entity<UiLedgerDlq>((option) =>
            {
                option.HasKey(col => col.Id);
                // The same pair rule applies to the dead-letter table.
                option.HasIndex(col => new { col.SubscriberId, col.LedgerId }).HasName("[IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerDlq]").IsUnique();
            });

            modelBuilder.Entity<UiLedgerRetriesQueue>((option) =>
            {
                option.HasKey(col => col.Id);
                // The same pair rule applies to the retries queue, so one ledger entry is queued
                // at most once per subscriber.
                option.HasIndex(col => new { col.SubscriberId, col.LedgerId }).HasName("[IX_Unique_NonClusteredIndex_SubscriberId_LedgerId_LedgerRetriesQueue]").IsUnique();
            });
        }
    }
}
