/*
 * Unit of work with an optional organization unit id, set through a returned disposable.
 */
using System;
using Abp.Domain.Uow;

namespace UiPath.Core.Interfaces
{
    public interface IUiUnitOfWork : IUnitOfWork
    {
        IDisposable SetOrganizationUnitId(long? organizationUnitId);

        long? GetOrganizationUnitId();
    }
}
