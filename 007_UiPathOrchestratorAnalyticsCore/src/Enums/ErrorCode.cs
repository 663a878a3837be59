namespace UiPath.Orchestrator.Analytics.Core.Enums
{
    /// <summary>
    /// Why a sign-in to the reporting server was refused.
    /// </summary>
    public enum ErrorCode
    {
        UserNotFound,
        UserIsHostUser,
        UserHasNoEmail,
        AdminEmailProhibited,
        NotAuthorized,
        TenantNotProvisioned,
    }
}
