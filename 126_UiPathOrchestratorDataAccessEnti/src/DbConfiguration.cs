using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    /// <summary>
    /// The migrations configuration of the orchestrator's database: the migrations of this
    /// assembly, applied explicitly (never automatically).
    /// </summary>
    public sealed class DbConfiguration : DbMigrationsConfiguration<UiPathDbContext>
    {
        public DbConfiguration()
        {
            AutomaticMigrationsEnabled = false;
            MigrationsNamespace = typeof(DbConfiguration).Namespace;
            ContextKey = "UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.DbConfiguration";
        }
    }
}
