/*
 * An API resource as read back from the identity server.
 */
namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public class ApiResource
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public bool Enabled { get; set; }
}
