using System;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.Events;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Common;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    /// <summary>
    /// The library's client secret check, with one more answer: when it fails for a known client
    /// whose secrets have all expired, the error says so (the expired-secret code), so the caller
    /// learns to renew the secret instead of retrying it.
    /// </summary>
    public class UiPathClientSecretValidator : IClientSecretValidator
    {
        private readonly ClientSecretValidator _inner;
        private readonly IClientStore _clients;
        private readonly SecretParser _parser;
        private readonly ILogger<UiPathClientSecretValidator> _logger;

        public UiPathClientSecretValidator(IClientStore clients, SecretParser parser, SecretValidator validator,
            IEventService events, ILogger<ClientSecretValidator> innerLogger, ILogger<UiPathClientSecretValidator> logger)
        {
            _inner = new ClientSecretValidator(clients, parser, validator, events, innerLogger);
            _clients = clients;
            _parser = parser;
            _logger = logger;
        }

        public async Task<ClientSecretValidationResult> ValidateAsync(HttpContext context)
        {
            var result = await _inner.ValidateAsync(context);
            if (!result.IsError)
            {
                return result;
            }

            var parsed = await _parser.ParseAsync(context);
            if (parsed?.Id == null)
            {
                return result;
            }

            var client = await _clients.FindEnabledClientByIdAsync(parsed.Id);
            var secrets = client?.ClientSecrets?.ToList();
            if (secrets != null && secrets.Count > 0 && secrets.All(s => s.Expiration.HasValue && s.Expiration.Value < DateTime.UtcNow))
            {
                _logger.LogWarning("All secrets of client {clientId} have expired.", parsed.Id);
                result.ErrorDescription = MultiTenantOpenIdConnectConstants.ClientSecretExpiredErrorCode + ": the client secret has expired.";
            }

            return result;
        }
    }
}
