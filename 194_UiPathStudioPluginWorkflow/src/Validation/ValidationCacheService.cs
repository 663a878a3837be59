/*
 * Caches validation results in memory, per file path. Each path holds entries distinguished by the
 * file hash that the database query service reports and by validation settings. AddFileValidation
 * first discards entries whose hash differs from the current one, then adds the result unless an
 * entry with the same thumbprint already exists. TryGetFileValidationAsync returns that matching
 * entry or null. Both methods do nothing when the database service is unavailable, and CleanUp
 * empties the whole cache.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using System;
using System.Diagnostics;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using System.Activities;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Activities.Api;

namespace UiPath.Studio.Plugin.Workflow.Validation
{
    internal sealed class ValidationCacheService : IValidationCacheService
    {
        private readonly IDataBaseQueryService _dataBaseQueryService;
        /// <summary>
        /// One list per path. It may hold several entries with the same hash but different
        /// settings.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<FileValidationCache>> _validationCache = new ConcurrentDictionary<string, List<FileValidationCache>>();

        public ValidationCacheService(IDataBaseQueryService dataBaseQueryService)
        {
            _dataBaseQueryService = dataBaseQueryService;
        }

        public async Task AddFileValidation(string filePath, ValidationSettings validationSettings, bool isValid, IReadOnlyCollection<ErrorSource> errorSources)
        {
            if (!_dataBaseQueryService.IsAvailble)
                return;

            if (!_validationCache.TryGetValue(filePath, out var fileValidationCacheList))
            {
                fileValidationCacheList = new List<FileValidationCache>();
                _validationCache[filePath] = fileValidationCacheList;
            }

            // An empty array comes back if the query returned no record or failed.
            var dbFileHash = await QueryFileHash(filePath);
            // Drops results for older file content. For example, entries stored under hash H1 are
            // all removed once the database reports H2.
            fileValidationCacheList.RemoveAll(fv => !ValidationCacheUtils.ByteArrayCompare(fv.FileHash, dbFileHash));

            // Adding only when no entry has the same thumbprint keeps at most one match per
            // thumbprint, which the SingleOrDefault lookups rely on.
            if (fileValidationCacheList.SingleOrDefault(fv => fv.HasSameThumbprint(dbFileHash, validationSettings)) is null)
                fileValidationCacheList.Add(new FileValidationCache(dbFileHash, validationSettings, isValid, errorSources));
        }

        public async Task<FileValidationCache> TryGetFileValidationAsync(string filePath, ValidationSettings validationSettings, CancellationToken cancellationToken = default)
        {
            List<FileValidationCache> fileValidationCache = default;
            // With no list for the path, it returns null without querying the hash.
            if (!_dataBaseQueryService.IsAvailble || !_validationCache.TryGetValue(filePath, out fileValidationCache))
                return null;

            var dbFileHash = await QueryFileHash(filePath, cancellationToken);

            // Stale entries are not pruned here; a changed hash simply yields null.
            return fileValidationCache.SingleOrDefault(fv => fv.HasSameThumbprint(dbFileHash, validationSettings));
        }

        public void CleanUp()
        {
            _validationCache.Clear();
        }

        /// <summary>
        /// The query delivers results in chunks. Each record overwrites fileHash, so the last
        /// record received wins.
        /// </summary>
        internal async Task<byte[]> QueryFileHash(string filePath, CancellationToken cancellationToken = default)
        {
            byte[] fileHash = null;
            try
            {
                await _dataBaseQueryService.Query<QueryFileHashArgs, QueryFileHashResult>(
                    new QueryFileHashArgs()
                    {
                        Workflows = new List<string> { filePath }
                    },
                    new DataBaseServiceCallArgs<QueryFileHashResult>()
                    {
                        CancellationToken = cancellationToken,
                        OnResultChunkReceived = batch =>
                        {
                            batch.ForEach(r =>
                            {
                                fileHash = r.Hash;
                            });
                        }
                    });
            }
            catch (OperationCanceledException)
            {
                // Cancellation is passed to the caller; any other failure is traced and swallowed.
                throw;
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            // Callers get a non-null array even when no hash arrived.
            return fileHash ?? System.Array.Empty<byte>();
        }
    }

    internal static class ValidationCacheUtils {

        /// <summary>
        /// Equal references, including both null, count as equal. A single null is unequal.
        /// Otherwise the arrays are compared element by element.
        /// </summary>
        internal static bool ByteArrayCompare(byte[] array1, byte[] array2)
        {
            if (array1 == array2)
                return true;
            if (array1 == null)
                return false;
            if (array2 == null)
                return false;

            return array1.SequenceEqual(array2);
        }
    }
}
