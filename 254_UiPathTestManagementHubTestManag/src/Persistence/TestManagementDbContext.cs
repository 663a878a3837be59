/*
 * Maps the test-management domain entities onto a relational database through Entity Framework
 * Core, placing tables under the "tmcore" schema. Each entity set is exposed as a DbSet property,
 * and OnModelCreating layers configuration on top of the base context's model: database-generated
 * Id defaults, enum-to-column conversions and two one-to-many relationships. The method finishes
 * by registering background task storage from the scheduler library in the same schema. Options
 * and context properties come in through the constructor and are handed straight to DbContextBase,
 * so connection and provider setup live outside this class.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using UiPath.Scheduler.EntityFrameworkCore.Extensions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Common;

namespace UiPath.TestManagementHub.TestManagement.Persistence;

/// <summary>
/// Concrete context for the test-management store; all mapping rules for the listed entity sets
/// live in the single OnModelCreating override below.
/// </summary>
public class TestManagementDbContext : DbContextBase
{
    /// <summary>
    /// Both arguments pass unchanged to DbContextBase; this class adds no state of its own.
    /// </summary>
    public TestManagementDbContext(IContextPropertiesProvider contextPropertiesProvider,
        DbContextOptions options) : base(contextPropertiesProvider, options)
    {
    }

    /// <summary>
    /// By EF Core convention each table is named after its DbSet property unless configured
    /// otherwise, so renaming a property here can change the table a query targets. Under the
    /// default schema set below, that table lives in tmcore.
    /// </summary>
    public DbSet<ProjectEntity> Projects { get; set; }
    public DbSet<CustomFieldDefinitionEntity> CustomFieldDefinitions { get; set; }
    public DbSet<CustomFieldValueEntity> CustomFieldValues { get; set; }
    public DbSet<TestCaseEntity> TestCases { get; set; }
    public DbSet<TestStepEntity> TestSteps { get; set; }
    public DbSet<RequirementEntity> Requirements { get; set; }

    public DbSet<TestSetEntity> TestSets { get; set; }

    public DbSet<ProjectSettingsEntity> ProjectSettings { get; set; }

    public DbSet<RequirementTestCaseAssignmentEntity> RequirementTestCaseAssignments { get; set; }

    public DbSet<TestSetTestCaseAssignmentEntity> TestSetTestCaseAssignments { get; set; }

    public DbSet<TestExecutionEntity> TestExecutions { get; set; }

    public DbSet<TestCaseLogEntity> TestCaseLogs { get; set; }

    public DbSet<TestCaseLogAssertionEntity> TestCaseLogAssertions { get; set; }
    public DbSet<DefectEntity> Defects { get; set; }
    public DbSet<ConnectorDefectEntity> ConnectorDefects { get; set; }
    public DbSet<ObjectLabelEntity> ObjectLabels { get; set; }
    public DbSet<ConnectorEntity> Connectors { get; set; }
    public DbSet<SettingEntity> Settings { get; set; }
    public DbSet<TenantEntity> Tenants { get; set; }
    public DbSet<MaintenanceSessionEntity> MaintenanceSessions { get; set; }
    public DbSet<TenantMoveEntity> TenantMoves { get; set; }
    public DbSet<TenantMoveStepEntity> TenantMoveSteps { get; set; }
    /// <summary>
    /// Unlike the other sets, VersionInfo has no Entity suffix and gets no Id default or conversion
    /// in OnModelCreating.
    /// </summary>
    public DbSet<VersionInfo> VersionInfos { get; set; }

    public DbSet<RobotLogsEntity> RobotLogs { get; set; }
    public DbSet<TestStepLogEntity> TestStepLogs { get; set; }
    public DbSet<TenantDecommissionAuditEntity> TenantDecommissionAudit { get; set; }
    public DbSet<ObjectFilterEntity> ObjectFilters { get; set; }
    public DbSet<ParameterEntity> Parameters { get; set; }

    /// <summary>
    /// The property name is singular, and by convention so is the table name it yields.
    /// </summary>
    public DbSet<TestCaseLogResultOverrideEntity> TestCaseLogResultOverride { get; set; }


    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Runs first so the configuration below is applied after the base model's. In EF Core a
        // later call on the same property replaces the earlier setting.
        base.OnModelCreating(modelBuilder);

        // Sets the schema for every table that has no explicit one, so all DbSets above resolve to
        // tmcore.
        modelBuilder.HasDefaultSchema("tmcore");
        // When an insert leaves Id unset, the database fills it by calling dbo.FastGuidSeq with
        // NEWID() and the next value of the _Sequence_Name_ sequence. The same expression repeats
        // for each entity listed here. RobotLogsEntity, TestStepLogEntity,
        // TestCaseLogAssertionEntity and VersionInfo get no such default from this method.
        modelBuilder.Entity<ConnectorDefectEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<ConnectorEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<CustomFieldDefinitionEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<CustomFieldValueEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<DefectEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<ObjectLabelEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<ProjectEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<ProjectSettingsEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<RequirementEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<SettingEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<TenantEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<TestCaseEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        // Stores ExecutionType as its underlying integer, so a member whose value is 1 is written
        // as 1. Renumbering or reordering enum members changes the meaning of rows already stored.
        // The same rule holds for every EnumToNumberConverter below.
        modelBuilder.Entity<TestCaseLogEntity>().Property(p => p.ExecutionType).HasConversion<int>(new EnumToNumberConverter<ExecutionType, int>());

        modelBuilder.Entity<TestExecutionEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<TestSetEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<TestStepEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<RequirementTestCaseAssignmentEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<TestSetTestCaseAssignmentEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<TestCaseLogEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<MaintenanceSessionEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<TenantMoveEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<TenantMoveStepEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        modelBuilder.Entity<TenantDecommissionAuditEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");

        // ObjectType is mapped to an int column here and again on ObjectFilterEntity,
        // ParameterEntity and both custom field entities, so all of those tables store one shared
        // numbering.
        modelBuilder.Entity<ObjectLabelEntity>().Property(p => p.ObjectType).HasConversion<int>(new EnumToNumberConverter<ObjectType, int>());

        modelBuilder.Entity<ObjectFilterEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<ObjectFilterEntity>().Property(p => p.ObjectType).HasConversion<int>(new EnumToNumberConverter<ObjectType, int>());

        modelBuilder.Entity<ParameterEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        modelBuilder.Entity<ParameterEntity>().Property(p => p.ObjectType).HasConversion<int>(new EnumToNumberConverter<ObjectType, int>());

        // The qualified name selects the FilterType defined in Abstractions.Enums.
        modelBuilder.Entity<ObjectFilterEntity>().Property(p => p.FilterType).HasConversion<int>(new EnumToNumberConverter<Abstractions.Enums.FilterType, int>());

        // Links each TestCaseLog to its TestExecution through the TestExecutionId foreign key, so
        // loading an execution's TestCaseLogs navigation returns the logs that carry its Id.
        modelBuilder.Entity<TestExecutionEntity>().HasMany(e => e.TestCaseLogs).WithOne(e => e.TestExecution).HasForeignKey(e => e.TestExecutionId);

        modelBuilder.Entity<CustomFieldDefinitionEntity>().Property(p => p.ObjectType).HasConversion<int>(new EnumToNumberConverter<ObjectType, int>());
        modelBuilder.Entity<CustomFieldValueEntity>().Property(p => p.ObjectType).HasConversion<int>(new EnumToNumberConverter<ObjectType, int>());

        // TestCaseLogEntity.Result and TestStepLogEntity.Result both use an int column.
        // OriginalResult and the override's CurrentResult use the same enum in a short column.
        modelBuilder.Entity<TestCaseLogEntity>().Property(p => p.Result).HasConversion<int>(new EnumToNumberConverter<Result, int>());
        modelBuilder.Entity<TestExecutionEntity>().Property(p => p.Status).HasConversion<int>(new EnumToNumberConverter<TestExecutionStatus, int>());
        modelBuilder.Entity<TestExecutionEntity>().Property(p => p.Source).HasConversion<int>(new EnumToNumberConverter<Source, int>());

        modelBuilder.Entity<TestSetEntity>().Property(p => p.Source).HasConversion<int>(new EnumToNumberConverter<Source, int>());
        modelBuilder.Entity<MaintenanceSessionEntity>().Property(p => p.State).HasConversion<int>(new EnumToNumberConverter<MaintenanceState, int>());

        modelBuilder.Entity<TenantMoveEntity>().Property(p => p.Role).HasConversion<int>(new EnumToNumberConverter<TenantMoveRole, int>());
        modelBuilder.Entity<TenantMoveEntity>().Property(p => p.State).HasConversion<int>(new EnumToNumberConverter<TenantMoveState, int>());
        // Links TenantMoveStepEntity rows to their parent move through TenantMoveId, so a move's
        // Steps are the rows carrying its Id.
        modelBuilder.Entity<TenantMoveEntity>().HasMany(e => e.Steps).WithOne(e => e.TenantMove).HasForeignKey(e => e.TenantMoveId);

        // Uses the same ExecutionType numbering as TestCaseLogEntity, so values can be compared
        // across the two tables as plain integers.
        modelBuilder.Entity<TestExecutionEntity>().Property(p => p.ExecutionType).HasConversion<int>(new EnumToNumberConverter<ExecutionType, int>());

        modelBuilder.Entity<RobotLogsEntity>().Property(p => p.Level).HasConversion<int>(new EnumToNumberConverter<RobotLogLevel, int>());
        modelBuilder.Entity<TestStepLogEntity>().Property(p => p.Result).HasConversion<int>(new EnumToNumberConverter<Result, int>());

        modelBuilder.Entity<DefectEntity>().Property(p => p.SyncStatus).HasConversion<int>(new EnumToNumberConverter<SyncStatus, int>());

        // The only string conversion in this model: the column holds the enum member's name rather
        // than its number. Renaming a TenantDecommissionOperationStatus member breaks reading rows
        // that stored the old name, while renumbering members does not.
        modelBuilder.Entity<TenantDecommissionAuditEntity>().Property(p => p.OperationStatus).HasConversion<string>(new EnumToStringConverter<TenantDecommissionOperationStatus>());

        // Stored as a short, so every Result member's underlying value must fit in the Int16 range
        // of -32768 to 32767. A member valued 40000 could not be written to this column.
        modelBuilder.Entity<TestCaseLogEntity>().Property(p => p.OriginalResult).HasConversion<short>(new EnumToNumberConverter<Result, short>());

        modelBuilder.Entity<TestCaseLogResultOverrideEntity>().Property(p => p.Id).HasDefaultValueSql(@"(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))");
        // CurrentResult uses the same short mapping as OriginalResult, so the two columns hold
        // comparable numbers for one log.
        modelBuilder.Entity<TestCaseLogResultOverrideEntity>().Property(p => p.CurrentResult).HasConversion<short>(new EnumToNumberConverter<Result, short>());

        // Registers the scheduler's background task model for CoreBackgroundTaskInternal, passing
        // "BackgroundTasks" and the same tmcore schema, so task data sits beside the domain
        // tables. It runs last, after all entity configuration in this method.
        modelBuilder.ConfigureBackgroundTasks<CoreBackgroundTaskInternal>("BackgroundTasks", "tmcore");
    }
}
