/*
 * Maps the user management tables to Entity Framework Core as three sets (user data, user records
 * and user sessions), all placed in the tmusr schema. The context is built through the shared base
 * from a context properties provider and options, and the model setup adds database-side defaults
 * for two keys and a string conversion.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.UserManagement.Domain;

namespace UiPath.TestManagementHub.UserManagement.Persistence
{
    public class UserManagementDbContext : DbContextBase
    {
        public UserManagementDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options)
            : base(contextPropertiesProvider, options)
        {
        }

        public DbSet<UserDataEntity> UserManagement { get; set; }

        public DbSet<UserEntity> UserAuth { get; set; }

        public DbSet<UserSessionEntity> UserSessions { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            modelBuilder.HasDefaultSchema("tmusr");

            // When an insert supplies no Id, the database computes one from NEWID() combined with
            // the next value of a sequence; sessions below get the same default.
            modelBuilder
                .Entity<UserEntity>()
                .Property(p => p.Id)
                .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

            // ObjectType is stored in its string form instead of its underlying value.
            modelBuilder
                .Entity<UserEntity>()
                .Property(p => p.ObjectType)
                .HasConversion<string>();

            modelBuilder
                .Entity<UserSessionEntity>()
                .Property(p => p.Id)
                .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        }
    }
}
