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
    }
}
