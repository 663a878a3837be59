/*
 * Implements IKibanaManager as a disabled integration: it reports the integration off, yields null
 * for the sign-on URI and for decoded user data, rejects every redirect, and throws on space
 * creation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Application.Services.Logs
{
    public sealed class NullKibanaManager : IKibanaManager
    {
        public Task<bool> KibanaIntegrationEnabledAsync()
        {
            return Task.FromResult(false);
        }

        public Task<Uri> InitiateSingleSignOnAsync(UiUser user, UiTenant tenant)
        {
            return Task.FromResult<Uri>(null);
        }

        public Task<Dictionary<string, string>> DecodeUserDataAsync(string userData)
        {
            return Task.FromResult<Dictionary<string, string>>(null);
        }

        public bool ValidRedirect(string redirectTo)
        {
            // Every input is rejected, null included.
            return false;
        }

        /// <summary>
        /// Unlike the other members, this one fails instead of returning an empty result.
        /// </summary>
        public Task<string> CreateSpaceAsync(string tenantKey, Dictionary<string, object> spaceParameters)
        {
            throw new NotImplementedException();
        }
    }
}
