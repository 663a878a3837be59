/*
 * Reports who is calling: the current tenant's key and name, the session's account name and the
 * current user, each read from members of the application service base class.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Application;

namespace UiPath.Orchestrator.AiFabric.Services
{
    public class AiFabricService : UiPathAppServiceBase, IAiFabricService
    {
        public async Task<string> GetTenantKeyAsync()
        {
            // ToString turns the tenant Key into text for callers.
            return (await GetCurrentTenantAsync()).Key.ToString();
        }

        public async Task<string> GetTenantNameAsync()
        {
            return (await GetCurrentTenantAsync()).Name;
        }

        public string GetAccountName()
        {
            return Session.AccountName;
        }

        public async Task<UiUser> GetUserAsync() => await GetCurrentUserAsync();
        }
}
