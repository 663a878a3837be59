/*
 * Tenancy name and optional tenant and organization unit ids for a robot login.
 */
namespace UiPath.Core.Model 
{
    public class RobotLoginContext
    {
        public string TenancyName { get; set; }
        public int? TenantId { get; set; }
        public long? OrganizationUnitId { get; set; }
    }
}
