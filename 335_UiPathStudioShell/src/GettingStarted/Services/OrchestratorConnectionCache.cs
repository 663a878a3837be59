/*
 * Keeps a list of OrchestratorConnectionInfo records as a JSON array in a file under the roaming
 * application data folder, using the injected IFileSystem. Reading returns an empty sequence when
 * the file is missing, blank or cannot be read or parsed. AddToCache and RemoveFromCache both read
 * the full list through GetCacheData, apply Union or Except, and pass the result to Save, which
 * overwrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Studio.Shell.GettingStarted.Models;

namespace UiPath.Studio.Shell.GettingStarted.Services;

public class OrchestratorConnectionCache : IOrchestratorConnectionCache
{
    
    private const string OrchestratorConnectionCacheFileName = "orchestratorConnectionCache.json";
    private const string UiPathFolderName = "UiPath";
    private readonly IFileSystem _fileSystem;
    
    /// <summary>
    /// Rebuilt on every access, for example as
    /// &lt;ApplicationData&gt;\UiPath\orchestratorConnectionCache.json.
    /// </summary>
    private string CacheFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), UiPathFolderName, OrchestratorConnectionCacheFileName);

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

                    // Whitespace-only content gives an empty sequence; content that is the JSON
                    // literal null deserializes to null, and that null is returned.
                    return string.IsNullOrWhiteSpace(fileContent) 
                        ? Enumerable.Empty<OrchestratorConnectionInfo>() 
                        : JsonConvert.DeserializeObject<List<OrchestratorConnectionInfo>>(fileContent);
                }
            }
            catch (Exception e)
            {
                // Any open, read or parse failure is traced and turned into an empty sequence, so
                // callers never see the exception.
                e.Trace();
                return Enumerable.Empty<OrchestratorConnectionInfo>();
            }
        }

        return Enumerable.Empty<OrchestratorConnectionInfo>();
    }

    public async Task<bool> RemoveFromCache(OrchestratorConnectionInfo orchestratorConnectionInfo)
    {
        var records = await GetCacheData();

        // Except matches records by the type's equality and also returns only distinct records, so
        // duplicates already in the file are collapsed on every removal.
        return await Save(records.Except(new[]
        {
            orchestratorConnectionInfo
        }));
    }

    private async Task<bool> Save(IEnumerable<OrchestratorConnectionInfo> data)
    {
        try
        {
            // CreateText replaces any existing file; if the UiPath folder is missing, the
            // exception is caught below and Save returns false.
            using (var streamWriter = _fileSystem.File.CreateText(CacheFilePath))
            {
                await streamWriter.WriteAsync(JsonConvert.SerializeObject(data));
                return true;
            }
        }
        catch (Exception e)
        {
            e.Trace();
            return false;
        }
    }

    public async Task<bool> AddToCache(OrchestratorConnectionInfo orchestratorConnectionInfo)
    {
        var records = await GetCacheData();

        // Union drops a record equal to one already stored, so adding a duplicate leaves the list
        // the same but still rewrites the file.
        return await Save(records.Union(new[] {orchestratorConnectionInfo}));
    }
}
