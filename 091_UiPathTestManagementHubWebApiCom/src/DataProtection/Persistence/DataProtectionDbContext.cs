/*
 * EF Core context for the data protection key table. It places every mapped entity under the
 * "tmdp" schema and lets the database generate key ids.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence;

public class DataProtectionDbContext : DbContextBase
{
    private const string DefaultSchema = "tmdp";

    public DataProtectionDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
    {
    }

    public DbSet<DataProtectionKey> Keys { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);
        modelBuilder.HasDefaultSchema(DefaultSchema);

        // The database fills in Id on insert from this SQL default. This is why
        // DataProtectionKeyXmlRepository adds new keys without setting an Id.
        modelBuilder.Entity<DataProtectionKey>().Property(p => p.Id).HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
    }
}
