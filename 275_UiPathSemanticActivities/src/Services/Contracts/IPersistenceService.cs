/*
 * Persistence contract for the activities: it stores and reads back schemas, classifier responses,
 * screenshots, user settings, config data, execution caches and token caches. Much of the
 * user-specific data is looked up by a source and target Schema pair, so saving and reading must
 * use the same pair. Schema matching has separate user and server save paths, while query matching
 * and user classification each have save and get members, and classification also a clear. Folder
 * paths come with or without a PersistenceFolderType.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IPersistenceService
    {
        string GetFolderPath();

        string GetFolderPath(PersistenceFolderType folderType);

        Task<string> SaveSchemaAsync(Schema schema, string suffix = null);

        Task<string> SaveClassifierAsync(ClassifierResponse response);

        Task SaveUserClassification(Schema source, Schema target, DetectionTypeData classification);

        Task ClearUserClassification(Schema source, Schema target);

        Task<DetectionTypeData> GetUserClassification(Schema source, Schema target);

        Task<string> SaveUserSchemaMatchingAsync(SchemaMatching matching);

        Task<string> SaveServerSchemaMatchingAsync(SchemaMatching matching);

        Task<SchemaMatching> GetUserSchemaMatchingAsync(Schema source, Schema target);

        Task SaveUserQueryMatchingAsync(SchemaMatching matching);

        Task<SchemaMatching> GetUserMatchingQueryAsync(Schema source, Schema target);

        Task<SchemaMatchingPersistence> GetPersistenceUserMatchingQueryAsync(Schema source, Schema target);

        Task FillTransformationsBySimilarityAsync(SchemaMatching matching);

        Task<string> GetValueMatchingAsync(ValueMatchingRequest request);

        Task SaveValueMatchingAsync(ValueMatchingRequest request, string result);

        /// <summary>
        /// Two overloads accept a screenshot as an Image or as base64 text, each with an optional
        /// prefix.
        /// </summary>
        Task<string> SaveScreenshotAsync(Image toSave, string prefix = null);

        Task<string> SaveScreenshotAsync(string imageBase64, string prefix = null);

        Task<SourceTargetUserMapping[]> SaveUserMappingsAsync(IEnumerable<SourceTargetUserMapping> userMappings);

        Task<SourceTargetUserMapping[]> GetUserMappingsAsync(Schema source, Schema target);

        Task SaveFailedSchemaMatchingServiceAsync(string content);

        Task<UserSettings> GetUserSettingsAsync();

        Task SaveUserSettingsAsync(UserSettings settings);

        /// <summary>
        /// TConfigData must implement IConfigData; the key and ConfigDataType select what is read,
        /// matching SaveConfigDataAsync, which takes the config as a plain object.
        /// </summary>
        Task<TConfigData> GetConfigDataAsync<TConfigData>(string key, ConfigDataType type) where TConfigData : IConfigData;

        Task SaveConfigDataAsync(string key, object config, ConfigDataType type);

        Task SaveExecutionCacheAsync(ExecutionCacheContainer entries);

        /// <summary>
        /// The execution cache is read per application identifier.
        /// </summary>
        Task<ExecutionCacheContainer> GetExecutionCacheAsync(string applicationIdentifier);

        Task TryCleanExecutionCacheAsync();

        Task SaveTokenCacheAsync(OidcTokenCache data);

        Task<OidcTokenCache> GetTokenCacheAsync();

        Task DeleteTokenCacheAsync();
    }
}
