/*
 * Marks which side of a tenant move something is on: Source or Target.
 */
namespace UiPath.Orchestrator.DataContracts
{
    public enum TenantMoveRole
    {
        Source, Target
    }
}
