/*
 * Gives EF Core design-time tooling a factory that builds a LedgerDBContext configured for SQL
 * Server with the class's fixed connection string, ignoring the command-line arguments.
 */
using UiPath.Platform.Ledger.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace UiPath.Platform.Ledger.Core.Common
{
    public class LedgerDBContextFactory : IDesignTimeDbContextFactory<LedgerDBContext>
    {
        private const string defaultConnectionString = "";        
        public LedgerDBContext CreateDbContext(string[] args)
        {
            var builder = new DbContextOptionsBuilder<LedgerDBContext>();
            builder.UseSqlServer(defaultConnectionString);
            return new LedgerDBContext(builder.Options);
        }
    }
}
