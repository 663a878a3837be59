/*
 * Holds one deletion-order table's qualified name, whether it has a tenant id column, and
 * otherwise the foreign key to a table that has one.
 */
using UiPath.Orchestrator.Application.Dto.AdministrativeService;
using UiPath.Orchestrator.Application.Extensions;

namespace UiPath.Orchestrator.Application.Helpers
{
    public class TenantTableDeletionInfo
    {
        public string Name { get; set; }
        public bool HasTenantId { get; set; }
        public string TenantReferenceTable { get; set; }
        public string TenantReferenceFkColumn { get; set; }
        public string TenantReferencePkColumn { get; set; }
    }
}
