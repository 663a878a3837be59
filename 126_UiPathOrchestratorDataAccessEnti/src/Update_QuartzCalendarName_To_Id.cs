/*
 * Moves calendar identity out of the Quartz calendar name and into a new Calendars table. Up
 * creates the table and a nullable ProcessSchedules.CalendarId column. It then runs SQL that
 * copies each Quartz calendar into the table, gives that calendar and its triggers a new
 * GUID-based name, and links calendar-using schedules to their tenant's BankHoliday calendar. Down
 * puts the TenantId_Name names back into Quartz before it drops the column and the table.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Update_QuartzCalendarName_To_Id : DbMigration
    {
        /// <summary>
        /// Calendars gets two unique indexes. One is on TenantId, Name and DeletionTime, so a name
        /// can repeat within a tenant only with a different DeletionTime. The other is on
        /// QuartzCalendarName, which the SQL fills with a GUID per row.
        /// </summary>
        public override void Up()
        {
	        // Add a new Calendars table as a copy of quartz.QRTZ_CALENDARS when the table exists
            CreateTable(
                "dbo.Calendars",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(nullable: false),
                        Name = c.String(nullable: false, maxLength: 150),
                        Priority = c.Int(nullable: false),
                        QuartzCalendarName = c.String(nullable: false, maxLength: 200),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiCalendar_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiCalendar_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .Index(t => new { t.TenantId, t.Name, t.DeletionTime }, unique: true)
                .Index(t => t.QuartzCalendarName, unique: true);

            // CalendarId is nullable so that existing schedules stay valid; only the schedules the
            // SQL step matches get a value.
            AddColumn("dbo.ProcessSchedules", "CalendarId", c => c.Long());
            AddForeignKey("dbo.ProcessSchedules", "CalendarId", "dbo.Calendars", "Id");

	        // Insert the BankHoliday calendars in the new Calendars table
	        // Create a new unique CALENDAR_NAMEs for the newly created Calendars and update the quartz.QRTZ_CALENDARS and quartz.QRTZ_TRIGGERS tables
	        // Update ProcessSchedule.CalendarId with the Id generated for the BankHoliday calendar
            Sql(GetConvertQuartzCalendarNameToIdQuery());
        }
        
        public override void Down()
        {
            // The name-restoring SQL runs first, while dbo.Calendars still holds the mapping from
            // GUID names back to tenant and name.
            Sql(GetConvertQuartzCalendarIdToNameQuery());

            // The foreign key goes before the column and table it ties together; the indexes and
            // the dynamic filter annotations are removed along with the table.
            DropForeignKey("dbo.ProcessSchedules", "CalendarId", "dbo.Calendars");
            DropIndex("dbo.Calendars", new[] { "QuartzCalendarName" });
            DropIndex("dbo.Calendars", new[] { "TenantId", "Name", "DeletionTime" });
            DropColumn("dbo.ProcessSchedules", "CalendarId");
            DropTable("dbo.Calendars",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiCalendar_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiCalendar_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }

        /// <summary>
        /// Builds the Up conversion, which does nothing unless a QUARTZ schema exists and runs its
        /// four statements in one transaction. Each CALENDAR_NAME is split at its first underscore:
        /// for '5_BankHoliday', TenantId is 5, Name is 'BankHoliday', and QuartzCalendarName
        /// becomes '5_' plus a fresh GUID. The two renames find their rows by rebuilding
        /// '5_BankHoliday' from TenantId and Name, so they must come after the insert. Schedules
        /// with UseCalendar = 1 get the Id of their tenant's calendar named BankHoliday; all others
        /// keep a null CalendarId.
        /// </summary>
        private string GetConvertQuartzCalendarNameToIdQuery()
        {
            return @"IF EXISTS(SELECT [SCHEMA_NAME] FROM [INFORMATION_SCHEMA].[SCHEMATA] WHERE [SCHEMA_NAME] = 'QUARTZ')
                          BEGIN
                              BEGIN TRANSACTION
                                  INSERT INTO dbo.Calendars (TenantId, Name, QuartzCalendarName, Priority, CreationTime, IsDeleted)
                                  SELECT 
                                       LEFT(CALENDAR_NAME, CHARINDEX('_', CALENDAR_NAME) - 1) AS 'TenantId', 
                                       SUBSTRING(CALENDAR_NAME, CHARINDEX('_', CALENDAR_NAME) + 1, LEN(CALENDAR_NAME)) AS 'Name', 
                                       LEFT(CALENDAR_NAME, CHARINDEX('_', CALENDAR_NAME) - 1) + '_' + CONVERT(NVARCHAR(50), NEWID())  AS 'QuartzCalendarName',
                                       0 AS 'Priority',
                                       CURRENT_TIMESTAMP,
                                       0
                                   FROM QUARTZ.QRTZ_CALENDARS WITH (NOLOCK)

                                   UPDATE QUARTZ.QRTZ_CALENDARS
                                   SET CALENDAR_NAME = c.QuartzCalendarName
                                   FROM QUARTZ.QRTZ_CALENDARS q
                                   INNER JOIN dbo.Calendars c
                                       ON q.CALENDAR_NAME = CONVERT(NVARCHAR(200), c.TenantId) + '_' + c.Name

                                   UPDATE QUARTZ.QRTZ_TRIGGERS
                                   SET CALENDAR_NAME = c.QuartzCalendarName
                                   FROM QUARTZ.QRTZ_TRIGGERS q
                                   INNER JOIN dbo.Calendars c
                                       ON q.CALENDAR_NAME = CONVERT(NVARCHAR(200), c.TenantId) + '_' + c.Name

                                   UPDATE dbo.ProcessSchedules
                                   SET CalendarId = c.Id
                                   FROM dbo.ProcessSchedules p
                                   INNER JOIN dbo.Calendars c
                                       ON p.TenantId = c.TenantId
                                   WHERE p.UseCalendar = 1 AND c.Name = 'BankHoliday'
                              COMMIT
                          END";
        }

        /// <summary>
        /// Builds the Down conversion under the same QUARTZ schema check, in one transaction. Each
        /// Quartz calendar and trigger whose CALENDAR_NAME equals a stored QuartzCalendarName is
        /// renamed back to TenantId, an underscore and Name, so '5_' plus a GUID becomes
        /// '5_BankHoliday'. ProcessSchedules needs no change here because its CalendarId column is
        /// dropped afterwards.
        /// </summary>
        private string GetConvertQuartzCalendarIdToNameQuery()
        {
            return @"IF EXISTS(SELECT [SCHEMA_NAME] FROM [INFORMATION_SCHEMA].[SCHEMATA] WHERE [SCHEMA_NAME] = 'QUARTZ')
                       BEGIN
                          BEGIN TRANSACTION
                              UPDATE QUARTZ.QRTZ_CALENDARS
                              SET CALENDAR_NAME = CONVERT(NVARCHAR(200), c.TenantId) + '_' + c.Name
                              FROM QUARTZ.QRTZ_CALENDARS q
                              INNER JOIN dbo.Calendars c
                                  ON q.CALENDAR_NAME = c.QuartzCalendarName
                              
                              UPDATE QUARTZ.QRTZ_TRIGGERS
                              SET CALENDAR_NAME = CONVERT(NVARCHAR(200), c.TenantId) + '_' + c.Name
                              FROM QUARTZ.QRTZ_TRIGGERS q
                              INNER JOIN dbo.Calendars c
                                  ON q.CALENDAR_NAME = c.QuartzCalendarName
                         COMMIT
                       END";
        }
    }
}
