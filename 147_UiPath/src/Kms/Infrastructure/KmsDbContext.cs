using Microsoft.EntityFrameworkCore;

namespace UiPath.Kms.Infrastructure
{
    /// <summary>
    /// The key management service's database; its provider and connection come from the options
    /// that callers build (see <see cref="KmsDatabaseConfig"/>).
    /// </summary>
    public class KmsDbContext : DbContext
    {
        public KmsDbContext(DbContextOptions<KmsDbContext> options)
            : base(options)
        {
        }

        public DbSet<UiPath.KMS.Services.KmsDek> KmsDeks { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
            => modelBuilder.Entity<UiPath.KMS.Services.KmsDek>().HasKey(dek => dek.KmsKeyId);
    }
}
