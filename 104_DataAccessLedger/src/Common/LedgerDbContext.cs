/*
 * An Entity Framework Core context that exposes ledger rows and either works alone or hands
 * saving, model building and configuration to a LedgerDBContextExtension. When an extension is
 * given, the constructor fills in its provider and publisher ids and hands it this context before
 * any override runs, because EF calls OnConfiguring lazily on first use and the extension reads
 * those values there. SaveChangesAsync passes the base save as a callback so the extension can run
 * it inside its own ledger logic. Without an extension, the context builds the ledger model itself
 * and saves normally.
 */
namespace DataAccess.Ledger.Common
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.EntityFrameworkCore;
    using DataAccess.Ledger.Core.Common;
    using DataAccess.Ledger.Interfaces;
    using DataAccess.Ledger.Model;
    public class LedgerDBContext : DbContext, ILedgerDBContext
    {
        /// <summary>
        /// Null when the options-only constructor is used; each override checks it to pick between
        /// the extension path and the plain path.
        /// </summary>
        private readonly LedgerDBContextExtension _contextExtention;
        /// <summary>
        /// Options-only constructor, used by the design-time factory, so no ledger provider or
        /// publisher is ever set up.
        /// </summary>
        public LedgerDBContext(DbContextOptions options) : base(options)
        {
        }
        public LedgerDBContext(DbContextOptions options, LedgerDBContextExtension contextExtension, string providerId, string publisherId) : base(options)
        {
            _contextExtention = contextExtension;
            _contextExtention.ProviderId = providerId;
            _contextExtention.PublisherId = publisherId;
            _contextExtention.SetContext(this);
        }
        public LedgerDBContext(DbContextOptions options, LedgerDBContextExtension contextExtension, string providerId) : base(options)
        {
            _contextExtention = contextExtension;
            _contextExtention.ProviderId = providerId;
            // A null publisher id makes OnConfiguring skip creating a publisher, so saves write
            // ledger rows but publish nothing.
            _contextExtention.PublisherId = null;
            _contextExtention.SetContext(this);
        }
        public DbSet<UiLedger> LedgerEntities { get; set; }
        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (_contextExtention != null)
            {
                // The base save is wrapped in a delegate because only this class can call
                // base.SaveChangesAsync; the extension may invoke it more than once per call.
                return await this._contextExtention.SaveChangesAsync( new Func<CancellationToken, Task<int>>( (ct) => {
                    return base.SaveChangesAsync(ct);
                }), cancellationToken);
            }
            else
            {
                return await base.SaveChangesAsync(cancellationToken);
            }
        }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            if (_contextExtention != null)
            {
                // The base method is passed as a callback so it runs after the ledger model has
                // been added.
                _contextExtention.OnModelCreating(modelBuilder, base.OnModelCreating);
            }
            else
            {
                LedgerModelBuilder.BuildLedgerModel(modelBuilder);
                base.OnModelCreating(modelBuilder);
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (_contextExtention != null)
            {
                _contextExtention.OnConfiguring(optionsBuilder, base.OnConfiguring);
            }
            else
            {
                base.OnConfiguring(optionsBuilder);
            }
        }
    }
}
