/*
 * Parameters for access-info calls: an access mode, optional start and expiry times, and a content
 * type.
 */
using System;

namespace UiPath.Storage.Client
{
    public sealed class StorageAccessPolicy
    {
        public StorageAccessMode AccessPolicyMode { get; set; }

        public DateTimeOffset? SharedAccessStartTime { get; set; }
        public DateTimeOffset? SharedAccessExpiryTime { get; set; }
        public string ContentType { get; set; }
    }
}
