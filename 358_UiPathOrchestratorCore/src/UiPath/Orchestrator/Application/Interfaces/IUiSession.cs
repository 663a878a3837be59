using Abp.Runtime.Session;
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// Similar to <see cref="IAbpSession"/>, but with a few changes suitable to extend it.
    /// </summary>
    public interface IUiSession : IAbpSession
    {
        /// <summary>
        /// Gets the currently selected folder id.
        /// </summary>
        long? OrganizationUnitId { get; }

        /// <summary>
        /// Gets the currently selected folders ids.
        /// </summary>
        IReadOnlyCollection<long> OrganizationUnitIds { get; }

        /// <summary>
        /// Gets the currently authenticated robot key.
        /// </summary>
        string RobotKey { get; }

        /// <summary>
        /// Gets the currently authenticated user key.
        /// </summary>
        string UserKey { get; }

        /// <summary>
        /// Gets the current account name.
        /// E.g. ldap.user@domain
        /// </summary>
        string AccountName { get; }

        /// <summary>
        /// Gets the current user, i.e. login name.
        /// E.g. domain\user
        /// </summary>
        string AccountId { get; }

        /// <summary>
        /// Name of the tenant the current session belongs to.
        /// </summary>
        string TenantName { get; }

        string TenantKey { get; }

        /// <summary>
        /// Makes the given folder the current one until the returned object is disposed.
        /// </summary>
        IDisposable UseOrganizationUnit(long organizationUnitId);

        /// <summary>
        /// Snapshot of the session state for the work now running.
        /// </summary>
        UiExecutionContext GetExecutionContext();
    }
}
