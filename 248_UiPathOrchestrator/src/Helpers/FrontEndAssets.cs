/*
 * Maps an asset name and extension to a URL path. The registered singleton resolver reads the
 * asset list from dist/build-metadata.json under the web root once, at construction. Each lookup
 * then takes the first listed file that starts with "name." and ends with ".kind", prefixes a
 * slash and caches the result per key. If the metadata can't be loaded, the error is logged and
 * lookups fall back to the plain "/name.kind" path. A second resolver that always returns the
 * plain path exists but is not the one registered.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.Helpers
{
    public static class FrontEndAssets
    {
        /// <summary>
        /// A singleton, so the metadata file is read once per service provider.
        /// </summary>
        public static void AddFrontEndHelpers(this IServiceCollection services) =>
            services.AddSingleton<IFrontEndAssetResolver, ReleaseFrontEndAssetResolver>();
    }

    public interface IFrontEndAssetResolver
    {
        string GetPath(string name, string kind);
    }

    internal sealed class DebugFrontEndAssetResolver : IFrontEndAssetResolver
    {
        public string GetPath(string name, string kind) =>
            $"/{name}.{kind}";
    }

    internal sealed class ReleaseFrontEndAssetResolver : IFrontEndAssetResolver
    {
        private readonly ConcurrentDictionary<string, string> _assetPathCache = new ConcurrentDictionary<string, string>();
        private readonly string[] _assetsCache;

        public ReleaseFrontEndAssetResolver(
            IWebHostEnvironment env,
            ILoggerFactory loggerFactory)
        {
            _assetsCache = FetchAssets(env, loggerFactory);
        }

        public string GetPath(string name, string kind)
        {
            var key = $"{name}.{kind}";
            if (_assetPathCache.TryGetValue(key, out var path))
            {
                return path;
            }

            if (_assetsCache is { })
            {
                // Example: name "main" and kind "js" match "main.abc123.js", giving
                // "/main.abc123.js"; with no match the key itself, "main.js", is used and cached.
                var match = _assetsCache
                    .FirstOrDefault(
                        a => a.StartsWith($"{name}.", System.StringComparison.OrdinalIgnoreCase) &&
                        a.EndsWith($".{kind}", System.StringComparison.OrdinalIgnoreCase))
                    ?? key;

                var newPath = "/" + match;
                // TryAdd keeps the first value if two threads race; both compute the same path
                // from the same array.
                _assetPathCache.TryAdd(key, newPath);
                return newPath;
            }

            return $"/{name}.{kind}";
        }

        private static string[] FetchAssets(IWebHostEnvironment env, ILoggerFactory loggerFactory)
        {
            var buildMetadataFile = Path.Combine(env.WebRootPath, "dist", "build-metadata.json");
            try
            {
                using (var fs = File.OpenRead(buildMetadataFile))
                using (var sr = new StreamReader(fs))
                using (var textReader = new JsonTextReader(sr))
                {
                    var metadata = JObject.Load(textReader);
                    // A missing "assets" entry throws here and lands in the catch below, like a
                    // missing or malformed file.
                    return metadata["assets"].ToObject<string[]>();
                }
            }
            catch (System.Exception e)
            {
                var logger = loggerFactory.CreateLogger<ReleaseFrontEndAssetResolver>();
                logger.LogError(e, "Failed to load assets from {buildMetadataFile}", buildMetadataFile);

                return null;
            }
        }
    }
}
