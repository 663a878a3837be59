namespace UiPath.Orchestrator.Resources.Enums
{
    /// <summary>
    /// Error codes that the server's exceptions carry to clients. The numbers of the codes are not
    /// in the sources; only the codes used here are listed.
    /// </summary>
    public enum ErrorCode
    {
        OperationFailed,
        ResourceNotFound,
        TaskAssigneeNotPermitted,
        TaskAssignerNotPermitted,
        DuplicateTaskAssignment,
        TaskNotAlreadyAssigned,
        TaskAlreadyCompletedBySameUser,
        TaskAlreadyCompletedByAnotherUser,
        TaskAlreadyAssignedToSameUser,
        TaskAlreadyAssignedToAnotherUser,
        InvalidArgument,
        MissingArgumentFormat,
        AD_UnknownUser,
        InvalidExpression,
        NotFoundError,
        NotFound,
        Disabled,
        InvalidDataRequest,
        Identity_DefaultError,
        DuplicateResourceKey,
        DuplicateReference,
        SettingDefinitionDoesNotExist,
        OrganizationUnitRequired,
        SingleOrganizationUnitOnSessionPermitted,
        Unknown,
        AnalyticsNotAuthorized,
        AnalyticsTenantNotProvisioned,
        AnalyticsUserIsHostUser,
        AnalyticsUserHasNoEmail,
        AnalyticsUserWithoutInsightsPermissions,
        AnalyticsAdminEmailProhibited,
        BadRequest,
        ValidationError,
        UnableToExtractValuesFromJson,
        UnableToValidateArguments,
        UnableToExtractDefinitionsFromJson,
        PackageMetadaExtractError,
        PackageArgumentsAlreadyExists,
        UniqueIdOfEntryPointAlreadyUsed,
        ProjectTypeCannotBeChanged,
        PackageNotFound,
        NotSupportedByExternalFeed,
        FeedNotFound,
    }
}
