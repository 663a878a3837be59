/*
 * Maps a storage type name to a function that builds a storage client from a connection string.
 * Readers and writers get that client wrapped in a JsonStorageHandler. The table is filled once in
 * the constructor, and each Create call builds a new client.
 */
using System;
using System.Collections.Generic;
using UiPath.Storage.AWS;
using UiPath.Storage.Azure;
using UiPath.Storage.Client;
using UiPath.Storage.FileSystem;
using UiPath.Storage.Minio;

namespace UiPath.DatabaseOperations.DataMigration.Storage
{
    public class DefaultStorageHandlerFactory : IStorageWriterFactory, IStorageReaderFactory
    {
        /// <summary>
        /// Keys use the dictionary's default comparer, so "Azure" matches but "azure" does not.
        /// </summary>
        private readonly Dictionary<string, Func<string, IStorageClient>> _providers =
            new Dictionary<string, Func<string, IStorageClient>>();

        public DefaultStorageHandlerFactory()
        {
            Initialize();
        }

        /// <inheritdoc />
        public IStorageReader CreateReader(string type, string connectionString)
        {
            // An unknown type name throws NotImplementedException; a null name throws from the
            // dictionary lookup itself.
            if (!_providers.TryGetValue(type, out var provider))
            {
                throw new NotImplementedException();
            }

            var source = provider.Invoke(connectionString);
            // The same handler class serves as reader and writer, and each call gets its own
            // instance over a new client.
            return new JsonStorageHandler(source);
        }

        /// <inheritdoc />
        public IStorageWriter CreateWriter(string type, string connectionString)
        {
            if (!_providers.TryGetValue(type, out var provider))
            {
                throw new NotImplementedException();
            }

            var storageClient = provider.Invoke(connectionString);
            return new JsonStorageHandler(storageClient);
        }

        /// <summary>
        /// The storage client of the type over the connection string, as the reader and the writer
        /// get it.
        /// </summary>
        public IStorageClient CreateClient(string type, string connectionString)
        {
            if (!_providers.TryGetValue(type, out var provider))
            {
                throw new NotImplementedException();
            }

            return provider.Invoke(connectionString);
        }

        private void Initialize()
        {
            _providers.Add("FileSystem", connectionString => new FileSystemStorageClient(connectionString, null));
            _providers.Add("Azure", connectionString => new AzureStorageClient(connectionString));
            // "Amazon" and "S3Compatible" both build an AmazonS3StorageClient from the connection
            // string.
            _providers.Add("Amazon", connectionString => new AmazonS3StorageClient(connectionString));
            _providers.Add("Minio", connectionString => new MinioStorageClient(connectionString));
            _providers.Add("S3Compatible", connectionString => new AmazonS3StorageClient(connectionString));
        }
    }
}
