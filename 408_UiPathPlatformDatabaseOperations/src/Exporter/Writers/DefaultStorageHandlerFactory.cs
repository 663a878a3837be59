/*
 * Builds storage readers and writers for a named storage type. Five type names are registered in
 * the constructor, each mapped to a function that creates a client from a connection string. Every
 * Create call looks up the type, builds a new client, and wraps it in a new JsonStorageHandler.
 * The two-argument overloads use the default hash algorithm and encoding.
 */
using System.Text;
using UiPath.Storage.Client;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;
using UiPath.Storage.Azure;
using UiPath.Storage.AWS;
using UiPath.Storage.FileSystem;
using UiPath.Storage.Minio;

namespace UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers
{
    /// <summary>
    /// Generic builder that provides storage connection provider based on type.  The resolution is done on the providers registered at construction.
    /// </summary>
    public class DefaultStorageHandlerFactory : IStorageWriterFactory, IStorageHandlerResolver
    {
        /// <summary>
        /// Keys use the default ordinal comparer, so type names must match exactly, including case.
        /// </summary>
        private readonly Dictionary<string, Func<string, IStorageClient>> _providers = new Dictionary<string, Func<string, IStorageClient>>();


        public DefaultStorageHandlerFactory()
        {
            Initialize();
        }

        /// <summary>
        /// Uses DefaultValues for hashing and encoding, so files match what a default reader
        /// verifies.
        /// </summary>
        public IStorageWriter CreateWriter(string type, string connectionString)
        {
            return CreateWriter(
                type, 
                connectionString,
                DefaultValues.Hashing.HashingAlgorithmName, 
                DefaultValues.Encoding);
        }

        public IStorageReader CreateReader(string type, string connectionString)
        {
            // Any unregistered type name throws NotImplementedException.
            if (!_providers.TryGetValue(type, out var provider))
            {
                throw new NotImplementedException();
            }

            return new JsonStorageHandler(
                provider(connectionString), 
                DefaultValues.Hashing.HashingAlgorithmName,
                DefaultValues.Encoding);
        }

        public IStorageWriter CreateWriter(string type, string connectionString, string hashAlgorithmName,
            Encoding encoding)
        {
            if (!_providers.TryGetValue(type, out var provider))
            {
                throw new NotImplementedException();
            }

            return new JsonStorageHandler(provider(connectionString), hashAlgorithmName, encoding);
        }

        /// <summary>
        /// Runs once from the constructor; adding the same key twice would throw. Amazon and
        /// S3Compatible both create an AmazonS3StorageClient.
        /// </summary>
        private void Initialize()
        {
            _providers.Add("FileSystem",
                (connectionString) => new FileSystemStorageClient(connectionString, null));
            _providers.Add("Azure",
                (connectionString) => new AzureStorageClient(connectionString));
            _providers.Add("Amazon",
                (connectionString) => new AmazonS3StorageClient(connectionString));
            _providers.Add("Minio",
                (connectionString) => new MinioStorageClient(connectionString));
            _providers.Add("S3Compatible",
                (connectionString) => new AmazonS3StorageClient(connectionString));
        }
    }
}
