/*
 * Holds the fields shared by the create and update requests for an external identity provider: the
 * owning partition, display data, authentication scheme, client credentials, authority and logout
 * URLs, two flags and a free-form settings string. Only DisplayName and AuthenticationScheme carry
 * Required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Application.Commands.ExternalIdentityProvider
{
    public class BaseExternalIdentityProviderCommand
    {
        public Guid PartitionGlobalId { get; set; }

        [Required]
        public string DisplayName { get; set; }

        public string DisplayIcon { get; set; }

        [Required]
        public string AuthenticationScheme { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string Authority { get; set; }

        public string LogoutUrl { get; set; }

        public bool IsActive { get; set; }

        public bool IsExclusive { get; set; }

        public string Settings { get; set; }
    }
}
