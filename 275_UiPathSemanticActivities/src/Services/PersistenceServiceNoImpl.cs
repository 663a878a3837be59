/*
 * Implements IPersistenceService without storing or loading anything: each getter returns null (or
 * the default of the requested type), and each save, clear or delete call finishes at once. Every
 * method returns an already-completed task or a plain value, so awaiting it schedules no work and
 * touches no folder, file or cache. Callers get null paths, schemas, arrays, settings and caches
 * rather than empty values, so they must check for null before using any result.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using System.Drawing;

namespace UiPath.Semantic.Activities.Services
{
    /// <summary>
    /// The attribute keeps these empty bodies out of coverage figures.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class PersistenceServiceNoImpl : IPersistenceService
    {
        /// <summary>
        /// Both folder-path overloads return null whatever folder type is asked for, so a caller
        /// that combines the result into a path must handle null first.
        /// </summary>
        public string GetFolderPath()
        {
            return null;
        }

        public string GetFolderPath(PersistenceFolderType folderType)
        {
            return null;
        }

        /// <summary>
        /// Nothing is written, so the returned saved-item string is null rather than a path or
        /// identifier.
        /// </summary>
        public Task<string> SaveSchemaAsync(Schema schema, string suffix = null)
        {
            return Task.FromResult<string>(null);
        }

        public Task<string> SaveClassifierAsync(ClassifierResponse response)
        {
            return Task.FromResult<string>(null);
        }

        public Task SaveUserClassification(Schema source, Schema target, DetectionTypeData classification)
        {
            return Task.CompletedTask;
        }

        public Task ClearUserClassification(Schema source, Schema target)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// With nothing stored, a lookup after SaveUserClassification still yields null, so a save
        /// followed by a get does not round-trip.
        /// </summary>
        public Task<DetectionTypeData> GetUserClassification(Schema source, Schema target)
        {
            return Task.FromResult<DetectionTypeData>(null);
        }

        public Task<string> SaveServerSchemaMatchingAsync(SchemaMatching matching)
        {
            return Task.FromResult<string>(null);
        }

        public Task<string> SaveUserSchemaMatchingAsync(SchemaMatching matching)
        {
            return Task.FromResult<string>(null);
        }

        public Task<SchemaMatching> GetUserSchemaMatchingAsync(Schema source, Schema target)
        {
            return Task.FromResult<SchemaMatching>(null);
        }

        public Task SaveUserQueryMatchingAsync(SchemaMatching matching)
        {
            return Task.CompletedTask;
        }

        public Task<SchemaMatching> GetUserMatchingQueryAsync(Schema source, Schema target)
        {
            return Task.FromResult<SchemaMatching>(null);
        }

        public Task<SchemaMatchingPersistence> GetPersistenceUserMatchingQueryAsync(Schema source, Schema target)
        {
            return Task.FromResult<SchemaMatchingPersistence>(null);
        }

        /// <summary>
        /// The task holds the same matching object, but it is typed as a plain Task, so callers
        /// only see completion, and the matching is returned unchanged.
        /// </summary>
        public Task FillTransformationsBySimilarityAsync(SchemaMatching matching)
        {
            return Task.FromResult(matching);
        }

        public Task<string> GetValueMatchingAsync(ValueMatchingRequest request)
        {
            return Task.FromResult<string>(null);
        }

        public Task SaveValueMatchingAsync(ValueMatchingRequest request, string result)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both screenshot overloads ignore the image, whether an Image object or a base64 string,
        /// and return a null name.
        /// </summary>
        public Task<string> SaveScreenshotAsync(Image toSave, string prefix = null)
        {
            return Task.FromResult<string>(null);
        }

        public Task<string> SaveScreenshotAsync(string imageBase64, string prefix = null)
        {
            return Task.FromResult<string>(null);
        }

        /// <summary>
        /// The result is a null array, not an empty one, even when mappings are passed in.
        /// </summary>
        public Task<SourceTargetUserMapping[]> SaveUserMappingsAsync(IEnumerable<SourceTargetUserMapping> userMappings)
        {
            return Task.FromResult<SourceTargetUserMapping[]>(null);
        }

        public Task<SourceTargetUserMapping[]> GetUserMappingsAsync(Schema source, Schema target)
        {
            return Task.FromResult<SourceTargetUserMapping[]>(null);
        }

        public Task SaveFailedSchemaMatchingServiceAsync(string content)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Settings read back as null, so callers need their own defaults.
        /// </summary>
        public Task<UserSettings> GetUserSettingsAsync()
        {
            return Task.FromResult<UserSettings>(null);
        }

        public Task SaveUserSettingsAsync(UserSettings settings)
        {
            return Task.CompletedTask;
        }

        public Task SaveExecutionCacheAsync(ExecutionCacheContainer cache)
        {
            return Task.CompletedTask;
        }

        public Task TryCleanExecutionCacheAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Every application identifier misses, which makes each run behave as if no execution
        /// cache exists.
        /// </summary>
        public Task<ExecutionCacheContainer> GetExecutionCacheAsync(string applicationIdentifier)
        {
            return Task.FromResult<ExecutionCacheContainer>(null);
        }

        public Task SaveTokenCacheAsync(OidcTokenCache data)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Token cache reads always miss, so any sign-in that depends on it starts fresh each time.
        /// </summary>
        public Task<OidcTokenCache> GetTokenCacheAsync()
        {
            return Task.FromResult<OidcTokenCache>(null);
        }

        public Task DeleteTokenCacheAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns null rather than a folder, so credential lookups built on it find nothing.
        /// </summary>
        public string GetGoogleSheetsCredentialsFolder()
        {
            return null;
        }

        /// <summary>
        /// default(TConfigData) is null when the config type is a class and a zero-filled value
        /// when it is a struct.
        /// </summary>
        public Task<TConfigData> GetConfigDataAsync<TConfigData>(string key, ConfigDataType type) where TConfigData : IConfigData
        {
            return Task.FromResult(default(TConfigData));
        }

        public Task SaveConfigDataAsync(string key, object config, ConfigDataType type)
        {
            return Task.CompletedTask;
        }
    }
}
