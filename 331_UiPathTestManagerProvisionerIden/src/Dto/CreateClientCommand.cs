/*
 * The body for a client create, with all client settings inherited.
 */
namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public class CreateClientCommand : BaseClientCommand
{
}
