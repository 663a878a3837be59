/*
 * A placeholder type for calls whose response body is ignored.
 */
namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public class EmptyResponse
{
}
