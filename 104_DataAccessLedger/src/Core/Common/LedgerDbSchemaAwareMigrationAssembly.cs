/*
 * Replaces EF's migrations assembly so that migration classes with a public constructor taking one
 * string receive the migrations history table schema from the SQL Server options. The constructor
 * looks up the SQL Server options extension once. CreateMigration then builds those migrations
 * itself and hands every other migration to the base implementation.
 */
namespace DataAccess.Ledger.Core.Common
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Diagnostics;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Infrastructure.Internal;
    using Microsoft.EntityFrameworkCore.Internal;
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore.Migrations.Internal;
    using Microsoft.EntityFrameworkCore.SqlServer.Infrastructure.Internal;
    public class LedgerDbSchemaAwareMigrationAssembly : MigrationsAssembly
    {
        /// <summary>
        /// Null when the options carry no SQL Server extension; the schema is then never passed to
        /// a migration.
        /// </summary>
        private SqlServerOptionsExtension _extention;
        public LedgerDbSchemaAwareMigrationAssembly(
                ICurrentDbContext currentContext,
                IDbContextOptions options,
                IMigrationsIdGenerator idGenerator,
                IDiagnosticsLogger<DbLoggerCategory.Migrations> logger
            ) :
            base(currentContext, options, idGenerator, logger)
        { 
            this._extention = options.Extensions.Where(x => x is SqlServerOptionsExtension).FirstOrDefault() as SqlServerOptionsExtension;
        }
        public override Migration CreateMigration(TypeInfo migrationClass, string activeProvider)
        {
            if (activeProvider == null)
            {
                throw new ArgumentNullException(nameof(activeProvider));
            }
            // GetConstructor with a type array finds only public instance constructors, so a
            // migration with a non-public string constructor goes to the base path.
            if (migrationClass.GetConstructor(new[] { typeof(string) }) != null)
            {
                Migration instance = null;
                // With no schema configured, the parameterless constructor is used even though a
                // string constructor exists; Activator.CreateInstance throws
                // MissingMethodException if the class has none.
                if (this._extention?.MigrationsHistoryTableSchema != null)
                {
                    instance = (Migration)Activator.CreateInstance(migrationClass.AsType(), new object[] { this._extention?.MigrationsHistoryTableSchema });
                }
                else
                {
                    instance = (Migration)Activator.CreateInstance(migrationClass.AsType());
                }
                // Set here because this path skips the base method that would otherwise assign it.
                instance.ActiveProvider = activeProvider;
                return instance;
               
            }
            return base.CreateMigration(migrationClass, activeProvider);
        }
    }
}
