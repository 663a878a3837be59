using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Helpers;
using UiPath.Orchestrator.PluginBootstrap;

namespace UiPath.Orchestrator.Setup.ExtensionsValidation
{
    /// <summary>
    /// Checks that the server's extensions load: the NLog extensions that the configuration file's
    /// nlog section adds, and the secure store plug-ins that its settings name. While it lives, the
    /// domain reads the server's configuration file and resolves missing assemblies from the
    /// extension folders, as the server does.
    /// </summary>
    public sealed class ExtensionsValidator : IDisposable
    {
        private readonly string _configurationPath;
        private readonly string _nlogExtensionsPath;
        private readonly string _pluginsPath;
        private readonly HashSet<string> _excludedExtensions;
        private readonly ISettingsProvider _settingsProvider;
        private readonly AssemblyValidator _assemblyValidator = new AssemblyValidator();
        private readonly AssemblyLoader _assemblyLoader = new AssemblyLoader();
        private readonly IDisposable[] _domainHooks;

        /// <summary>
        /// Folders not given are taken from the configuration: NLog extensions from the
        /// configuration file's folder, plug-ins from its "Plugins.SecureStores.Path" setting; a
        /// relative folder is relative to the configuration file's folder.
        /// </summary>
        public ExtensionsValidator(string configurationPath, string nlogExtensionsPath, string pluginsPath, IEnumerable<string> excludedExtensions)
        {
            _configurationPath = Path.GetFullPath(configurationPath);
            if (!File.Exists(_configurationPath))
            {
                throw new FileNotFoundException($"Configuration file '{_configurationPath}' was not found.", _configurationPath);
            }

            var configurationFolder = Path.GetDirectoryName(_configurationPath);
            _settingsProvider = new ConfigurationSettingsProvider(_configurationPath);
            _nlogExtensionsPath = Path.GetFullPath(Path.Combine(configurationFolder, nlogExtensionsPath ?? string.Empty));
            _pluginsPath = Path.GetFullPath(Path.Combine(configurationFolder, pluginsPath ?? _settingsProvider.GetPluginSecureStoresPath()));
            _excludedExtensions = new HashSet<string>(excludedExtensions ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);

            var domain = AppDomain.CurrentDomain;
            _domainHooks = new IDisposable[]
            {
                new DomainConfigReseter(domain, _configurationPath),
                new AssemblyHelper(domain, _nlogExtensionsPath),
                new AssemblyHelper(domain, _pluginsPath),
            };
        }

        /// <summary>
        /// Loads every extension that is not excluded with all its types; the error lists each one
        /// that fails, a line each.
        /// </summary>
        public bool TryValidate(out string error)
        {
            var errors = new List<string>();
            var extensions = GetNLogExtensionFiles()
                .Concat(new SecureStorePluginsLocator(_pluginsPath, _settingsProvider).GetPluginFiles())
                .Where(file => !_excludedExtensions.Contains(Path.GetFileName(file)) && !_excludedExtensions.Contains(Path.GetFileNameWithoutExtension(file)));

            foreach (var file in extensions)
            {
                if (!_assemblyValidator.IsValid(file, out var invalid))
                {
                    errors.Add(invalid);
                    continue;
                }

                try
                {
                    _assemblyLoader.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    var causes = ex.LoaderExceptions.Where(cause => cause != null).Select(cause => cause.Message).Distinct();
                    errors.Add($"Extension '{file}' could not load its types: {string.Join(" ", causes)}");
                }
                catch (Exception ex)
                {
                    errors.Add($"Extension '{file}' could not be loaded: {ex.Message}");
                }
            }

            error = errors.Count == 0 ? null : string.Join(Environment.NewLine, errors);
            return errors.Count == 0;
        }

        public void Dispose()
        {
            foreach (var hook in _domainHooks.Reverse())
            {
                hook.Dispose();
            }
        }

        /// <summary>
        /// The nlog section's extensions: an "assembly" by name from the NLog extensions folder, an
        /// "assemblyFile" by its path from there.
        /// </summary>
        private IEnumerable<string> GetNLogExtensionFiles()
        {
            var document = XmlUtility.SafeLoadXmlFile(_configurationPath);
            var entries = document.SelectNodes("/configuration/*[local-name()='nlog']/*[local-name()='extensions']/*[local-name()='add']");
            foreach (XmlElement entry in entries)
            {
                var assemblyFile = entry.GetAttribute("assemblyFile");
                var assembly = entry.GetAttribute("assembly");
                if (!string.IsNullOrWhiteSpace(assemblyFile))
                {
                    yield return Path.GetFullPath(Path.Combine(_nlogExtensionsPath, assemblyFile));
                }
                else if (!string.IsNullOrWhiteSpace(assembly))
                {
                    yield return Path.Combine(_nlogExtensionsPath, assembly + ".dll");
                }
            }
        }
    }
}
