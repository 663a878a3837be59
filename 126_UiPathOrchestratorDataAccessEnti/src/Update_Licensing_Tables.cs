/*
 * Reshapes RobotLicenses so that a license is identified by a surrogate Id and a Key, Scope and
 * Slots entry instead of by RobotId. Up then seeds the table from existing robots and machines,
 * and, when HD robots are enabled, overwrites Slots and the machine slot counts with robot counts.
 * Down wipes the license data and restores the key on RobotId.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Resources;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Types;
    using UiPath.Orchestrator.Core.Settings;
    using UiPath.Orchestrator.DataContracts;

    public sealed partial class Update_Licensing_Tables : DbLegacyMigration
    {
        /// <summary>
        /// The schema changes run first, so the inserts can leave RobotId null. They seed Scope 1
        /// and Slots 1 per type: non-production and headless-development users with a backslash are
        /// keyed by user name, other users of those types by user@machine ('u1' on 'M1' gives
        /// 'u1@M1'), and unattended or headless-production robots by machine name. Deleted robots
        /// are skipped.
        /// </summary>
        public override void Up()
        {
            // The foreign key and the RobotId indexes go before RobotId is altered, because SQL
            // Server will not alter a column they depend on.
            DropForeignKey("dbo.RobotLicenseLogs", "RobotId", "dbo.Robots");
            DropIndex("dbo.RobotLicenses", new[] { "RobotId" });
            DropIndex("dbo.RobotLicenseLogs", new[] { "RobotId" });
            // The old primary key is on RobotId, and it must be dropped before RobotId becomes
            // nullable and Id becomes the key.
            DropPrimaryKey("dbo.RobotLicenses");
            AddColumn("dbo.RobotLicenses", "Id", c => c.Long(nullable: false, identity: true));
            AddColumn("dbo.RobotLicenses", "Key", c => c.String(nullable: false, maxLength: 250));
            AddColumn("dbo.RobotLicenses", "Scope", c => c.Int(nullable: false));
            AddColumn("dbo.RobotLicenses", "Slots", c => c.Int(nullable: false));
            AddColumn("dbo.RobotLicenseLogs", "Scope", c => c.Int(nullable: false));
            AddColumn("dbo.RobotLicenseLogs", "Key", c => c.String());
            AlterColumn("dbo.RobotLicenses", "RobotId", c => c.Long());
            AlterColumn("dbo.RobotLicenseLogs", "RobotId", c => c.Long());
            AddPrimaryKey("dbo.RobotLicenses", "Id");
            CreateIndex("dbo.RobotLicenses", "RobotId");
            CreateIndex("dbo.RobotLicenseLogs", "RobotId");
            AddForeignKey("dbo.RobotLicenseLogs", "RobotId", "dbo.Robots", "Id");
            // The seeded rows have a null RobotId, so their uniqueness rests on type, key, scope
            // and tenant. Each insert groups on the columns it turns into the key.
            CreateIndex("dbo.RobotLicenses", new[] { "RobotId", "RobotType", "Key", "Scope", "TenantId" }, unique: true, name: "IX_Unique_Robot");
            //NonProd User Robots
            this.Sql($@"INSERT INTO RobotLicenses (RobotType, Timestamp, TenantId, [Key], Scope, Slots)
                  SELECT Type, GETUTCDATE(), TenantId, UserName, 1, 1 
                  FROM Robots 
                  WHERE (Type = {(int)RobotType.NonProduction} OR Type = {(int)RobotType.HeadlessDevelopment})
                        AND IsDeleted = 0 AND UserName LIKE '%\%'
                  GROUP BY UserName, Type, TenantId");
            //NonProd Machine Robots
            // for each combination of user@machine we make an entry in the table for nonprod/headless robots.
            this.Sql($@"INSERT INTO RobotLicenses (RobotType, Timestamp, TenantId, [Key], Scope, Slots)
                    SELECT Robots.Type, GETUTCDATE(), Robots.TenantId, Robots.UserName + '@' + Machines.Name, 1, 1 
                    FROM Robots 
	                JOIN Machines ON Robots.MachineId = Machines.Id 
                    WHERE (Type = {(int)RobotType.NonProduction} OR Type = {(int)RobotType.HeadlessDevelopment})
                        AND Robots.IsDeleted = 0 AND Robots.UserName NOT LIKE '%\%'
                    GROUP BY Robots.UserName, Robots.Type, Robots.TenantId, Machines.Name");
            //Unattended
            this.Sql($@"INSERT INTO RobotLicenses (RobotType, Timestamp, TenantId, [Key], Scope, Slots)
                    SELECT Robots.Type, GETUTCDATE(), Robots.TenantId, Machines.Name, 1, 1 
                    FROM Robots 
                    JOIN Machines on Robots.MachineId = Machines.Id
                    WHERE (Robots.Type = {(int)RobotType.Unattended} OR Robots.Type = {(int)RobotType.HeadlessProduction})
                          AND Robots.IsDeleted = 0
                    GROUP BY Machines.Name, Robots.Type, Robots.TenantId");
            //Fill Slots for Hd Robots
            if (SettingsProvider.AreHDRobotsEnabled())
            {
                // Machine-keyed license slots become the per-machine robot count for both types,
                // and the Machines slot columns are then recounted.
                this.Sql(GetUpdateSlotsSql(RobotType.HeadlessProduction));
                this.Sql(GetUpdateSlotsSql(RobotType.Unattended));

                //fill machine's robot count
                this.Sql(GetUpdateMachineSlotsSql(RobotType.HeadlessProduction));
                this.Sql(GetUpdateMachineSlotsSql(RobotType.Unattended));
            }
        }



        /// <summary>
        /// License data is not restored. Every license row and log row is deleted, which also
        /// clears rows with a null RobotId that would make the NOT NULL alters fail.
        /// </summary>
        public override void Down()
        {
            this.Sql("DELETE FROM RobotLicenseLogs");
            this.Sql("DELETE FROM RobotLicenses");

            DropIndex("dbo.RobotLicenses", "IX_Unique_Robot");
            DropForeignKey("dbo.RobotLicenseLogs", "RobotId", "dbo.Robots");


            DropIndex("dbo.RobotLicenseLogs", new[] { "RobotId" });
            DropIndex("dbo.RobotLicenses", new[] { "RobotId" });
            DropPrimaryKey("dbo.RobotLicenses");
            AlterColumn("dbo.RobotLicenseLogs", "RobotId", c => c.Long(nullable: false));
            AlterColumn("dbo.RobotLicenses", "RobotId", c => c.Long(nullable: false));
            DropColumn("dbo.RobotLicenseLogs", "Key");
            DropColumn("dbo.RobotLicenseLogs", "Scope");
            DropColumn("dbo.RobotLicenses", "Slots");
            DropColumn("dbo.RobotLicenses", "Scope");
            DropColumn("dbo.RobotLicenses", "Key");
            DropColumn("dbo.RobotLicenses", "Id");
            AddPrimaryKey("dbo.RobotLicenses", "RobotId");
            CreateIndex("dbo.RobotLicenseLogs", "RobotId");
            CreateIndex("dbo.RobotLicenses", "RobotId");
            // Unlike the foreign key Up adds, this one cascades deletes from Robots.
            AddForeignKey("dbo.RobotLicenseLogs", "RobotId", "dbo.Robots", "Id", cascadeDelete: true);
        }

        /// <summary>
        /// Sets a machine-keyed license's Slots to the count of non-deleted robots of the given
        /// type on that machine, matching name, type and tenant. For example, three unattended
        /// robots on machine M give Slots 3. Machines without such robots keep Slots 1.
        /// </summary>
        private static string GetUpdateSlotsSql(RobotType robotType)
        {
            return $@"UPDATE RobotLicenses 
                      SET Slots = RobotsCount
                      FROM Machines 
                      JOIN 
                            (SELECT COUNT(*) as RobotsCount, Robots.MachineId
                              FROM Robots WHERE Type = {(int)robotType} AND IsDeleted = 0
                              GROUP BY Robots.MachineId) as CountTable 
                      ON Machines.Id = CountTable.MachineId
                      WHERE RobotLicenses.[Key] = Machines.[Name] AND RobotLicenses.[RobotType] = {(int)robotType} AND RobotLicenses.[TenantId] = Machines.[TenantId]";
        }

        private static string GetUpdateMachineSlotsSql(RobotType robotType)
        {
            // Unattended counts go to UnattendedSlots, and any other type, here
            // HeadlessProduction, goes to NonProductionSlots.
            var machineProp = robotType == RobotType.Unattended ? "UnattendedSlots" : "NonProductionSlots";
            // The correlated count gives 0 for a non-deleted machine with no matching robots, and
            // deleted machines are left unchanged.
            return $@"UPDATE Machines 
                      SET Machines.[{machineProp}] = 
                      (SELECT COUNT(Id) FROM Robots WHERE Robots.[MachineId] = Machines.[Id] AND Robots.[Type] = {(int)robotType} AND Robots.[IsDeleted] = 0)
                      WHERE Machines.[IsDeleted] = 0";
        }
    }
}
