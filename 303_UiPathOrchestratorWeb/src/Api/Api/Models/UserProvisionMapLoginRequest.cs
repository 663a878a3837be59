/*
 * Request body naming a domain, an identifier and a target tenancy.
 */
namespace UiPath.Orchestrator.Web.Api.Api.Models
{
    public class UserProvisionMapLoginRequest
    {
        public string Domain { get; set; }

        public string Identifier { get; set; }

        public string TenancyName { get; set; }
    }
}
