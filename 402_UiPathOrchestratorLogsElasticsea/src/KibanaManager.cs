/*
 * Connects Orchestrator to Kibana: it creates per-tenant Kibana spaces, issues single sign-on
 * redirect URLs and decodes the protected user data that comes back. The constructor builds one
 * HttpClient aimed at the configured Kibana URL, with basic credentials and JSON headers.
 * CreateSpaceAsync, SpaceExistsAsync and the dashboard import all send their relative requests
 * through that client. InitiateSingleSignOnAsync serializes a UserInfo and protects it with the
 * application's encryption key identifier. DecodeUserDataAsync reverses that with the same
 * identifier and then checks the issue time. Space ids are always "ui-" plus the tenant key, so
 * creating, checking and signing in all address the same space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Configuration;
using Abp.Extensions;
using Abp.Timing;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Settings;
using UiPath.Orchestrator.Resources.Util;

namespace UiPath.Orchestrator.Logs.Elasticsearch
{
    /// <summary>
    /// Owns the HttpClient it creates, so Dispose releases it.
    /// </summary>
    public sealed class KibanaManager: IKibanaManager, IDisposable
    {
        private const string DefaultContentType = "application/json";
        private readonly HttpClient _httpClient;
        private readonly Uri _kibanaUri;
        private readonly IPermissionChecker _permissionChecker;
        private readonly IDataProtector _protector;
        private readonly ISettingManager _settingManager;
        private readonly IUiFeatureChecker _featureChecker;
        private readonly ISettingsProvider _settingsProvider;
        /// <summary>
        /// Read once at construction; later setting changes are not picked up by this instance.
        /// </summary>
        private readonly string _sharedIndexSetting;

        public KibanaManager(IOptions<ElasticLoggingSettings> elasticSettings, IPermissionChecker permissionChecker,
            IDataProtector protector, ISettingManager settingManager, IUiFeatureChecker featureChecker,
            ISettingsProvider settingsProvider)
        {
            _kibanaUri = elasticSettings.Value.KibanaUrl;
            _permissionChecker = permissionChecker;
            _protector = protector;
            _settingManager = settingManager;
            _featureChecker = featureChecker;
            _settingsProvider = settingsProvider;

            // The client exists only when a Kibana URL is configured; every HTTP helper depends on
            // that.
            if (_kibanaUri != null)
            {
                var handler = new HttpClientHandler();
                if (elasticSettings.Value.TrustAllCertificates)
                {
                    handler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => true;
                }

                _httpClient = new HttpClient(handler)
                {
                    BaseAddress = _kibanaUri
                };
            }

            var username = elasticSettings.Value.Username;
            var password = elasticSettings.Value.Password;

            if (_httpClient != null)
            {
                _httpClient.DefaultRequestHeaders.Authorization = new BasicAuthenticationHeaderValue(username, password);
                _httpClient.DefaultRequestHeaders.Accept.ParseAdd(DefaultContentType);
                // Kibana's API rejects non-GET requests that lack the kbn-xsrf header, so it is
                // set once for every request.
                _httpClient.DefaultRequestHeaders.Add("kbn-xsrf", bool.TrueString);
            }
            _sharedIndexSetting = settingsProvider.Get("Logs.Elasticsearch.SharedIndex");
        }

        public async Task<bool> KibanaIntegrationEnabledAsync()
        {
            // The feature flag is queried only when the setting is already on, which skips the
            // async lookup otherwise.
            var enabled = _settingsProvider.IsKibanaIntegrationEnabled();
            if (enabled)
            {
                enabled = await _featureChecker.IsEnabledAsync("Features.KibanaIntegration.Enabled");
            }

            return enabled;
        }

        public async Task<string> CreateSpaceAsync(string tenantKey, Dictionary<string, object> spaceParameters)
        {
            var spaceId = GetSpaceId(tenantKey);
            // Instead of throwing, a missing input returns its name: "name" when the tenant name
            // is absent and "_sharedIndexSetting" when no shared index is configured. A full
            // success returns null, from PopulateKibanaSpaceAsync.
            if (!spaceParameters.TryGetValue("name", out var tenantName))
            {
                return "name";
            }

            if (_sharedIndexSetting.IsNullOrEmpty())
            {
                return "_sharedIndexSetting";
            }

            // For tenant key "acme" the space id is "ui-acme". The listed Kibana applications are
            // disabled in the new space.
            List<ValueTuple<string, object>> values = new List<ValueTuple<string, object>>()
            {
                new ValueTuple<string, object>( "id", spaceId),
                new ValueTuple<string, object>( "name", tenantName),
                new ValueTuple<string, object>( "disabledFeatures", new[] { "dev_tools", "indexPatterns", "graph", "monitoring", "ml", "apm", "infrastructure", "logs", "siem", "uptime" })
            };
            
            // Initials, image URL and color are sent only when the caller supplied them.
            if (spaceParameters.TryGetValue("initials", out var initials))
            {
                values.Add(new ValueTuple<string, object>("initials", initials));
            }

            if (spaceParameters.TryGetValue("imageUrl", out var imageUrl))
            {
                values.Add(new ValueTuple<string, object>("imageUrl", imageUrl));
            }

            if (spaceParameters.TryGetValue("color", out var color))
            {
                values.Add(new ValueTuple<string, object>("color", color));
            }

            // The space must exist before its saved objects are imported, and a non-success
            // response throws before the import starts.
            await PostAsync("/api/spaces/space", values.ToArray());
            // The KibanaDashboards template is filled with the tenant key, the shared index and
            // the platform newline to produce the import payload.
            var savedObjectsContent = Translator.Translate("KibanaDashboards", tenantKey, _sharedIndexSetting, Environment.NewLine);
            return await PopulateKibanaSpaceAsync(spaceId, savedObjectsContent);
        }

        public async Task<Uri> InitiateSingleSignOnAsync(UiUser user, UiTenant tenant)
        {
            bool hasKibanaEditPermission = await _permissionChecker.IsGrantedAsync("KibanaDashboards.Edit");
            // The edit permission implies view, so a second permission query runs only for users
            // without edit.
            bool canSeeKibanaDashboard = hasKibanaEditPermission || await _permissionChecker.IsGrantedAsync("KibanaDashboards.View");
            var spaceId = GetSpaceId(tenant.Key);
            // Returns null when the user may not see dashboards or the tenant's space is missing.
            if (!canSeeKibanaDashboard || !await SpaceExistsAsync(spaceId))
            {
                return null;
            }

            var userInfo = new UserInfo(tenant.Key, $"u-{user.Key}", user.FullName, user.EmailAddress, hasKibanaEditPermission)
            {
                ElasticIndex = _sharedIndexSetting
            };

            var idpAuthority = _settingsProvider.GetUri("IDP.Authority");
            string basePath = _kibanaUri.AbsolutePath.TrimEnd('/');
            var identifier = await _settingManager.GetSettingValueForApplicationAsync("MultiTenancy.EncryptionKeyIdentifier");
            // The login hint is the JSON of UserInfo, protected with the application's encryption
            // key identifier; DecodeUserDataAsync must use the same identifier to read it.
            var loginHint = await _protector.ProtectAsync(JsonConvert.SerializeObject(userInfo), identifier);

            var uriBuilder = new UriBuilder(_kibanaUri)
            {
                Path = basePath + "/api/security/v1/oidc",
                Query = $"iss={System.Web.HttpUtility.UrlEncode(idpAuthority.OriginalString)}&login_hint={System.Web.HttpUtility.UrlEncode(loginHint)}"
            };
            return uriBuilder.Uri;
        }

        public async Task<Dictionary<string, string>> DecodeUserDataAsync(string userData)
        {
            try
            {
                var identifier = await _settingManager.GetSettingValueForApplicationAsync("MultiTenancy.EncryptionKeyIdentifier");
                var result = JsonConvert.DeserializeObject<UserInfo>(await _protector.UnprotectAsync(userData, identifier));
                // Iat holds Clock ticks, so a hint issued 30 seconds ago gives 30 s and passes.
                // One issued 2 minutes ago, or one dated in the future, fails.
                var elapsed = new TimeSpan(Clock.Now.Ticks - result.Iat);
                if (elapsed.TotalSeconds < 0 || elapsed.TotalSeconds > 90.00)
                {
                    throw new TimeoutException();
                }
                // The group takes the form "es|index|tenant|role", for example
                // "es|logs|acme|viewer".
                string group = "es|" + result.ElasticIndex + "|" + result.TenantKey + "|" + (result.IsDesigner ? "designer" : "viewer");
                var dict = new Dictionary<string, string>
                {
                    {"email", result.Email},
                    {"fullName", result.Name},
                    {"sub", result.Principal},
                    {"group", group}
                };
                return dict;
            }
            catch (Exception e)
            {
                // Every failure, including a decode error or an expired hint, surfaces as
                // UnauthorizedAccessException with the cause kept as the inner exception.
                throw new UnauthorizedAccessException(string.Empty, e);
            }
        }

        public bool ValidRedirect(string redirectTo)
        {
            return Uri.Compare(new Uri(redirectTo), _kibanaUri, UriComponents.SchemeAndServer, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }

        private static string GetSpaceId(string tenantKey)
        {
            return "ui-" + tenantKey;
        }

        internal class UserInfo
        {
            /// <summary>
            /// Needed by JsonConvert when DecodeUserDataAsync deserializes the payload.
            /// </summary>
            public UserInfo()
            {
            }

            public UserInfo(string tenantKey, string principal, string name, string email, bool isDesigner)
            {
                // The random generator is disposed as soon as both random values are drawn.
                using (var cryptoProvider = RandomNumberGenerator.Create())
                {
                    TenantKey = tenantKey;
                    Nonce = RandomText(cryptoProvider);
                    State = RandomText(cryptoProvider);
                    Principal = principal;
                    IsDesigner = isDesigner;
                    Name = name;
                    Email = email;
                    // The issue time in ticks is what DecodeUserDataAsync measures its 90-second
                    // window against.
                    Iat = Clock.Now.Ticks;
                }
            }

            public string Nonce { get; set; }
            public string Principal { get; set; }
            public string TenantKey { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public bool IsDesigner { get; set; }
            public string ElasticIndex { get; set; }
            public long Iat { get; set; }
            public string State { get; set; }

            private static string RandomText(RandomNumberGenerator cryptoProvider)
            {
                // 32 random bytes encode to a 44-character Base64 string.
                var randomNumber = new byte[32];
                cryptoProvider.GetBytes(randomNumber);
                return Convert.ToBase64String(randomNumber);
            }
        }
        
        private static async Task<object> ParseAsync(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            // With no target type, the JSON becomes a JObject, a JArray or a plain value.
            return JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
        }

        private async Task<bool> SpaceExistsAsync(string spaceId)
        {
            // Called with parsing off, Get returns true for any success status and null otherwise,
            // which becomes false here.
            return await Get("/api/spaces/space/" + spaceId, false) as bool? ?? false;
        }

        private async Task<string> PopulateKibanaSpaceAsync(string spaceId, string savedObjects)
        {
            using (var content = new StringContent(savedObjects))
            {
                // The import endpoint expects the NDJSON as a multipart file part named "file".
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "file", FileName = "dashboards.ndjson"
                };

                using (var request = new HttpRequestMessage
                {
                    Method = HttpMethod.Post,
                    RequestUri = new Uri($"/s/{spaceId}/api/saved_objects/_import?overwrite=true", UriKind.Relative),
                    Content = new MultipartFormDataContent { content }
                })
                using (var response = await _httpClient.SendAsync(request))
                {
                    // A failed import throws HttpRequestException; a successful one returns null,
                    // which CreateSpaceAsync passes on as its success result.
                    response.EnsureSuccessStatusCode();
                    return null;
                }
            }
        }

        private async Task<object> Get(string relativePath, bool parseResponse = true)
        {
            using (var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = new Uri(relativePath, UriKind.Relative)
            })
            using (var response = await _httpClient.SendAsync(request))
            {
                // A non-success status yields null, not an exception, so callers cannot tell a
                // missing resource from any other failure.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                if (parseResponse)
                {
                    return await ParseAsync(response);
                }

                return true;
            }
        }

        private async Task PostAsync(string relativePath, params  (string, object)[] values)
        {
            // The pairs become one JSON object, and a repeated key makes ToDictionary throw before
            // any request is sent.
            using (var content = new StringContent(JsonConvert.SerializeObject(values.ToDictionary(pair => pair.Item1, pair => pair.Item2)), Encoding.UTF8, DefaultContentType))
            using (var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(relativePath, UriKind.Relative),
                Content = content
            })
            using (var response = await _httpClient.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
                return;
            }
        }
    }
}
