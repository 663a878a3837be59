/*
 * Merges duplicate live packages and package versions, then adds two unique indexes on the
 * Packages and PackageVersions tables. Up must run both SQL batches before CreateIndex, because
 * SQL Server cannot build a unique index while rows with equal keys remain. Down only drops the
 * indexes and does not bring back rows that Up deleted.
 */
using System;
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_Packages_Indexes : DbMigration
    {
        public override void Up()
        {
            // Packages go first: merging repoints versions, so packages 5 and 9 sharing an
            // Identifier, each with version 1.0, leave two 1.0 rows under package 5, which the
            // next batch reduces to one.
            Sql(RemovePackageDuplicates);
            Sql(RemovePackageVersionDuplicates);

            CreateIndex("[dbo].[Packages]", new[] { "TenantId", "DeletionTime", "Identifier" }, unique: true, name: "UX_Package_TenantId_DeletionTime_Identifier");
            CreateIndex("[dbo].[PackageVersions]", new[] { "TenantId", "DeletionTime", "PackageId", "Version" }, unique: true, name: "UX_PackageVersion_TenantId_DeletionTime_PackageId_Version");
        }

        /// <summary>
        /// Indexes are dropped in the reverse order of their creation.
        /// </summary>
        public override void Down()
        {
            DropIndex("[dbo].[PackageVersions]", name: "UX_PackageVersion_TenantId_DeletionTime_PackageId_Version");
            DropIndex("[dbo].[Packages]", name: "UX_Package_TenantId_DeletionTime_Identifier");
        }

        /// <summary>
        /// For each live TenantId and Identifier pair seen more than once, keeps the lowest Id,
        /// moves the live versions of the other copies onto it, then deletes those copies.
        /// </summary>
        private const string RemovePackageDuplicates = @"
            select TenantId, Identifier, min(Id) as MinId
            into #packages
            from dbo.Packages
            where IsDeleted = 0
            group by TenantId, Identifier
            having count(1) > 1;

            update pv
            set pv.PackageId = x.MinId
            from #packages x
            join dbo.Packages p on p.TenantId = x.TenantId and p.Identifier = x.Identifier
            join dbo.PackageVersions pv on pv.PackageId = p.Id
            where p.IsDeleted = 0
            and pv.IsDeleted = 0;

            delete p
            from dbo.Packages p
            join #packages x on p.TenantId = x.TenantId and p.Identifier = x.Identifier and p.Id != x.MinId
            where p.IsDeleted = 0;

            drop table #packages;";

        /// <summary>
        /// For each PackageId and Version pair seen more than once among live rows, keeps the
        /// lowest Id and deletes the rest.
        /// </summary>
        private const string RemovePackageVersionDuplicates = @"
            select PackageId, [Version], min(Id) as MinId
            into #packageversions
            from dbo.PackageVersions
            where IsDeleted = 0
            group by PackageId, [Version]
            having count(1) > 1;

            delete pv
            from dbo.PackageVersions pv
            join #packageversions x on pv.PackageId = x.PackageId and pv.[Version] = x.[Version] and pv.Id != x.MinId;

            drop table #packageversions;";
    }
}
