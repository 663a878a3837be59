using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService
{
    /// <summary>
    /// The client of the solutions contract that a first-party service serves under its solutions
    /// route (the HTTP client's base address). Each member sends its path, query and body through
    /// GeneratedClientSupport; the routes follow the operation names.
    /// </summary>
    public class FirstPartyServiceClient : JsonFirstPartyServiceClientBase, IFirstPartyServiceClient
    {
        private readonly HttpClient _httpClient;

        public FirstPartyServiceClient(FirstPartyServiceClientConfig configuration, HttpClient httpClient, IJsonSerializer jsonSerializer)
            : base(configuration, jsonSerializer)
        {
            _httpClient = httpClient;
        }

        public virtual Task<FileResponse> GetMetadataAsync(CancellationToken cancellationToken = default) =>
            Send<FileResponse>("GET", "metadata", null, cancellationToken);

        public virtual Task HeadMetadataAsync(CancellationToken cancellationToken = default) =>
            Send<object>("HEAD", "metadata", null, cancellationToken);

        public virtual Task SetStateAsync(Guid? deploymentKey = default, string instanceId = null, Guid? rootFolderKey = default, string state = null, SetRuntimeDependenciesRequest request = null, CancellationToken cancellationToken = default) =>
            Send<object>("POST", Url("state", ("deploymentKey", deploymentKey), ("instanceId", instanceId), ("rootFolderKey", rootFolderKey), ("state", state)), request, cancellationToken);

        public virtual Task<SolutionResult> InstallAsync(Stream body = null, Guid? deploymentKey = default, string instanceId = null, SolutionDeploymentAction? action = default, Guid? rootFolderKey = default, CancellationToken cancellationToken = default) =>
            Send<SolutionResult>("POST", Url("install", ("deploymentKey", deploymentKey), ("instanceId", instanceId), ("action", action), ("rootFolderKey", rootFolderKey)), body, cancellationToken);

        public virtual Task<SolutionResult> UninstallAsync(ResourceIdentifiersOfUninstallResourceIdentifier resourceIdentifiers, Guid? deploymentKey = default, string instanceId = null, bool? rollback = default, SolutionDeploymentAction? action = default, Guid? rootFolderKey = default, CancellationToken cancellationToken = default) =>
            Send<SolutionResult>("POST", Url("uninstall", ("deploymentKey", deploymentKey), ("instanceId", instanceId), ("rollback", rollback), ("action", action), ("rootFolderKey", rootFolderKey)), resourceIdentifiers, cancellationToken);

        public virtual Task<SolutionResources> ExportAsync(ResourceIdentifiersOfExportResourceIdentifier exportResources, CancellationToken cancellationToken = default) =>
            Send<SolutionResources>("POST", "export", exportResources ?? throw new ArgumentNullException(nameof(exportResources)), cancellationToken);

        public virtual Task<IReadOnlyDictionary<string, string>> GetTranslationsAsync(string lang = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyDictionary<string, string>>("GET", Url("translations", ("lang", lang)), null, cancellationToken);

        public virtual Task<ActionValidationResult> ValidateAsync(Stream body = null, Guid? deploymentKey = default, Guid? rootFolderKey = default, string action = null, CancellationToken cancellationToken = default) =>
            Send<ActionValidationResult>("POST", Url("validate", ("deploymentKey", deploymentKey), ("rootFolderKey", rootFolderKey), ("action", action)), body, cancellationToken);

        public virtual Task<LookupResponse> LookupAsync(string kind = null, string type = null, QueryOptions? queryOptions = default, string search = null, string filter = null, int? skip = default, int? take = default, CancellationToken cancellationToken = default) =>
            Send<LookupResponse>("GET", Url("lookup", ("kind", kind), ("type", type), ("queryOptions", queryOptions), ("search", search), ("filter", filter), ("skip", skip), ("take", take)), null, cancellationToken);

        /// <summary>
        /// Every request names the contract version that the service's configuration gives.
        /// </summary>
        private Task<T> Send<T>(string method, string url, object body, CancellationToken cancellationToken) =>
            GeneratedClientSupport.SendAsync<T>(_httpClient, JsonSerializer, method, url, body, [("api-version", ApiVersion)], cancellationToken);

        private static string Url(string path, params (string, object)[] query) => GeneratedClientSupport.Url(path, query);
    }
}
