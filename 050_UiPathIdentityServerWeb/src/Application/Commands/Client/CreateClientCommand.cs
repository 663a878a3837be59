/*
 * Client creation command that adds nothing to the shared base fields.
 */
namespace UiPath.IdentityServer.Web.Application.Commands.Client
{
    public class CreateClientCommand : BaseClientCommand
    {
    }
}
