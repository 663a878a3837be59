/*
 * User roles and tenant id, with a check for the Administrator role.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorUserDto
    {
        public IEnumerable<string> RolesList { get; set; }

        public int TenantId { get; set; }

        public bool IsAdmin()
        {
            // Exact, case-sensitive match; throws ArgumentNullException when RolesList is null.
            return RolesList.ToList().IndexOf("Administrator") > -1;
        }
    }
}
