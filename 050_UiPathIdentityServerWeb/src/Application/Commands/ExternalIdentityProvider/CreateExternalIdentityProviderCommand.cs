/*
 * Create request for an external identity provider; it adds nothing to the shared base fields.
 */
namespace UiPath.IdentityServer.Web.Application.Commands.ExternalIdentityProvider
{
    public class CreateExternalIdentityProviderCommand : BaseExternalIdentityProviderCommand
    {
    }
}
