using NuGet.Configuration;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using UiPath.Studio.App.PackageExplorer;
using UiPath.Studio.Contracts;

namespace UiPath.PackageExplorer.Core.Services
{
    public static class FeedHelper
    {
        /// <summary>
        /// The index file that a static feed keeps beside its service index.
        /// </summary>
        private const string StaticFeedIndexFile = "sleet.packageindex.json";

        /// <summary>
        /// A package source with the feed's user name and password, when it has them.
        /// </summary>
        public static PackageSource GetPackageSource(string source, ICredential credential = null)
        {
            var packageSource = new PackageSource(source);
            if (credential is BasicAuthCredential basicAuthCredential)
            {
                // Kept as plain text in memory only: the source is not saved.
                packageSource.Credentials = PackageSourceCredential.FromUserInput(source, basicAuthCredential.UserName,
                    basicAuthCredential.Password, storePasswordInClearText: true, validAuthenticationTypesText: null);
            }

            return packageSource;
        }

        public static SourceRepository GetSourceRepository(string source, ICredential credential = null)
        {
            return Repository.Factory.GetCoreV3(GetPackageSource(source, credential));
        }

        /// <summary>
        /// The form in which sources are compared: trimmed, without a trailing separator, lower case.
        /// </summary>
        public static string FormatSource(string source)
        {
            return source?.Trim().TrimEnd('/', '\\').ToLowerInvariant();
        }

        /// <summary>
        /// A static feed serves its package index file next to the source's service index.
        /// </summary>
        public static async Task<bool> IsStaticFeedAsync(string source, ICredential credential)
        {
            var httpHandler = await GetSourceRepository(source, credential).GetResourceAsync<HttpHandlerResource>();
            using var client = new HttpClient(httpHandler.MessageHandler, false);
            using var request = new HttpRequestMessage(HttpMethod.Head, new Uri(new Uri(source), StaticFeedIndexFile));
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);

            return response.IsSuccessStatusCode;
        }
    }
}
