using System;
using System.Linq;
using Abp.Domain.Uow;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class UnitOfWorkExtensions
    {
        /// <summary>The data filters that keep rows to the session's folders.</summary>
        public const string MustHaveOrganizationUnitFilter = "MustHaveOrganizationUnit";
        public const string MayHaveOrganizationUnitFilter = "MayHaveOrganizationUnit";

        /// <summary>
        /// Lets the unit of work see the rows of every folder until the result is disposed.
        /// </summary>
        public static IDisposable DisableOrganizationUnitFilters(this IActiveUnitOfWork unitOfWork)
        {
            return unitOfWork.DisableFilter(MustHaveOrganizationUnitFilter, MayHaveOrganizationUnitFilter);
        }

        /// <summary>
        /// The unit of work's folder (set by <see cref="OrganizationUnitExtensions.SetOrganizationUnitId"/>),
        /// or null when none is set.
        /// </summary>
        public static long? GetOrganizationUnitId(this IActiveUnitOfWork unitOfWork)
        {
            return unitOfWork.GetOrganizationUnitIds().Select(id => (long?)id).FirstOrDefault();
        }
    }
}
