/*
 * Provides two disposable scopes that temporarily change an AppDomain and undo the change in
 * Dispose, so they belong in using blocks. AssemblyHelper hooks AssemblyResolve and loads any
 * unresolved assembly by simple name from one directory, caching each outcome. DomainConfigReseter
 * points the domain's APP_CONFIG_FILE at another file and clears the System.Configuration caches
 * so the new file is read. Its Dispose restores the old value and resets again.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Configuration;

namespace UiPath.Orchestrator.Helpers
{
    public sealed class AssemblyHelper : MarshalByRefObject, IDisposable
    {
        private readonly AppDomain _appDomain;
        private readonly string _directory;
        /// <summary>
        /// Keyed by simple name. It also stores null, so a name that failed once returns null later
        /// without probing the disk again.
        /// </summary>
        private readonly Dictionary<string, Assembly> _lookupCache;

        /// <summary>
        /// Probe order: for the name Foo, Foo.dll is tried before Foo.exe.
        /// </summary>
        private static readonly string[] Extensions = { ".dll", ".exe" };

        public AssemblyHelper(AppDomain appDomain, string directory)
        {
            _appDomain = appDomain;
            _directory = directory;
            _lookupCache = new Dictionary<string, Assembly>();
            // The handler runs only for assemblies that the domain's normal probing could not
            // find.
            _appDomain.AssemblyResolve += Resolve;
        }

        public void Dispose()
        {
            _appDomain.AssemblyResolve -= Resolve;
        }

        private Assembly Resolve(object sender, ResolveEventArgs args)
        {
            var aName = new AssemblyName(args.Name);
            return LoadAssembly(aName.Name);
        }

        private Assembly LoadAssembly(string assemblySimpleName)
        {
            if (_lookupCache.TryGetValue(assemblySimpleName, out var assembly))
            {
                return assembly;
            }

            string fileName = null;

            try
            {
                // FirstOrDefault(File.Exists) gives the first existing path, or null, which leaves
                // assembly null.
                fileName = Extensions
                .Select(ext => Path.Combine(_directory, assemblySimpleName + ext))
                .FirstOrDefault(File.Exists);

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    assembly = Assembly.LoadFile(fileName);
                }
            }
            catch (Exception ex)
            {
                // Load errors go to Trace.Fail and execution continues, so the result is null.
                Trace.Fail(ex.ToString());
            }

            // A null result lets the next AssemblyResolve subscriber, or the runtime's load
            // failure, take over.
            Trace.WriteLine(assembly == null
                ? $"Resolution for '{assemblySimpleName}' failed, passed down to next resolver"
                : $"Resolved '{assemblySimpleName}' to '{fileName}'");

            _lookupCache[assemblySimpleName] = assembly;
            return assembly;
        }
    }

    public sealed class DomainConfigReseter : IDisposable
    {
        private const string ConfigKey = "APP_CONFIG_FILE";
        private const BindingFlags NonPublicAndStatic = BindingFlags.Static | BindingFlags.NonPublic;

        private readonly AppDomain _domain;
        private readonly object _oldConfig;

        public DomainConfigReseter(AppDomain domain, string configPath)
        {
            _domain = domain;
            // Keeps the previous value so Dispose can restore it.
            _oldConfig = _domain.GetData(ConfigKey);
            _domain.SetData(ConfigKey, configPath);
            ResetConfigMechanism();
        }

        public void Dispose()
        {
            _domain.SetData(ConfigKey, _oldConfig);
            ResetConfigMechanism();
        }

        private static void ResetConfigMechanism()
        {
            // Clearing these static fields makes the next configuration access initialise again
            // from the current APP_CONFIG_FILE. The null-conditional calls skip any field that is
            // not found.
            typeof(ConfigurationManager).GetField("s_initState", NonPublicAndStatic)?.SetValue(null, 0);
            typeof(ConfigurationManager).GetField("s_configSystem", NonPublicAndStatic)?.SetValue(null, null);

            var typeName = "System.Configuration.ClientConfigPaths";

            // internal type needs to be handled in a slightly different way
            var internalType = typeof(ConfigurationManager)
                .Assembly
                .GetTypes()
                .FirstOrDefault(x => x.FullName == typeName);

            // ClientConfigPaths is not public, so it is found by full name among the assembly's
            // types and its cached paths are cleared as well.
            internalType?.GetField("s_current", NonPublicAndStatic)?.SetValue(null, null);
        }
    }
}
