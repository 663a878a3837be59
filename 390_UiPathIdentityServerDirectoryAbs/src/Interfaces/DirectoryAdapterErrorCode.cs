/*
 * Lists the failure reasons a directory adapter reports through DirectoryAdapterException. They
 * cover configuration, credentials, search, resolving an entity by id or name, and group lookups.
 */
namespace UiPath.IdentityServer.Directory.Abstractions.Interfaces
{
    public enum DirectoryAdapterErrorCode
    {
        /// <summary>
        /// None is explicitly zero and each later member takes the next number in order, so
        /// inserting a member mid-list shifts the numeric value of every member after it.
        /// </summary>
        None = 0,
        AdapterConfigurationNull,
        CredentialsInvalid,
        DuplicateGroupName,
        DuplicateUsername,
        EmptyResult,
        Forbidden,
        GenericError,
        GroupAttributesMissing,
        InvalidAdDomainEnvVaraible,
        InvalidConfiguration,
        InvalidFormat,
        InvalidPageSize,
        InvalidParameters,
        InvalidScimEndpoint,
        LdapAdAdapterEventCanceled,
        LdapConnectionCreationFailed,
        MissingId,
        MissingName,
        MissingScimAuthSettings,
        MissingScimEndpoint,
        MissingUsersFilter,
        MultipleMatchesError,
        NoValidDomainCNIsFound,
        NotFound,
        ReadProviderError,
        ResolveByNameNotPlatformFriendlyName,
        ResolveEntityTypeNotSupported,
        ResolveGroupEntityNotFound,
        ResolveUserEntityNotFound,
        RetrieveGroupError,
        RetrieveUserError,
        SearchError,
        SearchTermNull,
        SeveralGroupsForName,
        UnknownEntity,
        UserManagerNotInitialized
    }
}
