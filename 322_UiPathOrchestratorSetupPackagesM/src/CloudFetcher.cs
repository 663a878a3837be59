/*
 * Lists NuGet packages from an HTTP file-listing service and exposes them as migration items whose
 * content is downloaded only when asked for. FetchAsync gets the feed's root URI from
 * GetPackagesUri and walks two levels of directories below it with ReadUriAsync, which turns each
 * JSON listing into ItemInfo records. It keeps the .nupkg files created at or after the timestamp.
 * Each kept record is wrapped in an Item that holds this fetcher, so GetStreamAsync reuses the
 * same HttpClient, whose Authorization header the constructor has already set. Listing requests
 * run one after another, never in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    public sealed class CloudFetcher : IMigrationFetcher
    {
        public class Options
        {
            public Options(string librariesAddress, string processesAddress, string username, string password)
            {
                LibrariesUri = new Uri(librariesAddress.EndsWith("/", StringComparison.Ordinal) ? librariesAddress : librariesAddress + "/");
                ProcessesUri = new Uri(processesAddress.EndsWith("/", StringComparison.Ordinal) ? processesAddress : processesAddress + "/");
                Username = username;
                Password = password;
            }

            public Uri LibrariesUri { get; }
            public Uri ProcessesUri { get; }
            public string Username { get; }
            public string Password { get; }
        }

        /// <summary>
        /// One entry of a folder listing, mapped by Json.NET from the lowercase JSON keys; the kind
        /// of entry is decided only from its MIME type.
        /// </summary>
        private class ItemInfo
        {
            [JsonProperty(PropertyName = "name")]
            public string       Name     { get; set; }
            [JsonProperty(PropertyName = "size")]
            public long         Size     { get; set; }
            [JsonProperty(PropertyName = "mtime")]
            public DateTime     Modified { get; set; }
            [JsonProperty(PropertyName = "crtime")]
            public DateTime     Created  { get; set; }
            [JsonProperty(PropertyName = "mime")]
            public string       Mime     { get; set; }
            [JsonProperty(PropertyName = "href")]
            public Uri          Href     { get; set; }
            [JsonProperty(PropertyName = "path")]
            public string       Path     { get; set; }
            public bool IsDirectory() => Mime.Equals("inode/directory", StringComparison.OrdinalIgnoreCase);
            public bool IsFile()      => Mime.Equals("application/octet-stream", StringComparison.OrdinalIgnoreCase);
            public bool IsNupkg()     => IsFile() && Name.EndsWith(".nupkg", StringComparison.OrdinalIgnoreCase);
        }

        private class Item : MigrationItem
        {
            /// <summary>
            /// 10 * 1024 * 1024 = 10,485,760 bytes; packages whose listed size is below this are
            /// buffered in memory, all others in a temporary file.
            /// </summary>
            public const int LargeFileThreshold = 10 * 1024 * 1024;
            public const int TempFileBuffer     = 4096;

            private readonly CloudFetcher _fetcher;

            public Item(CloudFetcher fetcher, Tenant tenant, string feedName, ItemInfo itemInfo) : base(tenant, feedName)
            {
                _fetcher = fetcher;

                ItemInfo = itemInfo;
            }

            public ItemInfo ItemInfo { get; }

            public override string Name => ItemInfo.Name;

            public override string Path => ItemInfo.Path;

            public override DateTime Created => ItemInfo.Created;

            public override long Size => ItemInfo.Size;

            public override async Task<Stream> GetStreamAsync(CancellationToken token)
            {
                Stream stream;

                // The choice rests on the size reported by the listing, not on the bytes actually
                // downloaded.
                if (Size < LargeFileThreshold)
                    stream = new MemoryStream();

                else
                {
                    var tempFile = System.IO.Path.GetTempFileName();
                    File.SetAttributes(tempFile, File.GetAttributes(tempFile) | FileAttributes.Temporary);

                    // GetTempFileName has already created an empty file, so it is opened rather
                    // than created; FileShare.None keeps other handles out, and DeleteOnClose
                    // removes the file once the returned stream is disposed.
                    stream = new FileStream(tempFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None, TempFileBuffer, FileOptions.DeleteOnClose);
                }

                // A non-success response status throws rather than being copied as package
                // content.
                using (var response = await _fetcher._httpClient.GetAsync(ItemInfo.Href, token))
                {
                    response.EnsureSuccessStatusCode();
                    using (var contentStream = await response.Content.ReadAsStreamAsync())
                        await contentStream.CopyToAsync(stream);
                }

                // The stream is returned positioned after the last copied byte; the method does
                // not rewind it, and disposing it is left to the caller.
                return stream;
            }
        }

        private readonly Options      _options;
        private readonly HttpClient   _httpClient;

        public CloudFetcher(Options options, HttpClient httpClient)
        {
            _options    = options;
            _httpClient = httpClient;

            // The credentials go into the default headers of the HttpClient passed in, so every
            // later request through that client, listing or download, sends them as Basic
            // authentication.
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(_options.Username + ":" + _options.Password)));
        }

        public async Task<IReadOnlyCollection<MigrationItem>> FetchAsync(Tenant tenant, string feedName, DateTimeOffset timestamp, CancellationToken token)
        {
            var packages = new List<ItemInfo>();

            // The directory lists are materialised with ToList before the nested loops await
            // further requests; only entries marked as directories are followed at the first two
            // levels.
            foreach (var year in (await ReadUriAsync(GetPackagesUri(tenant, feedName), token)).Where(x => x.IsDirectory()).ToList())
                foreach (var month in (await ReadUriAsync(year.Href, token)).Where(x => x.IsDirectory()).ToList())
                {
                    // Every .nupkg created at or after the timestamp is taken from each month
                    // folder.
                    packages.AddRange((await ReadUriAsync(month.Href, token)).Where(x => x.Created >= timestamp).Where(x => x.IsNupkg()));
                }

            // Each package becomes an Item bound to this fetcher, the tenant and the feed name it
            // was found under.
            return packages.Select(x => new Item(this, tenant, feedName, x)).ToList();
        }

        /// <summary>
        /// Feed names are matched case-sensitively; the Libraries feed always maps to the same
        /// Activities folder whatever the tenant, while Processes get a folder per tenant name.
        /// </summary>
        private Uri GetPackagesUri(Tenant tenant, string feedName)
        {
            switch (feedName)
            {
                case "Processes":
                    return new Uri(_options.ProcessesUri, $"Tenants/{tenant.Name}/");
                case "Libraries":
                    return new Uri(_options.LibrariesUri, $"Activities/");
                default:
                    throw new NotSupportedException($"Feed with name {feedName} is not supported.");
            }
        }

        /// <summary>
        /// Returns the parsed entries of one listing URI; the result feeds the filters in
        /// FetchAsync.
        /// </summary>
        private async Task<ItemInfo[]> ReadUriAsync(Uri uri, CancellationToken token)
        {
            using (var response = await _httpClient.GetAsync(uri, token))
            using (var content  = response.Content)
            {
                // A missing folder is empty, as for a local source; other error statuses throw.
                if (response.StatusCode == HttpStatusCode.NotFound)
                    return Array.Empty<ItemInfo>();
                response.EnsureSuccessStatusCode();
                var json = await content.ReadAsStringAsync();

                try
                {
                    return JsonConvert.DeserializeObject<ItemInfo[]>(json);
                }
                catch (JsonSerializationException)
                {
                    // A successful body that is not a JSON array is treated as an
                    // empty folder instead of failing the whole walk.
                    return Array.Empty<ItemInfo>();
                }
            }
        }
    }
}
