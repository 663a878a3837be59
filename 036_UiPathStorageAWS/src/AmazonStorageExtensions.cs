/*
 * Turns storage client bucket and location values into the strings sent to S3, and sorts
 * AmazonS3Exception failures by their S3 error code so callers can branch on specific cases.
 */
namespace UiPath.Storage.AWS
{
    using System;
    using System.Globalization;
    using Amazon.S3;
    using Amazon.S3.Model;
    using UiPath.Storage.Client;

    static class AmazonStorageExtensions
    {
        internal static string ToAmazonBucket(this StorageBucket bucket)
        {
            // Lowercases using the current culture, so a bucket named "Reports" is sent as
            // "reports".
            return bucket.Name.ToLower(CultureInfo.CurrentCulture);
        }

        internal static string ToAmazonLocation(this StorageLocation objectLocation)
        {
            return objectLocation.ToPath('/');
        }

        /// <summary>
        /// Each check is an exact, case-sensitive comparison, so an error code must match character
        /// for character.
        /// </summary>
        internal static bool BucketAlreadyOwned(this AmazonS3Exception exception)
            => exception.ErrorCode == "BucketAlreadyOwnedByYou";

        internal static bool NoSuchBucket(this AmazonS3Exception exception)
            => exception.ErrorCode == "NoSuchBucket";

        internal static bool NoSuchKey(this AmazonS3Exception exception)
            => exception.ErrorCode == "NoSuchKey";

        internal static bool InvalidBucketName(this AmazonS3Exception exception)
            => exception.ErrorCode == "InvalidBucketName";
    }
}
