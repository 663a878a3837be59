using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using Newtonsoft.Json;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Attributes;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Keeps the program's data as JSON files in its folder (the integrated program's own folder when it runs
/// integrated), one folder per kind of data: the user's settings, classifications and mappings of a source and
/// destination (found again by their keys), saved configurations, execution caches, the sign-in tokens, and what the
/// debug folders collect (detections, screenshots, predictions, errors). A file that can't be read counts as none.
/// </summary>
internal class PersistenceService : IPersistenceService
{
    private static readonly TimeSpan s_executionCacheLifetime = TimeSpan.FromDays(30);
    private static readonly char[] s_invalidFileNameChars = Path.GetInvalidFileNameChars();
    private const string UserMappingsFile = "usermappings.json";

    private readonly IOperationModeService _operationModeService;

    public PersistenceService(
        IFileSystemService fileSystemService,
        IServiceDependenciesVersionService serviceDependenciesVersionService,
        IApplicationIdentifierProvider applicationIdentifierProvider,
        IConfigService configService,
        IOperationModeService operationModeService)
    {
        _operationModeService = operationModeService;
    }

    public string GetFolderPath() =>
        _operationModeService?.IsIntegrated == true ? AppSettingsSema.GetIntegratedFolderPath() : AppSettingsSema.GetFolderPath();

    /// <summary>The kind's folder (its attribute names it): under the root, its debug or its cache folder.</summary>
    public string GetFolderPath(PersistenceFolderType folderType)
    {
        var attribute = typeof(PersistenceFolderType).GetField(folderType.ToString())?.GetCustomAttribute<PersistenceFolderAttribute>();
        var folder = attribute?.Folder ?? "." + folderType.ToString().ToLowerInvariant();
        var baseFolder = attribute?.BaseFolder.ToString() switch
        {
            "Debug" => Path.Combine(GetFolderPath(), ".debug"),
            "Cache" => Path.Combine(GetFolderPath(), ".cache"),
            _ => GetFolderPath()
        };
        return Path.Combine(baseFolder, folder.Replace('\\', Path.DirectorySeparatorChar));
    }

    public Task<string> SaveSchemaAsync(Schema schema, string suffix = null) =>
        Task.FromResult(Write(PersistenceFolderType.Detection, $"{Stamp()}{suffix}.json", schema));

    public Task<string> SaveClassifierAsync(ClassifierResponse response) =>
        Task.FromResult(Write(PersistenceFolderType.Classifier, $"{Stamp()}.json", response));

    public Task SaveUserClassification(Schema source, Schema target, DetectionTypeData classification)
    {
        Write(PersistenceFolderType.UserMappings, ClassificationFile(source, target), classification);
        return Task.CompletedTask;
    }

    public Task ClearUserClassification(Schema source, Schema target)
    {
        Delete(PersistenceFolderType.UserMappings, ClassificationFile(source, target));
        return Task.CompletedTask;
    }

    public Task<DetectionTypeData> GetUserClassification(Schema source, Schema target) =>
        Task.FromResult(Read<DetectionTypeData>(PersistenceFolderType.UserMappings, ClassificationFile(source, target)));

    public Task<string> SaveUserSchemaMatchingAsync(SchemaMatching matching) =>
        Task.FromResult(Write(PersistenceFolderType.UserMappings, MatchingFile(matching.SourceSchema, matching.TargetSchema), ToPersistence(matching)));

    public Task<string> SaveServerSchemaMatchingAsync(SchemaMatching matching) =>
        Task.FromResult(Write(PersistenceFolderType.PredictedSchemaMatching, $"{Stamp()}.json", ToPersistence(matching)));

    public Task<SchemaMatching> GetUserSchemaMatchingAsync(Schema source, Schema target) =>
        Task.FromResult(FromPersistence(Read<SchemaMatchingPersistence>(PersistenceFolderType.UserMappings, MatchingFile(source, target)), source, target));

    public Task SaveUserQueryMatchingAsync(SchemaMatching matching)
    {
        Write(PersistenceFolderType.UserMappings, QueryFile(matching.TargetSchema), ToPersistence(matching));
        return Task.CompletedTask;
    }

    public Task<SchemaMatching> GetUserMatchingQueryAsync(Schema source, Schema target) =>
        Task.FromResult(FromPersistence(Read<SchemaMatchingPersistence>(PersistenceFolderType.UserMappings, QueryFile(target)), source, target));

    public Task<SchemaMatchingPersistence> GetPersistenceUserMatchingQueryAsync(Schema source, Schema target) =>
        Task.FromResult(Read<SchemaMatchingPersistence>(PersistenceFolderType.UserMappings, QueryFile(target)));

    /// <summary>
    /// Gives the matching's source elements the transformations that the user's saved matching of the same schemas
    /// had for the same source and target keys (an element that has its own keeps it).
    /// </summary>
    public async Task FillTransformationsBySimilarityAsync(SchemaMatching matching)
    {
        var saved = Read<SchemaMatchingPersistence>(PersistenceFolderType.UserMappings, MatchingFile(matching.SourceSchema, matching.TargetSchema));
        if (saved?.Mappings == null)
        {
            return;
        }

        foreach (var mapping in matching.Mappings.Where(m => m.SourceElement != null && string.IsNullOrEmpty(m.SourceElement.Transformation)))
        {
            var transformation = saved.Mappings.FirstOrDefault(p => p.SourceKey == mapping.SourceIdentifier && p.TargetKey == mapping.TargetIdentifier)?.Transformation;
            if (!string.IsNullOrEmpty(transformation))
            {
                mapping.SourceElement = mapping.SourceElement.Clone(transformation: transformation);
            }
        }

        await Task.CompletedTask;
    }

    public Task<string> GetValueMatchingAsync(ValueMatchingRequest request) =>
        Task.FromResult(Read<string>(PersistenceFolderType.ValueMatching, $"{ValueKey(request)}.json"));

    public Task SaveValueMatchingAsync(ValueMatchingRequest request, string result)
    {
        Write(PersistenceFolderType.ValueMatching, $"{ValueKey(request)}.json", result);
        return Task.CompletedTask;
    }

    public Task<string> SaveScreenshotAsync(Image toSave, string prefix = null)
    {
        var path = PathOf(PersistenceFolderType.Screenshot, $"{prefix}{Stamp()}.png");
        toSave.Save(path, ImageFormat.Png);
        return Task.FromResult(path);
    }

    public Task<string> SaveScreenshotAsync(string imageBase64, string prefix = null)
    {
        var path = PathOf(PersistenceFolderType.Screenshot, $"{prefix}{Stamp()}.png");
        File.WriteAllBytes(path, Convert.FromBase64String(imageBase64));
        return Task.FromResult(path);
    }

    /// <summary>Adds the mappings to the saved ones (a later one replaces one of the same source and target) and gives all.</summary>
    public Task<SourceTargetUserMapping[]> SaveUserMappingsAsync(IEnumerable<SourceTargetUserMapping> userMappings)
    {
        var all = (Read<SourceTargetUserMapping[]>(PersistenceFolderType.UserMappings, UserMappingsFile) ?? Array.Empty<SourceTargetUserMapping>())
            .Concat(userMappings)
            .GroupBy(m => (m.Source, m.Target))
            .Select(g => g.Last())
            .ToArray();
        Write(PersistenceFolderType.UserMappings, UserMappingsFile, all);
        return Task.FromResult(all);
    }

    /// <summary>The saved mappings whose source and target are elements of the two schemas.</summary>
    public Task<SourceTargetUserMapping[]> GetUserMappingsAsync(Schema source, Schema target)
    {
        var sourceKeys = new HashSet<string>(source?.GetAll().Select(e => e.GetIdentifier()) ?? Enumerable.Empty<string>());
        var targetKeys = new HashSet<string>(target?.GetAll().Select(e => e.GetIdentifier()) ?? Enumerable.Empty<string>());
        var saved = Read<SourceTargetUserMapping[]>(PersistenceFolderType.UserMappings, UserMappingsFile) ?? Array.Empty<SourceTargetUserMapping>();
        return Task.FromResult(saved.Where(m => sourceKeys.Contains(m.Source) && targetKeys.Contains(m.Target)).ToArray());
    }

    public Task SaveFailedSchemaMatchingServiceAsync(string content)
    {
        File.WriteAllText(PathOf(PersistenceFolderType.Errors, $"matching_{Stamp()}.txt"), content ?? string.Empty);
        return Task.CompletedTask;
    }

    public Task<UserSettings> GetUserSettingsAsync() =>
        Task.FromResult(Read<UserSettings>(PersistenceFolderType.UserSettings, "usersettings.json"));

    public Task SaveUserSettingsAsync(UserSettings settings)
    {
        Write(PersistenceFolderType.UserSettings, "usersettings.json", settings);
        return Task.CompletedTask;
    }

    public Task<TConfigData> GetConfigDataAsync<TConfigData>(string key, ConfigDataType type) where TConfigData : IConfigData =>
        Task.FromResult(Read<TConfigData>(ConfigFolder(type), $"{FileKey(key)}.json"));

    public Task SaveConfigDataAsync(string key, object config, ConfigDataType type)
    {
        Write(ConfigFolder(type), $"{FileKey(key)}.json", config);
        return Task.CompletedTask;
    }

    public Task SaveExecutionCacheAsync(ExecutionCacheContainer entries)
    {
        Write(PersistenceFolderType.Execution, $"{FileKey(entries.Identifier)}.json", entries.ToArray());
        return Task.CompletedTask;
    }

    public Task<ExecutionCacheContainer> GetExecutionCacheAsync(string applicationIdentifier)
    {
        var entries = Read<ExecutionCacheEntry[]>(PersistenceFolderType.Execution, $"{FileKey(applicationIdentifier)}.json");
        return Task.FromResult(entries == null ? null : new ExecutionCacheContainer(entries, applicationIdentifier));
    }

    /// <summary>Removes the execution caches that were not written for a month.</summary>
    public Task TryCleanExecutionCacheAsync()
    {
        try
        {
            var folder = GetFolderPath(PersistenceFolderType.Execution);
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder).Where(f => DateTime.UtcNow - File.GetLastWriteTimeUtc(f) > s_executionCacheLifetime))
                {
                    File.Delete(file);
                }
            }
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }

        return Task.CompletedTask;
    }

    public Task SaveTokenCacheAsync(OidcTokenCache data)
    {
        Write(PersistenceFolderType.Auth, "tokens.json", data);
        return Task.CompletedTask;
    }

    public Task<OidcTokenCache> GetTokenCacheAsync() => Task.FromResult(Read<OidcTokenCache>(PersistenceFolderType.Auth, "tokens.json"));

    public Task DeleteTokenCacheAsync()
    {
        Delete(PersistenceFolderType.Auth, "tokens.json");
        return Task.CompletedTask;
    }

    private static PersistenceFolderType ConfigFolder(ConfigDataType type) =>
        type == ConfigDataType.ExtractData || type == ConfigDataType.TableTarget ? PersistenceFolderType.ExtractDataConfig : PersistenceFolderType.ConfigData;

    private static SchemaMatchingPersistence ToPersistence(SchemaMatching matching) => new()
    {
        SourceKeys = matching.SourceSchema?.GetAll().Select(e => e.GetIdentifier()).ToArray() ?? Array.Empty<string>(),
        TargetKeys = matching.TargetSchema?.GetAll().Select(e => e.GetIdentifier()).ToArray() ?? Array.Empty<string>(),
        Mappings = matching.Mappings.Select(m => new SchemaMatchingElementPersistence
        {
            SourceKey = m.SourceIdentifier,
            TargetKey = m.TargetIdentifier,
            Transformation = m.SourceElement?.Transformation,
            DateFormat = m.SourceElement?.DateFormat
        }).ToArray()
    };

    /// <summary>The saved mappings whose source and target the schemas still hold, with their transformation and date format.</summary>
    private static SchemaMatching FromPersistence(SchemaMatchingPersistence persistence, Schema source, Schema target)
    {
        if (persistence?.Mappings == null || source == null || target == null)
        {
            return null;
        }

        var sources = source.GetAll().GroupBy(e => e.GetIdentifier()).ToDictionary(g => g.Key, g => g.First());
        var targets = target.GetAll().GroupBy(e => e.GetIdentifier()).ToDictionary(g => g.Key, g => g.First());
        var mappings = persistence.Mappings
            .Where(p => p.SourceKey != null && p.TargetKey != null && sources.ContainsKey(p.SourceKey) && targets.ContainsKey(p.TargetKey))
            .Select(p => new SchemaMatchingElement
            {
                SourceElement = sources[p.SourceKey].Clone(transformation: p.Transformation, dateFormat: p.DateFormat ?? sources[p.SourceKey].DateFormat),
                TargetElement = targets[p.TargetKey]
            })
            .ToArray();
        return new SchemaMatching { SourceSchema = source, TargetSchema = target, Mappings = mappings, Origin = SchemaMatchingOrigin.Cached };
    }

    private static string SchemaKey(Schema schema) => schema == null ? "none" : $"{schema.Technology}_{(uint)schema.GetKeysHashCode()}";

    private static string PairKey(Schema source, Schema target) => $"{SchemaKey(source)}_{SchemaKey(target)}";

    private static string ClassificationFile(Schema source, Schema target) => $"classification_{PairKey(source, target)}.json";

    private static string MatchingFile(Schema source, Schema target) => $"matching_{PairKey(source, target)}.json";

    private static string QueryFile(Schema target) => $"query_{SchemaKey(target)}.json";

    private static string ValueKey(ValueMatchingRequest request) =>
        FileKey($"{request.Value}|{string.Join("|", request.Options ?? Array.Empty<string>())}");

    /// <summary>A file name for any text: its characters that a path can't hold are replaced, a long one is shortened by its hash.</summary>
    private static string FileKey(string key)
    {
        var name = new string((key ?? string.Empty).Select(c => s_invalidFileNameChars.Contains(c) ? '_' : c).ToArray());
        return name.Length <= 100 ? name : $"{name.Substring(0, 60)}_{(uint)name.GetHashCode()}";
    }

    private static string Stamp() => DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");

    private string PathOf(PersistenceFolderType folderType, string fileName)
    {
        var folder = GetFolderPath(folderType);
        Directory.CreateDirectory(folder);
        return Path.Combine(folder, fileName);
    }

    private string Write(PersistenceFolderType folderType, string fileName, object value)
    {
        var path = PathOf(folderType, fileName);
        File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        return path;
    }

    private T Read<T>(PersistenceFolderType folderType, string fileName)
    {
        try
        {
            var path = Path.Combine(GetFolderPath(folderType), fileName);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default;
        }
        catch (Exception e) when (e is IOException or JsonException or UnauthorizedAccessException)
        {
            return default;
        }
    }

    private void Delete(PersistenceFolderType folderType, string fileName)
    {
        var path = Path.Combine(GetFolderPath(folderType), fileName);
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
