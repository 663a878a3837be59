/*
 * Chooses whether refresh token lifetime slides or stays absolute.
 */
namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public enum TokenExpiration
{
    Sliding,
    Absolute
}
