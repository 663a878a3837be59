/*
 * Reaches the organization-unit scope of a unit of work, but only when that unit of work
 * implements IUiUnitOfWork.
 */
using System;
using Abp.Domain.Uow;
using UiPath.Core.Interfaces;

namespace UiPath.Core.Extensions
{
    public static class UnitOfWorkExtensions
    {
        public static IDisposable SetOrganizationUnitId(this IActiveUnitOfWork unitOfWork, long? organizationUnitId)
        {
            // For any other unit-of-work type this yields null. A using block accepts a null
            // disposable, so such callers still work.
            return (unitOfWork as IUiUnitOfWork)?.SetOrganizationUnitId(organizationUnitId);
        }

        public static long? GetOrganizationUnitId(this IActiveUnitOfWork unitOfWork)
        {
            return (unitOfWork as IUiUnitOfWork)?.GetOrganizationUnitId();
        }

    }
}
