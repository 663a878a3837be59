/*
 * Loads assemblies the runtime cannot find from one directory, using the requested simple name
 * plus .dll or .exe. The constructor hooks the domain's AssemblyResolve event and Dispose unhooks
 * it. Each result is cached per simple name, misses included.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UiPath.Orchestrator.Helpers
{
    public sealed class AssemblyHelper : MarshalByRefObject, IDisposable
    {
        private static readonly string[] Extensions = { ".dll", ".exe" };

        private readonly AppDomain _appDomain;
        private readonly string _directory;
        private readonly Dictionary<string, Assembly> _lookupCache;
        
        public AssemblyHelper(AppDomain appDomain, string directory)
        {
            _appDomain = appDomain;
            _directory = directory;
            _lookupCache = new Dictionary<string, Assembly>();

            _appDomain.AssemblyResolve += Resolve;
        }

        public void Dispose()
        {
            _appDomain.AssemblyResolve -= Resolve;
        }

        private Assembly Resolve(object sender, ResolveEventArgs args)
        {
            return LoadAssembly(new AssemblyName(args.Name).Name);
        }

        private Assembly LoadAssembly(string assemblySimpleName)
        {
            // A cached null counts as a hit, so a name that failed once is never probed again,
            // even if its file appears later.
            if (_lookupCache.TryGetValue(assemblySimpleName, out Assembly outcome))
                return outcome;

            string path = null;

            try
            {
                // Array order makes .dll win over .exe when both exist.
                path = Extensions.Select(ext => Path.Combine(_directory, assemblySimpleName + ext))
                                 .FirstOrDefault(File.Exists);
                if (!string.IsNullOrWhiteSpace(path))
                    outcome = Assembly.LoadFile(path);
            }
            catch (Exception ex)
            {
                Trace.Fail(ex.ToString());
            }

            Trace.WriteLine(outcome == null
                                ? $"Resolution for '{assemblySimpleName}' failed, passed down to next resolver"
                                : $"Resolved '{assemblySimpleName}' to '{path}'");
            _lookupCache[assemblySimpleName] = outcome;

            // Null tells the runtime to try the next handler.
            return outcome;
        }
    }
}
