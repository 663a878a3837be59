using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Abp.Configuration.Startup;
using Abp.MultiTenancy;
using Abp.Runtime;
using Abp.Runtime.Session;
using Microsoft.AspNetCore.Http;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.Core.UiPathSession
{
    /// <summary>
    /// The session of the current request, read from the caller's claims; the selected folder is
    /// the one a caller switched to, else the request's folder header.
    /// </summary>
    public class UiClaimsAbpSession : ClaimsAbpSession, IUiSession
    {
        public const string OrganizationUnitIdHeader = "X-UIPATH-OrganizationUnitId";
        public const string FolderPathHeader = "X-UIPATH-FolderPath";
        public const string RobotKeyClaimType = "ruid";
        public const string EmailClaimType = "email";

        private readonly AsyncLocal<long?> _selectedOrganizationUnit = new AsyncLocal<long?>();

        public UiClaimsAbpSession(
            IPrincipalAccessor principalAccessor,
            IMultiTenancyConfig multiTenancy,
            ITenantResolver tenantResolver,
            IAmbientScopeProvider<SessionOverride> sessionOverrideScopeProvider)
            : base(principalAccessor, multiTenancy, tenantResolver, sessionOverrideScopeProvider)
        {
        }

        /// <summary>
        /// Set by the container in a web host; without a request there is no folder header.
        /// </summary>
        public IHttpContextAccessor HttpContextAccessor { get; set; }

        /// <summary>
        /// Set by the container; names the session's tenant.
        /// </summary>
        public ITenantStore TenantStore { get; set; }

        public long? OrganizationUnitId => OrganizationUnitIds is { Count: 1 } ids ? ids.First() : null;

        public IReadOnlyCollection<long> OrganizationUnitIds
        {
            get
            {
                var selected = _selectedOrganizationUnit.Value;
                if (selected.HasValue)
                {
                    return new[] { selected.Value };
                }

                var header = HttpContextAccessor?.HttpContext?.Request.Headers[OrganizationUnitIdHeader].ToString();
                return (header ?? string.Empty)
                    .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(id => long.TryParse(id, out var folderId) ? folderId : (long?)null)
                    .Where(id => id.HasValue)
                    .Select(id => id.Value)
                    .ToList();
            }
        }

        public string RobotKey => Claim(RobotKeyClaimType);

        public string UserKey => RobotKey == null ? Claim(Web.TokenClaimsExtensions.SubjectClaim) : null;

        public string AccountName => Claim(EmailClaimType);

        public string AccountId => PrincipalAccessor.Principal?.Identity?.Name;

        public string TenantName => TenantId.HasValue ? TenantStore?.Find(TenantId.Value)?.TenancyName : null;

        public string TenantKey => Claim(Web.TokenClaimsExtensions.PartitionIdClaim);

        public IDisposable UseOrganizationUnit(long organizationUnitId)
        {
            var previous = _selectedOrganizationUnit.Value;
            _selectedOrganizationUnit.Value = organizationUnitId;
            return new Abp.DisposeAction(() => _selectedOrganizationUnit.Value = previous);
        }

        public UiExecutionContext GetExecutionContext() => new UiExecutionContext
        {
            FolderPath = HttpContextAccessor?.HttpContext?.Request.Headers[FolderPathHeader].FirstOrDefault(),
        };

        private string Claim(string type) => PrincipalAccessor.Principal?.Claims.FirstOrDefault(c => c.Type == type)?.Value;
    }
}
