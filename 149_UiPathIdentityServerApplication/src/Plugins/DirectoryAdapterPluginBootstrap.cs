/*
 * Loads the directory adapter plug-in assemblies named in settings and registers each concrete
 * adapter type they contain with the directory adapter manager. RegisterPlugins splits the
 * configured list into file names and resolves each against the executing assembly's folder and
 * the configured sub-folder. AddPlugIn loads each file, finds suitable adapter types, creates one
 * instance of each and registers it. Failures are logged per file or per type and then skipped, so
 * a bad file or type does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Helpers;
using UiPath.IdentityServer.Application.Managers.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;

namespace UiPath.IdentityServer.Application.Plugins
{
    public class DirectoryAdapterPluginBootstrap
    {
        private readonly IDirectoryAdapterManager _directoryAdapterManager;
        private readonly ILogger<DirectoryAdapterPluginBootstrap> _logger;
        private readonly IHostEnvironment _environment;
        private readonly AppSettings _settings;

        public DirectoryAdapterPluginBootstrap(IDirectoryAdapterManager directoryAdapterManager, ILogger<DirectoryAdapterPluginBootstrap> logger, IHostEnvironment environment, AppSettings settings)
        {
            _directoryAdapterManager = directoryAdapterManager;
            _logger = logger;
            _environment = environment;
            _settings = settings;
        }

        public void RegisterPlugins()
        {
            var plugInNames = _settings.DirectoryAdapterPlugins;
            // With no configured plug-in list, nothing is loaded and nothing is logged.
            if (string.IsNullOrEmpty(plugInNames)) return;

            // Entries may be separated by commas or semicolons, and empty entries vanish:
            // "A.dll;;B.dll," yields A.dll and B.dll.
            var plugInsName = plugInNames.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            var folder = _settings.DirectoryAdapterFolder;

            foreach (var pluginName in plugInsName)
            {
                // Names are trimmed, so " B.dll" with folder Adapters resolves to the assembly
                // folder, then Adapters, then B.dll. A null folder puts plug-ins beside the
                // assembly.
                var pluginPath = Path.Combine(GetRootPath(), folder ?? string.Empty, pluginName.Trim());
                AddPlugIn(pluginPath);
            }
        }

        /// <summary>
        /// Plug-ins resolve from the executing assembly's folder even when the host's content root
        /// differs; the difference is only logged.
        /// </summary>
        private string GetRootPath()
        {
            var assemblyDirectory = AssemblyHelper.GetAssemblyDirectory();
            var contentRoot = _environment.ContentRootPath;
            if (assemblyDirectory != contentRoot)
            {
                _logger.LogInformation("Assembly path [" + assemblyDirectory + "] is different from content root path [" + contentRoot + "]");
            }

            return assemblyDirectory;
        }

        private void AddPlugIn(string pluginPath)
        {
            // A missing file is logged and skipped before any load is attempted.
            if (!File.Exists(pluginPath))
            {
                _logger.LogError("Invalid plug-in path " + pluginPath);
                return;
            }

            Assembly plugin;
            IEnumerable<Type> directoryAdapterTypes;
            try
            {
                // LoadFile loads the assembly from this exact path. Any load failure is logged and
                // the file is skipped.
                plugin = Assembly.LoadFile(pluginPath);
            }
            catch (Exception exception)
            {
                _logger.LogError("Could not load plugin " + pluginPath, exception);
                return;
            }

            try
            {
                // plugin.GetTypes() runs here, inside the try. The Where filter runs later, when
                // Any and foreach enumerate it.
                directoryAdapterTypes = GetTypes(plugin);
            }
            catch (ReflectionTypeLoadException exception)
            {
                _logger.LogError("Failed to read directory adapter types from " + pluginPath, exception);
                return;
            }

            // An assembly with no matching types is logged as an error and registers nothing.
            if (directoryAdapterTypes == null || !directoryAdapterTypes.Any())
            {
                _logger.LogError("No directory adapter types found in " + pluginPath);
                return;
            }

            foreach (var directoryAdapterType in directoryAdapterTypes)
            {
                try
                {
                    // The type filter guarantees a public parameterless constructor. An exception
                    // from the constructor or from registration is logged, and the loop moves on
                    // to the next type.
                    var directoryAdapter = (IDirectoryAdapterConfiguration) directoryAdapterType.GetConstructor(Type.EmptyTypes).Invoke(Array.Empty<object>());
                    _directoryAdapterManager.RegisterDirectoryAdapter(directoryAdapter);
                }
                catch (Exception exception)
                {
                    _logger.LogError($"Failed to initialize directory adapter {directoryAdapterType} from {pluginPath}", exception);
                }
            }
        }

        /// <summary>
        /// Keeps concrete, non-generic types assignable to IDirectoryAdapterConfiguration that have
        /// a public parameterless constructor, which AddPlugIn needs in order to create them.
        /// </summary>
        private static IEnumerable<Type> GetTypes(Assembly plugin)
        {
            return plugin.GetTypes()
                         .Where(t => typeof(IDirectoryAdapterConfiguration).IsAssignableFrom(t) &&
                                     !t.IsAbstract &&
                                     !t.ContainsGenericParameters &&
                                     t.GetConstructor(Type.EmptyTypes) != null);
        }
    }
}
