using System;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace UiPath.Kms.Infrastructure
{
    /// <summary>
    /// SQL Server settings of the key management database.
    /// </summary>
    public static class KmsDatabaseConfig
    {
        /// <summary>
        /// The context's migrations are looked up in the assembly that holds it.
        /// </summary>
        public static Action<SqlServerDbContextOptionsBuilder> GetSqlDatabaseOptionsAction()
            => options => options.MigrationsAssembly(typeof(KmsDbContext).Assembly.GetName().Name);
    }
}
