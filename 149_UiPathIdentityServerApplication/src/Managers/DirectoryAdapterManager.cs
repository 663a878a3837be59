/*
 * Keeps an in-memory registry of directory adapter configurations, keyed by the identifier from
 * each adapter's GetAdapterInfo. Adapters are registered by identifier, as the plug-in bootstrap
 * does, and later looked up to fetch them or their configuration entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Managers.Interfaces;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Configuration.Abstractions;

namespace UiPath.IdentityServer.Application.Managers
{
    public class DirectoryAdapterManager : IDirectoryAdapterManager
    {
        /// <summary>
        /// This is a concurrent dictionary used through IDictionary, so Add throws on a duplicate
        /// key instead of returning false.
        /// </summary>
        private readonly IDictionary<string, IDirectoryAdapterConfiguration> _directoryAdapters;
        private ILogger<DirectoryAdapterManager> _logger;

        public DirectoryAdapterManager(ILogger<DirectoryAdapterManager> logger)
        {
            _directoryAdapters = new ConcurrentDictionary<string, IDirectoryAdapterConfiguration>();
            _logger = logger;
        }

        /// <inheritdoc/>
        public void RegisterDirectoryAdapter(IDirectoryAdapterConfiguration directoryAdapter)
        {
            var info = directoryAdapter.GetAdapterInfo();
            // A duplicate identifier is logged and ignored, so the first adapter registered under
            // that identifier stays in use.
            if (_directoryAdapters.ContainsKey(info.Identifier))
            {
                _logger.LogError($"Directory adapter of type {info.Identifier} already registered.");
                return;
            }

            _directoryAdapters.Add(info.Identifier, directoryAdapter);
        }

        /// <inheritdoc/>
        public IEnumerable<string> GetAvailableDirectoryAdapters()
        {
            // Lists identifiers only; TryGetDirectoryAdapter returns the adapter itself.
            return _directoryAdapters.Keys;
        }

        /// <inheritdoc/>
        public bool TryGetDirectoryAdapter(string identifier, out IDirectoryAdapterConfiguration directoryAdapter)
        {
            return _directoryAdapters.TryGetValue(identifier, out directoryAdapter);
        }

        /// <inheritdoc/>
        public IEnumerable<ConfigurationEntry> GetDirectoryAdapterConfiguration(string identifier)
        {
            // Unlike TryGetDirectoryAdapter, this method treats an unknown identifier as an error
            // and throws ArgumentException.
            if (!_directoryAdapters.TryGetValue(identifier, out var directoryAdapter))
            {
                throw new ArgumentException($"Invalid directory adapter {identifier}");
            }

            return directoryAdapter.GetConfiguration();
        }
    }
}
