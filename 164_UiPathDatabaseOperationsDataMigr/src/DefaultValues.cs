using System.Security.Cryptography;
using System.Text;
using UiPath.Storage.Client;

namespace UiPath.DatabaseOperations.DataMigration
{
    /// <summary>
    /// Values shared by the exporter, the importer and the streams: the text encoding, the hash
    /// behind every checksum, and where an export's files are stored.
    /// </summary>
    public static class DefaultValues
    {
        /// <summary>
        /// UTF-8 without a byte-order mark, so that the bytes hashed while writing are the bytes read back.
        /// </summary>
        public static Encoding Encoding { get; } = new UTF8Encoding(false);

        /// <summary>
        /// A new MD5 instance on each read: every checksum builder owns and disposes its own.
        /// </summary>
        public static HashAlgorithm HashAlgorithm => MD5.Create();

        /// <summary>
        /// The hash algorithms a checksum may be built with, by name; MD5 unless another is chosen.
        /// </summary>
        public static class Hashing
        {
            public const string HashingAlgorithmName = "MD5";

            public static bool IsSupported(string name) => Create(name) != null;

            /// <summary>
            /// A new instance of the named algorithm (MD5, SHA1, SHA256, SHA384, SHA512; any case), or null.
            /// </summary>
            public static HashAlgorithm Create(string name) => name?.ToUpperInvariant() switch
            {
                "MD5" => MD5.Create(),
                "SHA1" => SHA1.Create(),
                "SHA256" => SHA256.Create(),
                "SHA384" => SHA384.Create(),
                "SHA512" => SHA512.Create(),
                _ => null,
            };
        }

        public static class Location
        {
            /// <summary>
            /// The files of one export live in the container, under a folder named by the export identifier;
            /// callers set the key of each file.
            /// </summary>
            public static StorageLocation GetDefaultDatabaseExportLocation(string containerName, string exportIdentifier) =>
                new StorageLocation
                {
                    Bucket = new StorageBucket(containerName),
                    ContentPrefix = new StorageContentPrefix(exportIdentifier),
                };
        }
    }
}
