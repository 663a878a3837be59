/*
 * Maps each StorageProvider value to a factory that builds an IStorageClient from a connection
 * string. Register returns the registry itself, so calls can be chained. Lookups for a provider
 * with no factory throw an exception, while Contains lets callers check first.
 */
using System;
using System.Collections.Generic;

using UiPath.TestManagementHub.Common.Configurations;

using UiPath.Storage.Client;

namespace UiPath.TestManagementHub.Attachment
{
    public class StorageProviderRegistry
    {
        private readonly Dictionary<StorageProvider, Func<string, IStorageClient>> _providers = new Dictionary<StorageProvider, Func<string, IStorageClient>>();

        public StorageProviderRegistry Register(StorageProvider provider, Func<string, IStorageClient> factory)
        {
            // The indexer overwrites existing entries, so registering the same provider twice
            // keeps the last factory.
            _providers[provider] = factory;

            return this;
        }

        public bool Contains(StorageProvider provider) => _providers.ContainsKey(provider);

        public Func<string, IStorageClient> GetFactory(StorageProvider provider)
        {
            // An unregistered provider raises ArgumentOutOfRangeException carrying the provider
            // value rather than returning null.
            if (!_providers.TryGetValue(provider, out var factory))
                throw new ArgumentOutOfRangeException(nameof(provider), provider, $"Unkown storage provider {provider}");

            return factory;
        }
    }
}
