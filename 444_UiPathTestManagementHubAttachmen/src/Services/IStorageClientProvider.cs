/*
 * Creates storage clients, by default or for a given provider type. Builds StorageLocation values
 * from an attachment, from a JSON string, from source, type, object and file parts, or for the
 * tenant.
 */
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Domain;

namespace UiPath.TestManagementHub.Attachment.Services;

public interface IStorageClientProvider
{
    IStorageClient CreateClient();
    IStorageClient CreateClient(StorageClientProviderType clientProviderType);

    StorageLocation CreateStorageLocation<T>(AttachmentSource attachmentSource, T objectType, Guid objectId, string fileName, string subFolder = "") where T : Enum;

    StorageLocation CreateStorageLocation(AttachmentEntity attachment);

    StorageLocation CreateStorageLocation(string locationJson);

    StorageLocation GetTenantStorageLocation();
}
