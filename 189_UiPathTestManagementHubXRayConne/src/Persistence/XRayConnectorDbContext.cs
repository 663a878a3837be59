/*
 * Maps the connector's connections, test cases, test executions and test case logs to Entity
 * Framework Core sets in the tmxray schema. OnModelCreating stores each enum property as its
 * integer value. It gives three entity keys a default computed by SQL Server on insert, and
 * registers the background task table for XRayBackgroundTask.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.XRay.Connector.BackgroundTasks;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Persistence
{
    public class XRayConnectorDbContext : DbContextBase, IConnectorDbContext<XRayConnectionEntity>
    {
        public XRayConnectorDbContext(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options) : base(contextPropertiesProvider, options)
        {
        }

        public DbSet<XRayConnectionEntity> Connections { get; set; }

        public DbSet<XRayTestCaseEntity> TestCases { get; set; }

        public DbSet<XRayTestExecutionEntity> TestExecutions { get; set; }

        public DbSet<XRayTestCaseLogEntity> TestCaseLogs { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base configuration runs first, and the settings below are then applied on top of
            // it.
            base.OnModelCreating(modelBuilder);
            // Entities with no explicit schema map to tmxray.
            modelBuilder.HasDefaultSchema("tmxray");


            // Stores the enum as its numeric value, so renumbering an EncryptionType member
            // changes what existing rows mean.
            modelBuilder.Entity<XRayConnectionEntity>()
                .Property(p => p.EncryptionType)
                .HasConversion(new EnumToNumberConverter<EncryptionType, int>());

            modelBuilder.Entity<XRayTestExecutionEntity>()
             .Property(p => p.Status)
                .HasConversion(new EnumToNumberConverter<TestExecutionStatus, int>());

            modelBuilder.Entity<XRayTestExecutionEntity>()
                .Property(p => p.SyncStatus)
               .HasConversion(new EnumToNumberConverter<Connectors.ConnectorContract.Enums.SyncStatus, int>());

            // With a SQL default on the key, EF Core marks the Id as generated on add, so a new
            // log with an unset Id gets its value from the database on insert.
            modelBuilder.Entity<XRayTestCaseLogEntity>()
               .Property(p => p.Id)
               .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

            modelBuilder.Entity<XRayTestCaseLogEntity>()
            .Property(p => p.Result)
               .HasConversion(new EnumToNumberConverter<Result, int>());

            modelBuilder.Entity<XRayTestExecutionEntity>()
               .Property(p => p.Id)
               .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

            modelBuilder.Entity<XRayTestCaseEntity>()
            .Property(p => p.Id)
            .HasDefaultValueSql("(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

            // Maps background tasks to a BackgroundTasks table in the same tmxray schema.
            modelBuilder.ConfigureBackgroundTasks<XRayBackgroundTask>("BackgroundTasks", "tmxray");
        }
    }
}
