/*
 * Carries only the tenancy name chosen for a tenant login.
 */
namespace UiPath.Orchestrator.Models.Account
{
    public class LoginTenantViewModel
    {
        public string TenancyName { get; set; }
    }
}
