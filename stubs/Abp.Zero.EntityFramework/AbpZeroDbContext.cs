// Stand-in for the module-zero library's EF6 integration (not served here): the context base with
// the sets of the user module's entities.
using System.Data.Common;
using System.Data.Entity;
using Abp.Application.Editions;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.EntityFramework;

namespace Abp.Zero.EntityFramework
{
    public abstract class AbpZeroDbContext<TTenant, TRole, TUser> : AbpDbContext
        where TTenant : class
        where TRole : class
        where TUser : class
    {
        protected AbpZeroDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        protected AbpZeroDbContext(DbConnection existingConnection, bool contextOwnsConnection)
            : base(existingConnection, contextOwnsConnection)
        {
        }

        public virtual DbSet<TTenant> Tenants { get; set; }

        public virtual DbSet<TRole> Roles { get; set; }

        public virtual DbSet<TUser> Users { get; set; }

        public virtual DbSet<UserRole> UserRoles { get; set; }

        public virtual DbSet<Edition> Editions { get; set; }

        public virtual DbSet<Setting> Settings { get; set; }
    }
}
