/*
 * Settings for the virtual bucket client: the physical bucket, whether bucket creation is allowed,
 * a root content prefix and cleanup tuning values. Parse reads three keys from a connection string
 * parser and removes them afterwards, so later reads of that parser no longer see them.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Storage.Client
{
    public class VirtualBucketStorageOptions
    {
        private const string BucketNameOptionName = "BucketName";
        private const string CanCreateBucketOptionName = "CanCreateBucket";
        private const string ContentPrefixOptionName = "ContentPrefix";

        public StorageBucket Bucket { get; }

        public bool CanCreateBucket { get; }

        public StorageContentPrefix ContentPrefix { get; }

        public int MaxDegreeOfParallelism { get; }

        public int BoundedCapacity { get; }

        public int BatchSize { get; }

        public VirtualBucketStorageOptions(string bucketName, bool canCreateBucket = false, int maxDegreeOfParallelism = 10, int boundedCapacity = 10000, int batchSize = 1000, StorageContentPrefix contentPrefix = default)
        {
            Bucket = new StorageBucket(bucketName);
            MaxDegreeOfParallelism = maxDegreeOfParallelism;
            BoundedCapacity = boundedCapacity;
            BatchSize = batchSize;
            CanCreateBucket = canCreateBucket;
            // A null prefix becomes an empty one, so rewiring puts the virtual bucket name at the
            // top level of the physical bucket.
            ContentPrefix = contentPrefix ?? new StorageContentPrefix();
        }

        public static VirtualBucketStorageOptions Parse(ConnectionStringParser parser, int maxDegreeOfParallelism = 10, int boundedCapacity = 10000, int batchSize = 1000)
        {
            var bucketName = parser.GetValue(BucketNameOptionName, required: false);

            // With BucketName missing or empty, the method returns null and leaves the parser
            // untouched, so callers must handle a null result.
            if (string.IsNullOrEmpty(bucketName))
                return null;

            // A missing CanCreateBucket yields false. A value the bool converter rejects throws
            // ArgumentException, and keys are matched case-insensitively.
            var options = new VirtualBucketStorageOptions(
                bucketName: bucketName,
                canCreateBucket: parser.GetValue<bool>(CanCreateBucketOptionName, required: false),
                maxDegreeOfParallelism: maxDegreeOfParallelism,
                boundedCapacity: boundedCapacity,
                batchSize: batchSize,
                contentPrefix: GetContentPrefix(parser));

            // Runs only after the options are built, so if the code above throws, the keys stay in
            // the parser.
            RemoveMyOptionsFromParser(parser);

            return options;
        }

        private static void RemoveMyOptionsFromParser(ConnectionStringParser parser)
        {
            parser.Remove(BucketNameOptionName);
            parser.Remove(CanCreateBucketOptionName);
            parser.Remove(ContentPrefixOptionName);
        }

        private static StorageContentPrefix GetContentPrefix(ConnectionStringParser parser)
        {
            var contentPrefixValue = parser.GetValue(ContentPrefixOptionName, required: false);
            if (!string.IsNullOrEmpty(contentPrefixValue))
            {
                // Splits only on '/', dropping empty parts, so "/a//b/" gives levels a and b; a
                // backslash stays inside a level.
                return new StorageContentPrefix(
                    contentPrefixValue.Split(new[] {"/"}, StringSplitOptions.RemoveEmptyEntries));
            }

            return null;
        }
    }
}
