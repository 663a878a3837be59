/*
 * Configures the Entity Framework Core model for search-index rows. All tables default to the
 * tmsrch schema, and the rebuild strategy enum is stored as an int.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Search.Abstractions.Enums;
using UiPath.TestManagementHub.Search.Domain;

namespace UiPath.TestManagementHub.Search.Persistence;

public class SearchIndexDbContext : DbContextBase
{
    public DbSet<SearchIndexEntity> SearchIndex { get; set; }

    public SearchIndexDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
    { }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        modelBuilder.HasDefaultSchema("tmsrch");

        // The enum is stored as its int value, so reordering or renumbering members changes what
        // existing rows mean.
        modelBuilder.Entity<SearchIndexEntity>()
            .Property(p => p.Strategy)
            .HasConversion(new EnumToNumberConverter<RebuildStrategy, int>());

        // Id gets a database-side default from an SQL function applied to NEWID() and the next
        // sequence value, used when an insert leaves Id unset.
        modelBuilder.Entity<SearchIndexEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
    }
}
