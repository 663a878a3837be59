/*
 * Lets Entity Framework design-time tools create the context with a fixed SQL Server connection
 * string and no extension, so the ledger model comes straight from LedgerModelBuilder.
 */
namespace DataAccess.Ledger.Core.Common
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Design;
    using DataAccess.Ledger.Common;
    public class LedgerDBContextFactory : IDesignTimeDbContextFactory<LedgerDBContext>
    {
        const string defaultConnectionString = "data source=.;Initial Catalog=UiLedger;Persist Security Info=True;Integrated Security=SSPI;";
        public LedgerDBContext CreateDbContext(string[] args)
        {
            var optionsBuilder = new DbContextOptionsBuilder<LedgerDBContext>();
            optionsBuilder.UseSqlServer(defaultConnectionString);
            // Uses the options-only constructor, so OnModelCreating takes the path without an
            // extension.
            return new LedgerDBContext(optionsBuilder.Options);
        }
    }
}
