/*
 * Declares the contract for a client of the identity server API. It holds a base address, separate
 * JSON serializer settings for writing and reading, credentials, and one operations group per
 * resource area. Callers reach each area, such as users, groups or tenants, through its property
 * rather than through methods on the client itself.
 */
namespace UiPath.IdentityServer.Client
{
    using Microsoft.Rest;
    using System;

    /// <summary>
    /// Extending IDisposable lets callers wrap the client in a using block.
    /// </summary>
    public interface IIdentityServerApi : IDisposable
    {
        /// <summary>
        /// Has a setter, so callers can change the address after obtaining the client.
        /// </summary>
        System.Uri BaseUri { get; set; }
        Newtonsoft.Json.JsonSerializerSettings SerializationSettings { get; }
        Newtonsoft.Json.JsonSerializerSettings DeserializationSettings { get; }
        /// <summary>
        /// ServiceClientCredentials is the Microsoft.Rest type that adds authentication to outgoing
        /// HTTP requests.
        /// </summary>
        ServiceClientCredentials Credentials { get; }
        /// <summary>
        /// Every property from here to the end is a get-only operations group.
        /// </summary>
        IAccount Account { get; }
        IAntiForgery AntiForgery { get; }
        IApiResourceOperations ApiResource { get; }
        IAuditQuery AuditQuery { get; }
        IAuthenticationInformation AuthenticationInformation { get; }
        IAuthenticationSetting AuthenticationSetting { get; }
        ICheckSession CheckSession { get; }
        ICisKmsConfig CisKmsConfig { get; }
        IClientOperations Client { get; }
        IClientSecret ClientSecret { get; }
        IClientTemplate ClientTemplate { get; }
        IDirectory Directory { get; }
        IDirectoryConnection DirectoryConnection { get; }
        IExternalApiResource ExternalApiResource { get; }
        IExternalClient ExternalClient { get; }
        IExternalIdentityProvider ExternalIdentityProvider { get; }
        IGroup Group { get; }
        IIdentityResourceOperations IdentityResource { get; }
        ILanguage Language { get; }
        IMessageTemplate MessageTemplate { get; }
        IOrganization Organization { get; }
        IPartition Partition { get; }
        IPartitionMove PartitionMove { get; }
        IReferenceToken ReferenceToken { get; }
        IRobotAccount RobotAccount { get; }
        IRobotProperties RobotProperties { get; }
        IRule Rule { get; }
        ISetting Setting { get; }
        ISigningCredential SigningCredential { get; }
        ITelemetry Telemetry { get; }
        ITenantOperations Tenant { get; }
        ITokenEndpoint TokenEndpoint { get; }
        IUser User { get; }
        IUserInvite UserInvite { get; }
        IUserLoginAttempt UserLoginAttempt { get; }
        IUserOrgs UserOrgs { get; }
        IUserPartition UserPartition { get; }
    }
}
