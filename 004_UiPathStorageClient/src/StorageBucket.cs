using System;
using System.Collections.Generic;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Represents a well-known common container for storage artifacts. Also known as the top-level
    /// namespace as well as the biggest general partitioning scheme. Bucket names are case-sensitive and typically
    /// need to be globally unique as they can be referenced by any process as long as credentials are acquired.
    /// </summary>
    public sealed class StorageBucket : IEquatable<StorageBucket>
    {
        /// <summary>
        /// Name of the bucket cannot be <code>null</code>.
        /// </summary>
        public string Name { get; set; }

        /// <exclude />
        public StorageBucket()
        {
        }

        /// <summary>
        /// Constructs the object for the specified bucket name.
        /// </summary>
        /// <param name="name">Name of the bucket to set.</param>
        public StorageBucket(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Bucket-aware overload of the equality method.
        /// </summary>
        /// <param name="other">The other instance to check.</param>
        /// <returns>True if the both instances represent the same bucket.</returns>
        public bool Equals(StorageBucket other)
        {
            if (other == null) return false;
            // Comparison is case-sensitive but uses the current culture, so equality can depend on
            // the culture of the thread.
            return string.Equals(Name, other.Name, StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Bucket-aware overload of the equality method.
        /// </summary>
        /// <param name="obj">The other instance to check.</param>
        /// <returns>True if the both instances represent the same bucket.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as StorageBucket);
        }

        /// <summary>
        /// Standard hash code implementation.
        /// </summary>
        /// <returns>The hash code for the instance.</returns>
        public override int GetHashCode()
        {
            // Consistent with Equals for ordinal-equal names; a null name hashes as the seed
            // alone.
            return 539060726 + EqualityComparer<string>.Default.GetHashCode(Name);
        }

        /// <summary>
        /// Renders the bucket name.
        /// </summary>
        /// <returns>The bucket name.</returns>
        public override string ToString()
        {
            // Returns an empty string for a null name, so messages such as BucketNotFound still
            // format.
            return Name ?? "";
        }

        /// <summary>
        /// Deep-copies the instance.
        /// </summary>
        /// <returns>The new instance.</returns>
        public StorageBucket Clone()
        {
            return new StorageBucket(Name);
        }
    }
}
