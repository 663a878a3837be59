/*
 * Obtains and caches OAuth tokens for a qTest server, keeping them as SecureString.
 * SetClientConfiguration must run first: it stores the settings, starts password decryption and
 * seeds tokens from the configuration. GetToken returns the cached access token; otherwise
 * RefreshToken tries the refresh grant and, if that yields no access token, SignIn uses the
 * password grant. Both grants go through GetAuth, which replaces the shared Token under
 * _tokenSyncObject and stores empty strings on a failed response, so the length checks route
 * callers to the next fallback.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;


using UiPath.TestManagementHub.Common.Security.DataProtection;

namespace UiPath.TestManagementHub.Qtest.Api.Impl
{
    public class QtestAuthHandler : IQtestAuthHandler
    {
        private QtestConfiguration _configuration;
        private readonly IHttpClientFactory _clientFactory;
        private readonly IDataProtectionService _dataProtectionService;
        /// <summary>
        /// Guards reads and replacements of Token so a reader sees one whole TokenData; the network
        /// request itself runs outside this lock.
        /// </summary>
        private readonly object _tokenSyncObject = new object();

        public QtestAuthHandler(IHttpClientFactory clientFactory, IDataProtectionService dataProtectionService)
        {
            _clientFactory = clientFactory;
            _dataProtectionService = dataProtectionService;
        }

        public void SetClientConfiguration(QtestConfiguration config)
        {
            _configuration = config;
            // Starts decryption only when no task exists yet, so a reused configuration keeps its
            // first task; SignIn awaits it later instead of blocking here.
            _configuration.PasswordTask ??= _dataProtectionService.UnprotectAsync(config.EncryptedPassword);
            // Seeding from the configuration lets a stored access token be used without any
            // request to the server.
            Token = new TokenData { Accesstoken = config?.AccessToken.ToSecureString(), RefreshToken = config?.RefreshToken.ToSecureString() };
        }

        public string Domain => _configuration.ServerUrl;

        public async Task<SecureString> GetRefreshToken()
        {
            // A non-empty cached refresh token is returned directly; an empty or missing one
            // triggers a full password sign-in.
            if (Token?.RefreshToken != null && Token.RefreshToken.Length > 0)
                return Token.RefreshToken;

            await SignIn();
            return Token.RefreshToken;
        }

        public async Task<SecureString> GetToken()
        {
            lock (_tokenSyncObject)
            {
                if (Token?.Accesstoken != null && Token.Accesstoken.Length > 0)
                    return Token.Accesstoken;
            }

            // Awaited outside the lock, because C# does not allow await inside a lock block.
            return await RefreshToken();
        }

        public async Task<SecureString> RefreshToken()
        {
            if (Token?.RefreshToken != null && Token.RefreshToken.Length > 0)
            {
                var dict = new Dictionary<string, string>
                {
                    { "grant_type", "refresh" },
                    { "refresh_token", Token.RefreshToken.SecureStringToString() }
                };
                // GetAuth overwrites Token, and a rejected refresh leaves both tokens empty, so
                // the check below fails and SignIn runs.
                await GetAuth(new FormUrlEncodedContent(dict));
            }

            if (Token?.Accesstoken != null && Token.Accesstoken.Length > 0)
                return Token.Accesstoken;

            return await SignIn();
        }

        public async Task<SecureString> SignIn()
        {
            var dict = new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", _configuration.Username },
                { "password", await _configuration.PasswordTask }
            };
            await GetAuth(new FormUrlEncodedContent(dict));

            return Token.Accesstoken;
        }

        private async Task GetAuth(FormUrlEncodedContent httpContent)
        {
            var client = _clientFactory.CreateClient();
            using (httpContent)
            {
                // Basic credentials are the username plus a colon and no secret, e.g. user becomes
                // user: and is sent as dXNlcjo=.
                var authenticationBytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(_configuration.Username + ":");
                var encoded = Convert.ToBase64String(authenticationBytes);

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encoded);

                // LoginApi is appended to ServerUrl by plain string concatenation.
                using (HttpResponseMessage response = await client.PostAsync(Domain + QtestApiEndpoints.LoginApi, httpContent))
                {
                    string resultJSON = response.Content.ReadAsStringAsync().Result;
                    lock (_tokenSyncObject)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            TokenResultDto result = JsonConvert.DeserializeObject<TokenResultDto>(resultJSON);
                            Token = new TokenData
                            {
                                Accesstoken = result.AccessToken.ToSecureString(),
                                RefreshToken = result.RefreshToken.ToSecureString()
                            };
                        }
                        else
                        {
                            // A failed response stores empty tokens instead of throwing, so every
                            // getter's length check treats them as absent.
                            Token = new TokenData
                            {
                                Accesstoken = "".ToSecureString(),
                                RefreshToken = "".ToSecureString(),
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by all methods; in this class it is replaced as a whole, never changed property
        /// by property.
        /// </summary>
        protected TokenData Token { get; set; }

        protected class TokenData
        {
            public SecureString Accesstoken { get; set; }

            public SecureString RefreshToken { get; set; }

            public DateTime AccessTokenExpiration { get; set; }
        }

        protected class TokenResultDto
        {
            /// <summary>
            /// Maps the JSON names of the token response onto these properties.
            /// </summary>
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }

            [JsonProperty("refresh_token")]
            public string RefreshToken { get; set; }
        }
    }
}
