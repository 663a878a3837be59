/*
 * Entity Framework context for ledger entries that can hand its save, model-building and
 * configuration steps to an optional extension object. The extension constructors store the
 * provider and publisher ids on it and register this context with it. Each override then passes
 * the base implementation as a callback, so the extension decides when that runs. Without an
 * extension it acts as a plain DbContext that adds the ledger model itself.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Platform.Ledger.Core;
using UiPath.Platform.Ledger.Core.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Platform.Ledger.Common
{
    public class LedgerDBContext : DbContext, UiPath.Platform.Ledger.Interfaces.ILedgerDBContext
    {
        /// <summary>
        /// Stays null with the options-only constructor; every override checks it to choose the
        /// plain path.
        /// </summary>
        private readonly LedgerDBContextExtension _contextExtention = null;

        public LedgerDBContext(DbContextOptions options)
            : base(options)
        { }

        public LedgerDBContext(DbContextOptions options, LedgerDBContextExtension contextExtension, string providerId, string publisherId)
            : base(options)
        {
            _contextExtention = contextExtension;
            _contextExtention.ProviderId = providerId;
            _contextExtention.PublisherId = publisherId;
            _contextExtention.SetContext(this);
        }
        public LedgerDBContext(DbContextOptions options, LedgerDBContextExtension contextExtension, string providerId)
            : base(options)
        {
            _contextExtention = contextExtension;
            _contextExtention.ProviderId = providerId;
            // PublisherId is set to null explicitly rather than left at whatever value the
            // extension already holds.
            _contextExtention.PublisherId = null;
            _contextExtention.SetContext(this);
        }

        public DbSet<UiLedger> LedgerEntities { get; set; }

        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            if (_contextExtention is not null)
            {
                // The base save is passed as a delegate, so the extension controls whether and
                // when it runs.
                return await _contextExtention.SaveChangesAsync(base.SaveChangesAsync, cancellationToken);
            }
            else
            {
                return await base.SaveChangesAsync(cancellationToken);
            }
        }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            if (_contextExtention is not null)
            {
                _contextExtention.OnModelCreating(modelBuilder, base.OnModelCreating);
            }
            else
            {
                // With no extension, the ledger model is added here before the base method runs.
                LedgerModelBuilder.AddLedgerModel(modelBuilder);
                base.OnModelCreating(modelBuilder);
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (_contextExtention is not null)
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
