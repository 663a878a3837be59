using System;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Users.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    /// <summary>
    /// A user in a webhook payload (a queue item's reviewer).
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public sealed class WebhookSimpleUserDto
    {
        private readonly UserDto _wrapped;

        public WebhookSimpleUserDto(UserDto wrapped)
        {
            _wrapped = wrapped ?? throw new ArgumentNullException(nameof(wrapped));
        }

        public long Id => _wrapped.Id;
        public string UserName => _wrapped.UserName;
        public string Domain => _wrapped.Domain;
        public string FullName => _wrapped.FullName;
        public string EmailAddress => _wrapped.EmailAddress;
    }
}
