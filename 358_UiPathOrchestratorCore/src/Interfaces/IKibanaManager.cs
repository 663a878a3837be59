/*
 * Works with Kibana: it checks whether the integration is enabled, creates a space for a tenant
 * key, starts single sign-on for a user and tenant, decodes user data and checks redirect targets.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Core.Interfaces
{
    public interface IKibanaManager
    {
        Task<bool> KibanaIntegrationEnabledAsync();

        Task<string> CreateSpaceAsync(string tenantKey, Dictionary<string, object> spaceParameters);

        Task<Uri> InitiateSingleSignOnAsync(UiUser user, UiTenant tenant);

        Task<Dictionary<string, string>> DecodeUserDataAsync(string userData);

        bool ValidRedirect(string redirectTo);
    }
}
