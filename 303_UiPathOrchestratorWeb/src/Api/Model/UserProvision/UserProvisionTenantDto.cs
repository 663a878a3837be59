/*
 * Tenant row returned by the tenant listing endpoint, copied field by field from the mapper.
 */
namespace UiPath.Orchestrator.Web.Api.Model.UserProvision
{
    public class UserProvisionTenantDto
    {
        public string Name { get; set; }
        public string Key { get; set; }

        public string DisplayName { get; set; }

        public bool IsActive { get; set; }
    }
}
