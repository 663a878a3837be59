/*
 * Chooses whether a refresh token is reused or single-use.
 */
namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public enum TokenUsage
{
    ReUse,
    OneTime
}
