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

        // The names the web controllers read for the same codes.
        UserNotInDb = UserNotFound,
        HostUserLogin = UserIsHostUser,
        UserWithoutEmail = UserHasNoEmail,
        UserWithoutInsightPermissions = NotAuthorized,
    }
}
