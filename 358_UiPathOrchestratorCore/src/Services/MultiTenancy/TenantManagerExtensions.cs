/*
 * Supplies a single database switcher that, when invoked, sets the current unit of work's tenant
 * id to null. With no current unit of work, the switcher returns null instead of a disposable. The
 * returned task is already complete.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Domain.Uow;

namespace UiPath.Orchestrator.Core.Services.MultiTenancy
{
    public static class TenantManagerExtensions
    {
        public static Task<IEnumerable<Func<IDisposable>>> GetDbSwitchers(this ITenantManager tenantManager, IUnitOfWorkManager uowManager)
        {
            Func<IDisposable> hostDbSwitcher = () => uowManager.Current?.SetTenantId(default(int?));
            return Task.FromResult<IEnumerable<Func<IDisposable>>>(new[] { hostDbSwitcher });
        }
    }
}
