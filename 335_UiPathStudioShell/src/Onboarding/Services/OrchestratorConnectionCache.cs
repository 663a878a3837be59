/*
 * Keeps a JSON list of Orchestrator connections in a file under the roaming application data
 * UiPath folder. GetCacheData reads the whole file, and AddToCache and RemoveFromCache each read
 * it, change the set in memory and rewrite the whole file through Save. File access goes through
 * the injected IFileSystem, and read or write errors are traced rather than thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Shared;

namespace UiPath.Studio.Shell.Onboarding.Services
{
    public class OrchestratorConnectionCache : IOrchestratorConnectionCache
    {
        private const string OrchestratorConnectionCacheFileName = "orchestratorConnectionCache.json";
        private const string UiPathFolderName = "UiPath";
        private readonly IFileSystem _fileSystem;

        private string CacheFilePath =>
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                UiPathFolderName,
                OrchestratorConnectionCacheFileName);

        public OrchestratorConnectionCache(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public async Task<IEnumerable<OrchestratorConnectionInfo>> GetCacheData()
        {
            if (_fileSystem.File.Exists(CacheFilePath))
            {
                try
                {
                    using (var fileContentReader = _fileSystem.File.OpenText(CacheFilePath))
                    {
                        var fileContent = await fileContentReader.ReadToEndAsync();

                        // An empty or whitespace-only file counts as an empty cache rather than a
                        // JSON error.
                        return string.IsNullOrWhiteSpace(fileContent)
                            ? Enumerable.Empty<OrchestratorConnectionInfo>()
                            : JsonConvert.DeserializeObject<List<OrchestratorConnectionInfo>>(fileContent);
                    }

                }
                catch (Exception ex)
                {
                    // A malformed or unreadable file is reported as an empty cache.
                    ex.Trace();
                    return Enumerable.Empty<OrchestratorConnectionInfo>();
                }
            }
            return Enumerable.Empty<OrchestratorConnectionInfo>();
        }

        public async Task<bool> RemoveFromCache(OrchestratorConnectionInfo orchestratorConnectionInfo)
        {
            var cache = await GetCacheData();
            // Except also drops duplicates, so the rewritten list holds distinct entries minus the
            // given one, compared by the type's equality.
            return await Save(cache.Except(new []{ orchestratorConnectionInfo}));
        }

        private async Task<bool> Save(IEnumerable<OrchestratorConnectionInfo> data)
        {
            try
            {
                // CreateText replaces any existing file; it throws if the UiPath folder is
                // missing, and Save then returns false.
                using (var streamWriter = _fileSystem.File.CreateText(CacheFilePath))
                {
                    await streamWriter.WriteAsync(JsonConvert.SerializeObject(data)); 
                    return true;
                }
                   
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            return false;
        }

        public async Task<bool> AddToCache(OrchestratorConnectionInfo orchestratorConnectionInfo)
        {
            var cache = await GetCacheData();
            // Union skips an entry equal to one already cached, so adding the same connection
            // twice stores it once.
            return await Save(cache.Union(new [] {orchestratorConnectionInfo }));
        }
    }
}
