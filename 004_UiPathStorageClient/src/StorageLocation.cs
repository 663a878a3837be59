using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UiPath.Storage.Client
{
    /// <summary>
    /// Location of a storage artifact either in the remote or in the local storage. The path will always be normalized
    /// to the specific storage implementation.
    /// </summary>
    public sealed class StorageLocation : IEquatable<StorageLocation>
    {
        /// <summary>
        /// Bucket in which the storage object has been serialized.
        /// </summary>
        public StorageBucket Bucket { get; set; }

        /// <summary>
        /// Full path to the definition of the object. A content prefix is like a common folder in which all objects are created.
        /// </summary>
        public StorageContentPrefix ContentPrefix { get; set; }

        /// <summary>
        /// Key of the artifact (i.e. filename or registry key name or a container for a set of other keys).
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Check if this is a root directory in a container (i.e. doesn't have a key and a content prefix.
        /// </summary>
        public bool IsRootContainer => string.IsNullOrEmpty(Key) && (ContentPrefix?.Levels.All(string.IsNullOrEmpty) ?? true);

        /// <summary>
        /// Location-aware overload of the equality method.
        /// </summary>
        /// <param name="other">The other instance to check.</param>
        /// <returns>True if all the artifacts in both instances are the same.</returns>
        public bool Equals(StorageLocation other)
        {
            if (other == null) return false;
            // Keys are compared case-sensitively using the current culture. The prefix is compared
            // level by level, so a null prefix differs from an empty one.
            return Equals(Bucket, other.Bucket) && Equals(ContentPrefix, other.ContentPrefix) && string.Equals(Key, other.Key, System.StringComparison.CurrentCulture);
        }

        public override int GetHashCode()
        {
            var hashCode = -740374007;
            hashCode = hashCode * -1521134295 + EqualityComparer<StorageBucket>.Default.GetHashCode(Bucket);
            hashCode = hashCode * -1521134295 + EqualityComparer<StorageContentPrefix>.Default.GetHashCode(ContentPrefix);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Key);
            return hashCode;
        }

        public override bool Equals(object obj) => Equals(obj as StorageLocation);

        public override string ToString()
        {
            // Meant for diagnostics. It ends with a newline and is not a path; use ToPath for a
            // path.
            return $"Bucket: {Bucket}, Prefix: {ContentPrefix}, Key: {Key}\n";
        }

        /// <summary>
        /// Joins the non-empty prefix levels and the key with the separator. Without a key, the
        /// result ends with the separator so that it names a directory. For example, levels "a" and
        /// "b" with no key give "a/b/", while the same levels with key "f" give "a/b/f". An empty
        /// location gives "".
        /// </summary>
        public string ToPath(char pathSeparator = '/')
        {
            var buffer = new StringBuilder();

            foreach (var segment in ContentPrefix?.Levels.Select(x => PathSegmentCleanup(x, pathSeparator)).Where(x => x.Length > 0) ?? Enumerable.Empty<string>())
            {
                AppendPath(buffer, segment, pathSeparator);
            }

            var lastSegment = PathSegmentCleanup(Key, pathSeparator);
            if (lastSegment.Length > 0)
            {
                AppendPath(buffer, lastSegment, pathSeparator);
            }
            else if (buffer.Length > 0)
            {
                buffer.Append(pathSeparator);
            }

            return buffer.ToString();
        }

        private static void AppendPath(StringBuilder buffer, string segment, char pathSeparator)
        {
            if (buffer.Length > 0) buffer.Append(pathSeparator);
            buffer.Append(segment);
        }

        private static string PathSegmentCleanup(string segment, char pathSeparator)
        {
            segment = (segment ?? string.Empty).Trim();
            if (segment.Length == 0) return string.Empty;

            // Only "/" and "\" are normalized into each other; with any other separator the
            // slashes in a segment are left as they are.
            segment =
                (pathSeparator == '/') ? segment.Replace('\\', '/') :
                (pathSeparator == '\\') ? segment.Replace('/', '\\') :
                segment;

            // Separators at either end are removed so that joining never doubles them. Separators
            // inside a segment stay, so one level can add several path parts.
            return segment.Trim(pathSeparator);
        }

        /// <summary>
        /// Creates a deep copy of the current instance.
        /// </summary>
        /// <returns>A newly allocated instance.</returns>
        public StorageLocation Clone()
        {
            // The key is a string and is shared rather than copied, while the bucket and prefix
            // are new instances.
            return new StorageLocation
            {
                Bucket = Bucket?.Clone(),
                ContentPrefix = ContentPrefix?.Clone(),
                Key = Key,
            };
        }
    }
}
