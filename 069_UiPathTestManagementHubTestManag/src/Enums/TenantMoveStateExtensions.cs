/*
 * Tells whether a tenant move has reached an end state.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
public static class TenantMoveStateExtensions
{
    /// <summary>
    /// True only for Cancelled, Failed or Succeeded; any other state returns false.
    /// </summary>
    public static bool IsEndState(this TenantMoveState state) => state == TenantMoveState.Cancelled || state == TenantMoveState.Failed || state == TenantMoveState.Succeeded;
}
