/*
 * Turns the storage client's access policies, locations and buckets into Azure blob SAS inputs,
 * and sorts Azure request failures by their error code. ToBlobSasBuilder uses ToAzureBucket and
 * ToAzureLocation for names and ToBlobSasPermission for rights, while ToDataLakeSasPermission maps
 * the same four access modes to the matching Data Lake flags. The error checks compare
 * RequestFailedException.ErrorCode with fixed strings.
 */
namespace UiPath.Storage.Azure
{
    using System;
    using System.Globalization;
    using global::Azure;
    using UiPath.Storage.Client;
    using global::Azure.Storage.Sas;

    internal static class AzureStorageExtensions
    {
        internal static BlobSasBuilder ToBlobSasBuilder(this StorageAccessPolicy policy, StorageLocation location)
        {
            // The SAS targets a single blob ("b"), or the container ("c") for a location without a key.
            var forContainer = string.IsNullOrEmpty(location.Key);
            // When the policy leaves a time unset, the window starts 20 minutes before now and
            // ends an hour after now; built at 12:00 UTC, for example, the SAS covers 11:40 to
            // 13:00.
            BlobSasBuilder builder = new BlobSasBuilder()
            {
                BlobContainerName = location.Bucket.ToAzureBucket(),
                BlobName = forContainer ? null : location.ToAzureLocation(),
                Resource = forContainer ? "c" : "b",
                StartsOn = policy.SharedAccessStartTime ?? DateTimeOffset.UtcNow.AddMinutes(-20),
                ExpiresOn = policy.SharedAccessExpiryTime ?? DateTimeOffset.UtcNow.AddHours(1),
            };

            // The flags come from the policy's access mode, so a mode with no mapping throws here
            // before any builder is returned.
            builder.SetPermissions(policy.AccessPolicyMode.ToBlobSasPermission());
            return builder;
        }

        internal static BlobSasPermissions ToBlobSasPermission(this StorageAccessMode storageAccess)
        {
            switch (storageAccess)
            {
                case StorageAccessMode.Read:
                    return BlobSasPermissions.Read;
                case StorageAccessMode.Append:
                    // Append gets the Create and Write flags of Write mode plus Read.
                    return BlobSasPermissions.Read | BlobSasPermissions.Create | BlobSasPermissions.Write;
                case StorageAccessMode.Write:
                    return BlobSasPermissions.Create | BlobSasPermissions.Write;
                case StorageAccessMode.ReadWrite:
                    return BlobSasPermissions.Read | BlobSasPermissions.List;
                default:
                    // Any mode outside the four cases ends here rather than yielding an empty
                    // permission set.
                    throw new ArgumentOutOfRangeException("Invalid storage access permission");
            }
        }

        internal static DataLakeSasPermissions ToDataLakeSasPermission(this StorageAccessMode storageAccess)
        {
            switch (storageAccess)
            {
                case StorageAccessMode.Read:
                    return DataLakeSasPermissions.Read;
                case StorageAccessMode.Append:
                    return DataLakeSasPermissions.Read | DataLakeSasPermissions.Create | DataLakeSasPermissions.Write;
                case StorageAccessMode.Write:
                    return DataLakeSasPermissions.Create | DataLakeSasPermissions.Write;
                case StorageAccessMode.ReadWrite:
                    return DataLakeSasPermissions.Read | DataLakeSasPermissions.List;
                default:
                    throw new ArgumentOutOfRangeException("Invalid storage access permission");
            }
        }

        internal static string ToAzureBucket(this StorageBucket bucket)
        {
            // The bucket name is lowercased with the current culture before it is used as the
            // container name.
            return bucket.Name.ToLower(CultureInfo.CurrentCulture);
        }

        internal static string ToAzureLocation(this StorageLocation objectLocation)
        {
            // The location becomes a path whose segments are joined with '/'.
            return objectLocation.ToPath('/');
        }

        internal static bool ContainerNotFound(this RequestFailedException exception)
        {
            // Callers can test a failed request for a missing container without reading its
            // message; the match is exact and case-sensitive.
            return exception.ErrorCode == "ContainerNotFound";
        }

        internal static bool BlobNotFound(this RequestFailedException exception)
        {
            return exception.ErrorCode == "BlobNotFound";
        }

        internal static bool InvalidResourceName(this RequestFailedException exception)
        {
            return exception.ErrorCode == "InvalidResourceName";
        }
    }
}
