/*
 * Pushes a batch of key/value settings to the identity server, scoped by the tenant's and the
 * user's global ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.IdentityServer.Interfaces
{
    public interface IIdentityServerSettingClient
    {
        Task CreateOrUpdateIdentityServerSettingsAsync(IEnumerable<KeyValuePair<string, string>> settings, string tenantGlobalId, string userGlobalId);
    }
}
