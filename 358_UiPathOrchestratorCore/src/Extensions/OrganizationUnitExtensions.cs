using System;
using System.Collections.Generic;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Interfaces;

namespace UiPath.Orchestrator.Core.Extensions
{
    /// <summary>
    /// The folders (organization units) that the session or the unit of work works in.
    /// </summary>
    public static class OrganizationUnitExtensions
    {
        private const string OrganizationUnitIdsKey = "UiPath.OrganizationUnitIds";

        /// <summary>
        /// The session's selected folders; none for a session that has no folders.
        /// </summary>
        public static IReadOnlyCollection<long> GetOrganizationUnitIds(this IAbpSession session)
            => (session as IUiSession)?.OrganizationUnitIds ?? Array.Empty<long>();

        /// <summary>
        /// The folders set on the unit of work; none until one is set.
        /// </summary>
        public static IReadOnlyCollection<long> GetOrganizationUnitIds(this IActiveUnitOfWork unitOfWork)
            => unitOfWork.Items != null && unitOfWork.Items.TryGetValue(OrganizationUnitIdsKey, out var ids)
                ? (IReadOnlyCollection<long>)ids
                : Array.Empty<long>();

        /// <summary>
        /// Makes the folder the unit of work's one until the returned object is disposed (no
        /// folder for null); the earlier folders come back then.
        /// </summary>
        public static IDisposable SetOrganizationUnitId(this IActiveUnitOfWork unitOfWork, long? organizationUnitId)
        {
            unitOfWork.Items ??= new Dictionary<string, object>();
            unitOfWork.Items.TryGetValue(OrganizationUnitIdsKey, out var previous);
            unitOfWork.Items[OrganizationUnitIdsKey] = organizationUnitId.HasValue ? new[] { organizationUnitId.Value } : Array.Empty<long>();
            return new Abp.DisposeAction(() =>
            {
                if (previous == null)
                    unitOfWork.Items.Remove(OrganizationUnitIdsKey);
                else
                    unitOfWork.Items[OrganizationUnitIdsKey] = previous;
            });
        }
    }
}
