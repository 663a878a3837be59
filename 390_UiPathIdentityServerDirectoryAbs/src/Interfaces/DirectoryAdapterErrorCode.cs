namespace UiPath.IdentityServer.Directory.Abstractions.Interfaces
{
    /// <summary>
    /// Codes carried by DirectoryAdapterException; None is zero, the enum default.
    /// </summary>
    public enum DirectoryAdapterErrorCode
    {
        None = 0,
        InvalidParameters,
        InvalidFormat,
        InvalidConfiguration,
        UnknownEntity,
        NotFound,
        SearchError,
        RetrieveUserError,
        RetrieveGroupError,
        MultipleMatchesError,
        DuplicateUsername,
        DuplicateGroupName,
        SeveralGroupsForName,
        GroupAttributesMissing,
        MissingId,
        MissingName,
        MissingUsersFilter,
        MissingScimEndpoint,
        InvalidScimEndpoint,
        MissingScimAuthSettings
    }
}
