using System;
using Abp;
using Abp.Domain.Uow;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class UnitOfWorkExtensions
    {
        /// <summary>The data filters that keep rows to the session's folders.</summary>
        public const string MustHaveOrganizationUnitFilter = "MustHaveOrganizationUnit";
        public const string MayHaveOrganizationUnitFilter = "MayHaveOrganizationUnit";

        private const string OrganizationUnitIdItem = "OrganizationUnitId";

        /// <summary>
        /// Lets the unit of work see the rows of every folder until the result is disposed.
        /// </summary>
        public static IDisposable DisableOrganizationUnitFilters(this IActiveUnitOfWork unitOfWork)
        {
            return unitOfWork.DisableFilter(MustHaveOrganizationUnitFilter, MayHaveOrganizationUnitFilter);
        }

        /// <summary>
        /// Makes the given folder the unit of work's folder until the result is disposed, which
        /// brings the previous one back.
        /// </summary>
        public static IDisposable SetOrganizationUnitId(this IActiveUnitOfWork unitOfWork, long? organizationUnitId)
        {
            var previous = unitOfWork.GetOrganizationUnitId();
            unitOfWork.Items[OrganizationUnitIdItem] = organizationUnitId;
            return new DisposeAction(() => unitOfWork.Items[OrganizationUnitIdItem] = previous);
        }

        public static long? GetOrganizationUnitId(this IActiveUnitOfWork unitOfWork)
        {
            return unitOfWork.Items.TryGetValue(OrganizationUnitIdItem, out var organizationUnitId) ? (long?)organizationUnitId : null;
        }
    }
}
