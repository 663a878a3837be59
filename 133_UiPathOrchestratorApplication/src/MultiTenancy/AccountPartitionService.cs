/*
 * Returns the master partition key straight from the AccountID HTTP header through the injected
 * headers provider, with no fallback or validation, so an absent header yields whatever the
 * provider returns for it.
 */
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Web;

namespace UiPath.Orchestrator.Application.MultiTenancy
{
    /// <summary>
    /// Provide the current account ID through HTTP headers.
    /// </summary>
    public class AccountPartitionService : IPartitionService
    {
        private readonly IHttpHeadersProvider _headersProvider;

        public AccountPartitionService(IHttpHeadersProvider headersProvider)
        {
            _headersProvider = headersProvider;
        }

        public string GetMasterPartitionKey()
        {
            return _headersProvider.GetValue("AccountID");
        }
    }
}
