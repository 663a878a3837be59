using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// An organization with its address, global id and the external providers it offers.
    /// </summary>
    public class OrganizationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizationInfo"/> class.
        /// </summary>
        public OrganizationInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrganizationInfo"/> class.
        /// </summary>
        public OrganizationInfo(string name = default(string), string url = default(string), System.Guid? globalId = default(System.Guid?), string friendlyName = default(string), IList<ExternalIdentityProviderSmallDto> externalIdentityProviders = default(IList<ExternalIdentityProviderSmallDto>), bool? invitationAccepted = default(bool?))
        {
            Name = name;
            Url = url;
            GlobalId = globalId;
            FriendlyName = friendlyName;
            // Uses the small provider view, which carries the authority but not the secret.
            ExternalIdentityProviders = externalIdentityProviders;
            // Null means the invitation state was not sent, not that the invitation was declined.
            InvitationAccepted = invitationAccepted;
        }

        /// <summary>
        /// Gets or sets name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets url.
        /// </summary>
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
        /// <summary>
        /// Gets or sets globalId.
        /// </summary>
        [JsonProperty(PropertyName = "globalId")]
        public System.Guid? GlobalId { get; set; }
        /// <summary>
        /// Gets or sets friendlyName.
        /// </summary>
        [JsonProperty(PropertyName = "friendlyName")]
        public string FriendlyName { get; set; }
        /// <summary>
        /// Gets or sets externalIdentityProviders.
        /// </summary>
        [JsonProperty(PropertyName = "externalIdentityProviders")]
        public IList<ExternalIdentityProviderSmallDto> ExternalIdentityProviders { get; set; }
        /// <summary>
        /// Gets or sets invitationAccepted.
        /// </summary>
        [JsonProperty(PropertyName = "invitationAccepted")]
        public bool? InvitationAccepted { get; set; }
    }
}
