/*
 * Holds the current user's login details and the optional tenant's.
 */
namespace UiPath.Orchestrator.Application.Sessions.Dto
{
    public class GetCurrentLoginInformationsOutput
    {
        public UserLoginInfoDto User { get; set; }

        public TenantLoginInfoDto Tenant { get; set; }
    }
}
