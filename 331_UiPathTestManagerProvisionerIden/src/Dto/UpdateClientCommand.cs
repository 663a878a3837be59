/*
 * The body for a client update, sharing every setting with creation.
 */
namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public class UpdateClientCommand : BaseClientCommand
{
}
