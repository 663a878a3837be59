/*
 * Update request for an external identity provider, adding the Id of the provider to change.
 */
using System.Runtime.Serialization;

namespace UiPath.IdentityServer.Web.Application.Commands.ExternalIdentityProvider
{
    public class UpdateExternalIdentityProviderCommand : BaseExternalIdentityProviderCommand
    {
        /// <summary>
        /// Serializers that honor data-contract attributes skip Id, so it is not read from or
        /// written to the body through them.
        /// </summary>
        [IgnoreDataMember]
        public int Id { get; set; }
    }
}
