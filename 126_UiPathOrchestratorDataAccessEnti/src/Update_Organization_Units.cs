/*
 * Reverts the organization-unit schema update by building an ordered list of Entity Framework 6
 * migration operations in Down. It first rewrites the spGetNextQueueItemByPriority stored
 * procedure and runs three SQL scripts read through TSql.GetSqlFromResouce. It then adds
 * OrganizationUnitId back to AssetValues and QueueItems and drops four name indexes. Next it puts
 * a MustHaveOrganizationUnit dynamic filter annotation back on twelve tables. Last, it creates
 * four unique indexes keyed on Name, TenantId and DeletionTime. The operations run in the order
 * they are declared, so every index drop comes before the annotation changes and every index
 * creation comes last.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    using System.Collections.Generic;
    using global::UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

    public sealed partial class Update_Organization_Units : DbMigration
    {
        /// <summary>
        /// Runs when the database is migrated down past this migration. Each call below only queues
        /// an operation, and Entity Framework turns the queued list into SQL in the same order. A
        /// later step can therefore rely on an earlier one, as the QueueItems annotation relies on
        /// the QueueItems column added before it.
        /// </summary>
        public override void Down()
        {
            // Replaces spGetNextQueueItemByPriority with the script
            // Alter_GetNextItemByPriority_StoredProcedure.sql from the RemovedLastProcessingOn
            // resource group. The anonymous type fixes the procedure's three parameters: a Guid
            // session key, a DateTimeOffset reference time and a long queue definition id, and
            // Entity Framework picks their SQL types. The script text is passed as the procedure
            // body, so it must use exactly these parameter names.
            this.AlterStoredProcedure("dbo.spGetNextQueueItemByPriority", c => new { SessionKey = c.Guid(), ReferenceTime = c.DateTimeOffset(), QueueDefinitionId = c.Long() }, TSql.GetSqlFromResouce("RemovedLastProcessingOn", "Alter_GetNextItemByPriority_StoredProcedure.sql"));
            // The three scripts come from the UpdateOrganizationUnits resource group and run as
            // raw SQL, one after another in the order written. Because all three precede the
            // AddColumn calls, they run while AssetValues and QueueItems have no
            // OrganizationUnitId column yet.
            this.Sql(TSql.GetSqlFromResouce("UpdateOrganizationUnits", "Dissociate_Users_From_Organization_Units_Script.sql"));
            // Runs second, after the dissociation script has finished and before the deletion
            // script starts. It reads from the same resource group as its neighbors, so only the
            // file name tells the three apart.
            this.Sql(TSql.GetSqlFromResouce("UpdateOrganizationUnits", "Reset_Organization_Units_For_All_Entities_Script.sql"));
            // Last of the three scripts, so it runs after the two above and before any column,
            // index or annotation change further down in this method.
            this.Sql(TSql.GetSqlFromResouce("UpdateOrganizationUnits", "Delete_Organizations_Script.sql"));
            // Adds OrganizationUnitId back to AssetValues as a non-nullable long. Unlike
            // QueueItems, AssetValues gets no dynamic filter annotation anywhere in this method,
            // so the column returns without a matching MustHaveOrganizationUnit entry.
            this.AddColumn("dbo.AssetValues", "OrganizationUnitId", c => c.Long(nullable: false));

            // Reset dynamic filter
            this.DropIndex("dbo.QueueDefinitions", "IX_QueueDefinition");
            // Drops IX_Name on Assets. The CreateIndex calls at the end build IX_Name_Tenant on
            // this table instead, so the dropped and the created index names differ for Assets,
            // Robots and Environments. Only QueueDefinitions has its index dropped and recreated
            // under one name, IX_QueueDefinition.
            this.DropIndex("dbo.Assets", "IX_Name");
            // Same pattern for Robots: IX_Name is dropped here, and a unique IX_Name_Tenant on
            // Name, TenantId and DeletionTime is created at the end.
            this.DropIndex("dbo.Robots", "IX_Name");
            // Last of the four drops. All index drops finish before the first annotation change
            // and before any index is created.
            this.DropIndex("dbo.Environments", "IX_Name");
            // Puts back the OrganizationUnitId column on QueueItems as a non-nullable long. The
            // annotation call for QueueItems below lists this column, but that list only describes
            // the table for the annotation change; the column is added here.
            this.AddColumn("dbo.QueueItems", "OrganizationUnitId", c => c.Long(nullable: false));
            
            // Restores the filter annotation on Sessions. The key is built as DynamicFilter_, then
            // the entity name UiSession, then the filter name MustHaveOrganizationUnit. The same
            // pattern holds for every table below, such as
            // DynamicFilter_UiLog_MustHaveOrganizationUnit for Logs. The AnnotationValues pair
            // goes from null to the definition type name string, so the annotation is added, not
            // changed.
            AlterTableAnnotations(
                "dbo.Sessions",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    RobotId = c.Long(nullable: false),
                    LicenseKey = c.Guid(),
                    SessionId = c.String(maxLength: 167),
                    State = c.String(maxLength: 128),
                    IsUnresponsive = c.Boolean(nullable: false),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                    PackageVersions = c.String(maxLength: 2000),
                    ExecutionSettings = c.String(),
                    RuntimeType = c.String(),
                    UserCulture = c.String(maxLength: 5),
                    Capabilities = c.String(),
                    UserName = c.String(maxLength: 256),
                    OrganizationUnitId = c.Long(nullable: false),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiSession_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Same restored annotation for Logs. Logs is the only annotated table whose shape
            // lists TenantId as nullable, and Sessions above lists no TenantId at all.
            // OrganizationUnitId is listed as a required long here, as in every shape in this
            // method.
            AlterTableAnnotations(
                "dbo.Logs",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TimeStamp = c.DateTime(nullable: false),
                    JobId = c.Long(),
                    JobKey = c.Guid(),
                    TenantId = c.Int(),
                    OrganizationUnitId = c.Long(nullable: false),
                    Level = c.Int(nullable: false),
                    WindowsIdentity = c.String(maxLength: 200),
                    ProcessName = c.String(maxLength: 512),
                    ProcessVersion = c.String(maxLength: 256),
                    JobTitle = c.String(maxLength: 1000),
                    Message = c.String(),
                    RawMessage = c.String(),
                    MachineName = c.String(maxLength: 256),
                    RobotName = c.String(),
                    RecordId = c.Guid(nullable: false),
                    FolderKey = c.String(maxLength: 256),
                    JobKeyValue = c.String(maxLength: 256),
                    UserId = c.Long(),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiLog_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Annotation for QueueProcessingRecords. Like every AlterTableAnnotations call in
            // Down, the dictionary holds exactly one entry whose old value is null. The operation
            // therefore adds the annotation rather than replacing an earlier value.
            AlterTableAnnotations(
                "dbo.QueueProcessingRecords",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    OrganizationUnitId = c.Long(nullable: false),
                    JobId = c.Long(nullable: false),
                    TenantId = c.Int(nullable: false),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                    NewQueueItems = c.Int(nullable: false),
                    SuccessfulQueueItems = c.Int(nullable: false),
                    FailedQueueItems = c.Int(nullable: false),
                    AbandonedQueueItems = c.Int(nullable: false),
                    RetriedQueueItems = c.Int(nullable: false),
                    IsFaulted = c.Boolean(nullable: false),
                    SucceededOn = c.DateTime(),
                    FailedOn = c.DateTime(),
                    ProcessingRateGeneratedOn = c.DateTime(),
                    ProcessingRate = c.Long(nullable: false),
                    CompletedItemsCount = c.DateTime(),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiQueueProcessingRecord_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Puts the MustHaveOrganizationUnit filter annotation back on QueueItems. Its filter
            // refers to OrganizationUnitId, which is added back above.
            AlterTableAnnotations(
                "dbo.QueueItems",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TenantId = c.Int(nullable: false),
                    LastProcessingAttemptOn = c.DateTime(),
                    LockedUntil = c.DateTime(),
                    LockedById = c.Long(),
                    TraceId = c.Guid(nullable: false),
                    ServiceStage = c.Int(nullable: false),
                    QueueDefinitionId = c.Long(nullable: false),
                    ProcessingSessionId = c.Guid(),
                    LastModifierUserId = c.Long(),
                    CreatorUserId = c.Long(),
                    Name = c.String(maxLength: 100),
                    Progress = c.String(maxLength: 256),
                    OrganizationUnitId = c.Long(nullable: false),
                    Key = c.String(maxLength: 128),
                    LockedForProcessing = c.DateTime(),
                    LockedBy = c.Long(),
                    ProcessingExceptionType = c.Int(nullable: false),
                    Type = c.Int(nullable: false),
                    ErrorType = c.Int(nullable: false),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiQueueItem_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Restores the filter annotation on QueueDefinitions. The IX_QueueDefinition index for
            // this table is created again only at the end of the method, and its key columns do
            // not include OrganizationUnitId.
            AlterTableAnnotations(
                "dbo.QueueDefinitions",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TenantId = c.Int(nullable: false),
                    Name = c.String(maxLength: 50),
                    Description = c.String(maxLength: 250),
                    MaxNumberOfRetries = c.Int(nullable: false),
                    EnforceUniqueReference = c.Boolean(nullable: false),
                    AcceptAutomaticallyRetry = c.Boolean(nullable: false),
                    OutputIsAppendOnly = c.Boolean(nullable: false),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                    OrganizationUnitId = c.Long(nullable: false),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiQueueDefinition_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Annotation for ProcessSchedules. Its shape lists OrganizationUnitId as a required
            // long and FolderOrganizationUnit as a separate nullable int. The annotation entry is
            // the only thing this call changes for the table.
            AlterTableAnnotations(
                "dbo.ProcessSchedules",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    Enabled = c.Boolean(nullable: false),
                    OrganizationUnitId = c.Long(nullable: false),
                    TenantId = c.Int(nullable: false),
                    ProcessKey = c.String(nullable: false, maxLength: 128),
                    JobsToStartInParallel = c.Int(nullable: false),
                    Args = c.String(nullable: false, maxLength: 128),
                    CronExpression = c.String(maxLength: 128),
                    AppendLogOutput = c.Boolean(nullable: false),
                    InputArguments = c.String(),
                    OutputArguments = c.String(),
                    LogSeverity = c.String(maxLength: 128),
                    FolderOrganizationUnit = c.Int(),
                    EnableProcessStudioDebug = c.Boolean(nullable: false),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                    JobPriority = c.Long(),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiProcessSchedule_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Annotation for ProcessingExceptions, keyed with the entity name
            // UiProcessingException. The shape lists both QueueItemId and OrganizationUnitId as
            // required longs.
            AlterTableAnnotations(
                "dbo.ProcessingExceptions",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TenantId = c.Int(nullable: false),
                    OrganizationUnitId = c.Long(nullable: false),
                    ExternalId = c.String(),
                    Reason = c.String(),
                    OccurredOn = c.DateTime(nullable: false),
                    ProcessingExceptionType = c.Int(nullable: false),
                    QueueItemId = c.Long(nullable: false),
                    SupersededOn = c.DateTime(),
                    SupersededById = c.Long(),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiProcessingException_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Annotation for Jobs, keyed DynamicFilter_UiJob_MustHaveOrganizationUnit. Its shape
            // has the longest column list in this method, with OrganizationUnitId listed right
            // after TenantId.
            AlterTableAnnotations(
                "dbo.Jobs",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TenantId = c.Int(nullable: false),
                    OrganizationUnitId = c.Long(nullable: false),
                    Key = c.Guid(nullable: false),
                    StartTime = c.DateTime(),
                    EndTime = c.DateTime(),
                    Exception = c.String(),
                    InputArguments = c.String(),
                    OutputArguments = c.String(),
                    RobotId = c.Long(),
                    ReleaseId = c.Long(nullable: false),
                    PackageId = c.String(),
                    PackageVersion = c.String(),
                    Source = c.Int(nullable: false),
                    Type = c.Int(nullable: false),
                    State = c.Int(),
                    EntryPoint = c.String(),
                    LogsFolderId = c.Long(),
                    BatchExecutionKey = c.Guid(),
                    InfoLog = c.String(maxLength: 2000),
                    HostMachineName = c.String(maxLength: 256),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                    LicenseKey = c.Guid(),
                    ResumeVersion = c.Long(),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiJob_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Annotation for Assets. It is restored here, between the drop of IX_Name earlier and
            // the creation of IX_Name_Tenant at the end, so at this point Assets has neither
            // index.
            AlterTableAnnotations(
                "dbo.Assets",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    Name = c.String(nullable: false, maxLength: 256),
                    ValueType = c.Int(nullable: false),
                    ValueScope = c.Int(nullable: false),
                    CanBeDeleted = c.Boolean(nullable: false),
                    TenantId = c.Int(nullable: false),
                    OrganizationUnitId = c.Long(nullable: false),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiAsset_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Annotation for Robots. Its IX_Name index is already dropped, and IX_Name_Tenant is
            // built only after all twelve annotations are in place.
            AlterTableAnnotations(
                "dbo.Robots",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TenantId = c.Int(nullable: false),
                    Name = c.String(nullable: false, maxLength: 255),
                    Username = c.String(nullable: false, maxLength: 255),
                    Password = c.String(nullable: false, maxLength: 255),
                    Type = c.Int(nullable: false),
                    CredentialName = c.String(maxLength: 100),
                    CredentialRetrievalType = c.String(nullable: false, maxLength: 500),
                    AllowDevelopmentOnStudioAgent = c.Boolean(nullable: false),
                    StorageLocation = c.String(maxLength: 500),
                    OrganizationUnitId = c.Long(nullable: false),
                    CreatorUserId = c.Long(),
                    MachineId = c.Long(),
                    UserId = c.Long(),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiRobot_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Annotation for Environments. As with Assets and Robots, this table is between its
            // index drop and its index creation when the annotation is restored.
            AlterTableAnnotations(
                "dbo.Environments",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    OrganizationUnitId = c.Long(nullable: false),
                    Name = c.String(nullable: false, maxLength: 100),
                    Description = c.String(maxLength: 500),
                    TenantId = c.Int(nullable: false),
                    CanBeDeleted = c.Boolean(nullable: false),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiEnvironment_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Last of the twelve annotation calls, for Releases. After it, the only remaining
            // steps are the four index creations.
            AlterTableAnnotations(
                "dbo.Releases",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TenantId = c.Int(nullable: false),
                    Key = c.Guid(nullable: false),
                    Name = c.String(nullable: false, maxLength: 201),
                    Description = c.String(maxLength: 500),
                    ProcessKey = c.String(nullable: false),
                    IsLatestVersion = c.Boolean(nullable: false),
                    IsProcessDeleted = c.Boolean(nullable: false),
                    OrganizationUnitId = c.Long(nullable: false),
                    ProcessType = c.Int(nullable: false),
                    Version = c.String(nullable: false),
                    IsSensitive = c.Boolean(nullable: false),
                    AutoUpdate = c.Boolean(nullable: false),
                    EntryPointId = c.String(nullable: false),
                    ProcessSchedulingId = c.Long(nullable: false),
                    ProcessEnvironmentId = c.Long(nullable: false),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    DeleterUserId = c.Long(),
                    IsDeleted = c.Boolean(nullable: false),
                },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { 
                        "DynamicFilter_UiRelease_MustHaveOrganizationUnit",
                        new AnnotationValues(oldValue: null, newValue: @"EntityFramework.DynamicFilters.DynamicFilterDefinition")
                    },
                });
            
            // Recreates IX_QueueDefinition as a unique index over Name, TenantId and DeletionTime.
            // On SQL Server a unique index treats NULLs as equal. So two queue definitions named
            // Invoices in tenant 1 that both have a null DeletionTime collide. If one of them has
            // DeletionTime set and the other null, they do not collide.
            CreateIndex("dbo.QueueDefinitions", new[] { "Name", "TenantId", "DeletionTime" }, unique: true, name: "IX_QueueDefinition");
            // Builds IX_Name_Tenant on Assets, not the IX_Name dropped above. The key columns keep
            // the array order: Name first, then TenantId, then DeletionTime.
            CreateIndex("dbo.Assets", new[] { "Name", "TenantId", "DeletionTime" }, unique: true, name: "IX_Name_Tenant");
            // Same unique index for Robots. Index names only need to be unique within a table, so
            // Assets, Robots and Environments can each hold an index called IX_Name_Tenant.
            CreateIndex("dbo.Robots", new[] { "Name", "TenantId", "DeletionTime" }, unique: true, name: "IX_Name_Tenant");
            // Final operation of Down. If any two Environments rows already share Name, TenantId
            // and DeletionTime, the unique index cannot be built and this step fails.
            CreateIndex("dbo.Environments", new[] { "Name", "TenantId", "DeletionTime" }, unique: true, name: "IX_Name_Tenant");
        }
    }
}
