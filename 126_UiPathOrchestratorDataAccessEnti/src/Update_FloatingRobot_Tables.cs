/*
 * Schema and data migration that adds hosting, version, license-key and machine columns to Robots,
 * RobotLicenses, Machines, Logs and Sessions, then backfills the new Sessions and RobotLicenses
 * columns from existing joins. Up adds each column before the raw SQL that reads or indexes it.
 * Down reverses the steps, dropping dependent indexes and the foreign key before their columns.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class Update_FloatingRobot_Tables : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "HostingType", c => c.Int(nullable: false));
            AddColumn("dbo.Robots", "Version", c => c.String());
            AddColumn("dbo.RobotLicenses", "LicenseKey", c => c.String());
            AddColumn("dbo.Machines", "Type", c => c.Int(nullable: false));

            AddColumn("dbo.Logs", "MachineId", c => c.Int());
            AddColumn("dbo.Sessions", "HostMachineName", c => c.String());
            AddColumn("dbo.Sessions", "MachineId", c => c.Long());
            // No nullable flag is given here, so LicenseKey becomes nullable; Down restores the
            // non-null constraint.
            AlterColumn("dbo.Robots", "LicenseKey", c => c.String(maxLength: 255));

            CreateIndex("dbo.Sessions", "MachineId");
            AddForeignKey("dbo.Sessions", "MachineId", "dbo.Machines", "Id");

            // Inner joins mean that sessions whose robot has no matching machine keep a null
            // HostMachineName and MachineId.
            Sql(@"UPDATE [dbo].[Sessions]
                  SET [Sessions].[HostMachineName] = [Machines].[Name], [Sessions].[MachineId] = [Machines].[Id]
                  FROM [dbo].[Sessions]
                  JOIN [dbo].[Robots] ON [Robots].[Id] = [Sessions].[RobotId]
                  JOIN [dbo].[Machines] ON [Machines].[Id] = [Robots].[MachineId]");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_Machine] ON [dbo].[Logs]
                ([TimeStamp] DESC,
                [OrganizationUnitId] ASC,
                [MachineId] ASC,	            
                [Level] ASC)");

            // Copies the robot's key into licenses with Scope 3, but only where the license and
            // the robot share a tenant.
            Sql(@"
                    UPDATE [dbo].[RobotLicenses]
                    SET [RobotLicenses].[LicenseKey] = [Robots].[LicenseKey]
                    FROM [dbo].[RobotLicenses]
                    JOIN [dbo].[Robots] ON [RobotLicenses].[RobotId] = [Robots].[Id]
                    WHERE [RobotLicenses].[Scope] = 3
                    AND [RobotLicenses].[TenantId] = [Robots].[TenantId]
            ");

            // Scope 2 licenses are matched to machines by Key equal to the machine Name, within
            // the same tenant.
            Sql(@"
                    UPDATE [dbo].[RobotLicenses]
                    SET [RobotLicenses].[LicenseKey] = [Machines].[LicenseKey]
                    FROM [dbo].[RobotLicenses]
                    JOIN [dbo].[Machines] ON [RobotLicenses].[Key] = [Machines].[Name]
                    WHERE [RobotLicenses].[Scope] = 2
                    AND [RobotLicenses].[TenantId] = [Machines].[TenantId]
            ");
        }

        public override void Down()
        {
            // Nulls allowed since Up must be filled first, or restoring the non-null constraint on
            // LicenseKey below would fail.
            Sql("UPDATE [dbo].[Robots] SET [LicenseKey] = NEWID() WHERE [LicenseKey] IS NULL");
            // this must occur BEFORE MachineId is dropped
            DropIndex("dbo.Logs", "IX_Machine");
            // The foreign key and index on Sessions.MachineId must be removed before that column
            // can be dropped.
            DropForeignKey("dbo.Sessions", "MachineId", "dbo.Machines");
            DropIndex("dbo.Sessions", new[] { "MachineId" });
            AlterColumn("dbo.Robots", "LicenseKey", c => c.String(nullable: false, maxLength: 255));
            DropColumn("dbo.Sessions", "MachineId");
            DropColumn("dbo.Sessions", "HostMachineName");
            DropColumn("dbo.Logs", "MachineId");

            DropColumn("dbo.Machines", "Type");
            DropColumn("dbo.RobotLicenses", "LicenseKey");
            DropColumn("dbo.Robots", "Version");
            DropColumn("dbo.Robots", "HostingType");
        }
    }
}
