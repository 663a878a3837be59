/*
 * Holds the connection settings for one Orchestrator session and fetches server facts from them
 * only when first needed: the API version, the target folder and whether it is tenant, modern or
 * classic, and the folder's package feed. Each getter fetches only while its cached field is
 * empty, using one shared HttpClient that is built from Options on first use. SetOptions must run
 * before anything else, because every fetch and client build reads Options. The public AccessToken
 * builder is handed to that client's factory, so callers and the client work on the same token
 * text.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UiPath.CommandLine.Core.Arguments;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Clients
{
    public class OrchestratorConnectionData : IOrchestratorConnectionData
    {
        private long? _folderId;
        private OrchestratorDestination? _destinationType;
        private HttpClient _httpClient;
        private Guid? _feedId;
        private string _apiVersion;

        public BaseAuthenticatedOptions Options { get; private set; }

        /// <summary>
        /// Caches only a version header value at or below 18.0. For example, "18.0" is kept, while
        /// "19.0" leaves the field null, so the next call asks the server again.
        /// </summary>
        public async Task<string> ApiVersion()
        {
            if (_apiVersion is null) {
                await FetchApiVersion();
            }

            return _apiVersion;
        }

        public async Task<Guid?> FeedId()
        {
            if (!_feedId.HasValue)
                await FetchFeedId();

            return _feedId;
        }

        /// <summary>
        /// For a tenant destination the folder id stays null, so later calls run the metadata check
        /// again; that check returns before any request when OrganizationUnit is empty.
        /// </summary>
        public async Task<long?> FolderId()
        {
            if (!_folderId.HasValue)
                await FetchDestinationMetadata();
            return _folderId;
        }

        /// <summary>
        /// Reading Value does not throw here, because FetchDestinationMetadata sets
        /// _destinationType on every path that returns normally.
        /// </summary>
        public async Task<OrchestratorDestination> DestinationType()
        {
            if (!_destinationType.HasValue)
                await FetchDestinationMetadata();

            return _destinationType.Value;
        }

        public StringBuilder AccessToken { get; } = new StringBuilder();

        /// <summary>
        /// Builds a new client on each read with its own empty token builder, so its token never
        /// reaches AccessToken, and nothing here keeps or disposes it.
        /// </summary>
        public HttpClient SingleUseHttpClient
        {
            get
            {
                var authenticationHeaderValue = new StringBuilder();
                var factory = new OrchestratorHttpClientFactory(Options);
                return factory.BuildHttpClient(authenticationHeaderValue);
            }
        }

        public HttpClient TestSetRequiredPropertiesWorkaroundHttpClient
        {
            get
            {
                var authenticationHeaderValue = new StringBuilder();
                var factory = new OrchestratorHttpClientFactory(Options);
                return factory.BuildHttpClient(authenticationHeaderValue, true);
            }
        }

        /// <summary>
        /// Built once and reused afterwards. Returns null while Options has no OrchestratorUrl, and
        /// the fetch methods pass that result straight to their clients.
        /// </summary>
        public HttpClient HttpClient()
        {
            if (_httpClient == null && Options.OrchestratorUrl != null)
                CreateHttpClient();
            return _httpClient;
        }

        /// <summary>
        /// Options of any other type are ignored, and the earlier Options stay in place.
        /// </summary>
        public void SetOptions(IOptions options)
        {
            if (options is not BaseAuthenticatedOptions authOptions) {
                return;
            }

            Options = authOptions;
        }

        private async Task FetchDestinationMetadata()
        {
            // An empty organization unit means the tenant is the destination, so no folder lookup
            // is made.
            if (string.IsNullOrEmpty(Options.OrganizationUnit))
            {
                _destinationType = OrchestratorDestination.Tenant;
                return;
            }

            var foldersClient = new FoldersClient(new NSwagClientConfig(), HttpClient());
            // Single quotes are doubled after URL encoding so they can sit inside the OData string
            // literal; for example, A's becomes A''s.
            var ouNameEncoded = System.Web.HttpUtility.UrlEncode(Options.OrganizationUnit)?.Replace("'", "''");
            var filter = $"FullyQualifiedName eq '{ouNameEncoded}'";
            // Takes the first folder that matches the filter; indexing throws if none does.
            var ou = (await foldersClient.GetAsync(filter: filter)).Body.Value[0];

            _folderId = ou.Id.Value;
            _destinationType = ou.ProvisionType.GetValueOrDefault() == RobotProvisionType.Automatic ? OrchestratorDestination.ModernFolder : OrchestratorDestination.ClassicFolder;
        }

        private async Task FetchFeedId()
        {
            var packageFeedsClient = new PackageFeedsClient(new NSwagClientConfig(), HttpClient());
            // Tenant destinations leave the feed id null.
            if (_destinationType != OrchestratorDestination.Tenant)
                _feedId = (await packageFeedsClient.GetFolderFeedAsync(await FolderId())).Body;
            
        }

        private async Task FetchApiVersion()
        {
            var response = await new SettingsClient(new NSwagClientConfig(), HttpClient()).GetAuthenticationSettingsAsync();
            // TryGetValues leaves versions null when the header is absent, and the ?. below
            // carries that null through.
            response.Response.Headers.TryGetValues("api-supported-versions", out var versions);
            
            var apiVersion = versions?.FirstOrDefault();
            Version.TryParse(apiVersion, out var parsed);
            
            if (parsed <= Version.Parse("18.0")) {
                _apiVersion = apiVersion;
            }
        }

        private void CreateHttpClient()
        {
            var factory = new OrchestratorHttpClientFactory(Options);
            // Passing AccessToken rather than a new builder ties this long-lived client to the
            // token text that the property exposes.
            var client = factory.BuildHttpClient(AccessToken);

            _httpClient = client;
        }
    }
}
