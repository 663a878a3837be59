/*
 * The login request body. AccountService sets Tenant and PartitionName to the same value.
 */
namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public class LoginInput
{
    public string Tenant { get; set; }
    public string PartitionName { get; set; }
    public string UsernameOrEmail { get; set; }
    public string Password { get; set; }
    public bool RememberLogin { get; set; }
}
