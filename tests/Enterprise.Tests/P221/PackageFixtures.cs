using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Packaging.Licenses;
using NuGet.Versioning;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Profile;

namespace Enterprise.Tests.P221
{
    /// <summary>A folder under the temp path, removed with its content.</summary>
    internal sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p221-" + Guid.NewGuid().ToString("N"));

        public TempFolder() => Directory.CreateDirectory(Path);

        public string Sub(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }

    internal static class Nupkg
    {
        /// <summary>Writes id.version.nupkg into the folder: one library file, an optional licence to accept and dependencies.</summary>
        public static string Make(string folder, string id, string version, string authors = "Someone", bool requireLicenseAcceptance = false,
            string framework = "net461", params (string Id, string Range)[] dependencies)
        {
            var builder = new PackageBuilder
            {
                Id = id,
                Version = NuGetVersion.Parse(version),
                Description = "Package " + id,
                Title = id.Replace('.', ' '),
                RequireLicenseAcceptance = requireLicenseAcceptance,
            };
            builder.Authors.Add(authors);
            if (requireLicenseAcceptance)
            {
                builder.LicenseMetadata = new LicenseMetadata(LicenseType.Expression, "MIT", NuGetLicenseExpression.Parse("MIT"), null, LicenseMetadata.CurrentVersion);
            }

            var targetFramework = NuGetFramework.Parse(framework);
            builder.DependencyGroups.Add(new PackageDependencyGroup(targetFramework,
                dependencies.Select(d => new PackageDependency(d.Id, VersionRange.Parse(d.Range)))));
            builder.Files.Add(new PhysicalPackageFile(new MemoryStream(new byte[] { 1, 2, 3 }))
            {
                TargetPath = $"lib/{targetFramework.GetShortFolderName()}/{id}.dll",
            });

            var path = System.IO.Path.Combine(folder, $"{id}.{NuGetVersion.Parse(version).ToNormalizedString()}.nupkg");
            using var stream = File.Create(path);
            builder.Save(stream);
            return path;
        }
    }

    /// <summary>
    /// A static feed over HTTP on this machine: a service index, the feed's package index file, a search
    /// answer and registration indexes, served from memory. Paths not given answer 404.
    /// </summary>
    internal sealed class StaticFeedServer : IDisposable
    {
        private readonly HttpListener _listener;

        public string BaseUrl { get; }
        public ConcurrentDictionary<string, string> Files { get; } = new();
        public ConcurrentDictionary<string, int> Hits { get; } = new();
        public string ETag { get; set; } = "\"1\"";

        public StaticFeedServer()
        {
            _listener = LoopbackPort.Http(out var url);
            BaseUrl = url;
            _ = Task.Run(ServeAsync);
        }

        public string Source => BaseUrl + "index.json";

        /// <summary>Serves a static feed holding the packages: (id, title, versions, with the registration details of each version).</summary>
        public void AddStaticFeed(params (string Id, string Title, string[] Versions, bool RequireLicenseAcceptance)[] packages)
        {
            Files["/index.json"] = $@"{{""version"":""3.0.0"",""resources"":[
                {{""@id"":""{BaseUrl}search/query"",""@type"":""SearchQueryService/3.0.0-beta""}},
                {{""@id"":""{BaseUrl}registration/"",""@type"":""RegistrationsBaseUrl/3.6.0""}},
                {{""@id"":""{BaseUrl}flatcontainer/"",""@type"":""PackageBaseAddress/3.0.0""}}]}}";
            Files["/sleet.packageindex.json"] = "{\"packages\":{" +
                string.Join(",", packages.Select(p => $"\"{p.Id.ToLowerInvariant()}\":[{string.Join(",", p.Versions.Select(v => $"\"{v}\""))}]")) + "}}";
            Files["/search/query"] = "{\"totalHits\":" + packages.Length + ",\"data\":[" + string.Join(",", packages.Select(p =>
            {
                var latest = p.Versions.Select(NuGetVersion.Parse).Max().ToNormalizedString();
                return $@"{{""@id"":""{BaseUrl}registration/{p.Id.ToLowerInvariant()}/index.json"",""id"":""{p.Id}"",""version"":""{latest}"",
                    ""title"":""{p.Title}"",""description"":""{p.Title} {latest}"",""authors"":[""Someone""],
                    ""versions"":[{string.Join(",", p.Versions.Select(v => $@"{{""version"":""{v}"",""downloads"":1}}"))}]}}";
            })) + "]}";
            foreach (var p in packages)
            {
                var lower = p.Id.ToLowerInvariant();
                var leaves = p.Versions.Select(v => $@"{{""@id"":""{BaseUrl}registration/{lower}/{v}.json"",
                    ""catalogEntry"":{{""@id"":""{BaseUrl}catalog/{lower}.{v}.json"",""id"":""{p.Id}"",""version"":""{v}"",
                    ""title"":""{p.Title}"",""authors"":""Someone"",""description"":""{p.Title} {v}"",""listed"":true,
                    ""requireLicenseAcceptance"":{(p.RequireLicenseAcceptance ? "true" : "false")},""dependencyGroups"":[]}},
                    ""packageContent"":""{BaseUrl}flatcontainer/{lower}/{v}/{lower}.{v}.nupkg""}}");
                var versions = p.Versions.Select(NuGetVersion.Parse).ToList();
                Files[$"/registration/{lower}/index.json"] = $@"{{""count"":1,""items"":[{{""@id"":""{BaseUrl}registration/{lower}/index.json#page"",
                    ""count"":{versions.Count},""lower"":""{versions.Min().ToNormalizedString()}"",""upper"":""{versions.Max().ToNormalizedString()}"",
                    ""items"":[{string.Join(",", leaves)}]}}]}}";
            }
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                var path = context.Request.Url.AbsolutePath;
                Hits.AddOrUpdate(context.Request.HttpMethod + " " + path, 1, (_, n) => n + 1);
                var response = context.Response;
                if (Files.TryGetValue(path, out var content))
                {
                    var body = Encoding.UTF8.GetBytes(content);
                    response.ContentType = "application/json";
                    response.AddHeader("ETag", ETag);
                    response.ContentLength64 = body.Length;
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        await response.OutputStream.WriteAsync(body, 0, body.Length);
                    }
                }
                else
                {
                    response.StatusCode = 404;
                }

                response.Close();
            }
        }

        public int HitCount(string methodAndPath) => Hits.TryGetValue(methodAndPath, out var n) ? n : 0;

        /// <summary>Stops serving and drops what NuGet's HTTP cache kept of this server.</summary>
        public void Dispose()
        {
            _listener.Close();
            var cache = NuGet.Configuration.SettingsUtility.GetHttpCacheFolder();
            var origin = new Uri(BaseUrl);
            if (Directory.Exists(cache))
            {
                foreach (var folder in Directory.GetDirectories(cache, $"*{origin.Host}:{origin.Port}_*"))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }

    internal sealed class TestProfile : IProfile
    {
        public HashSet<string> Flags { get; } = new();
        public string ProfileKey => "Development";
        public bool GetFlag(string name) => Flags.Contains(name);
        public bool GetFlag(string flagName, bool ignoreUserSettings) => GetFlag(flagName);
        public string DisplayName => ProfileKey;
        public bool IsUserSelectable => true;
        public System.Collections.Generic.IEnumerable<string> GetValues(string key) => System.Linq.Enumerable.Empty<string>();
        public bool IsAvailable => true;
    }

    internal sealed class MemorySettingsService : ISettingsService
    {
        public event EventHandler SettingsChanged { add { } remove { } }
        public event EventHandler SettingsFileReset { add { } remove { } }
        private readonly Dictionary<Type, object> _values = new();
        public T GetSettingObject<T>() where T : class => _values.TryGetValue(typeof(T), out var value) ? (T)value : null;
        public void SetSettingObject<T>(T value) where T : class => _values[typeof(T)] = value;
        public T GetSettingObject<T>(string key) where T : class => key == null ? GetSettingObject<T>() : throw new NotSupportedException();
        public void SetSettingObject<T>(T value, string key) where T : class { if (key != null) throw new NotSupportedException(); SetSettingObject(value); }
    }

    internal sealed class NoPerformanceLog : IPerformanceLog
    {
        public List<string> Tracked { get; } = new();
        public IDisposable TrackInterval(string context = null, string methodName = null)
        {
            Tracked.Add(methodName);
            return new MemoryStream();
        }
        public IPerformanceLog GetLog(string logName) => this;
    }

    internal sealed class FixedPathConstants : IPathConstants
    {
        public string LocalPackagesFolder { get; set; }
        public string DefaultProjectFolder { get; set; }
        public string EntitlementsStorageFolder { get; set; }
        public string ProjectTemplatesFolder { get; set; }
        public string ProductFolder { get; set; }
        public string SettingsFilePath { get; set; }
        public string UsageHistoryFilePath { get; set; }
        public string PluginsFolder { get; set; }
        public string SetupExtensionsExecutable { get; set; }
        public string NativeLibrariesFolder { get; set; }
        public string AssistantFolder { get; set; }
        public string AssistantExecutableName { get; set; }
        public string CustomProjectTemplatesFolder { get; set; }
        public string FavoriteActivitiesXml { get; set; }
        public string RecentActivitiesXml { get; set; }
    }

    /// <summary>The user's answer to the licence question, with the packages it was asked about.</summary>
    internal sealed class AnsweringConfirmationService : INuGetLicensesConfirmationService
    {
        public bool? Answer { get; set; }
        public List<List<IPackageInfo>> Asked { get; } = new();

        public Task<bool?> ConfirmAsync(IEnumerable<IPackageInfo> packages)
        {
            Asked.Add(packages.ToList());
            return Task.FromResult(Answer);
        }
    }
}
