/*
 * Contract for system bucket operations: paged, glob-filtered listing of collections and files,
 * access URIs with a minute-based expiry, and blob deletion within a given bucket.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto.Blobs;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Orchestrator.Core.Model.Blobs;

namespace UiPath.Orchestrator.Application.Interfaces.Buckets;

public interface ISystemBucketsService
{
    Task<string[]> GetCollections(int? top, int? skip, string collectionGlob, BucketDescriptor bucketDescriptor);
    Task<IEnumerable<BlobFileDto>> GetFilesInCollection(string directory, bool recursive, int? top, int? skip, string fileNameGlob, BucketDescriptor bucketDescriptor);
    Task<BlobFileAccessDto> GetFileUri(string fileName, BlobAccessMode type, int expiryInMinutes, string contentType, BucketDescriptor bucketDescriptor, Uri baseUri);
    /// <summary>
    /// Takes organization unit ids rather than folder keys; the cleanup itself is queued as
    /// background work instead of running in the call.
    /// </summary>
    Task CleanupSystemBucketsFromFolderAsync(IEnumerable<long> organizationUnitIds);
    Task CleanupBlobFilesAsync(BucketDescriptor bucket);
    Task DeleteBlobFileAsync(BucketDescriptor bucket, BlobFilePath blobFilePath);
}
