using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Design;
using System.Data.Entity.Migrations.Sql;
using UiPath.Scheduler.EntityFramework.IndexExtensions;

namespace UiPath.Scheduler.EntityFramework.Extensions
{
    public static class DbMigrationsConfigurationExtensions
    {
        /// <summary>
        /// Modifies CodeGenerators and SqlGenerators of the provided migrations configuration to support extended indexes.
        /// </summary>
        /// <param name="migrationsConfiguration">The configuration, for example created in the constructor of the DbMigrationsConfiguration subclass</param>
        public static void AddExtendedIndexSupport(this DbMigrationsConfiguration migrationsConfiguration)
        {
            // The code generator writes the extended index data into scaffolded migrations.
            migrationsConfiguration.CodeGenerator = new ExtendedIndexCodeGenerator();
            // Only the System.Data.SqlClient provider gets the extended SQL generator; other
            // providers keep their default.
            migrationsConfiguration.SetSqlGenerator("System.Data.SqlClient", new ExtendedIndexSqlGenerator());
        }
    }
}
