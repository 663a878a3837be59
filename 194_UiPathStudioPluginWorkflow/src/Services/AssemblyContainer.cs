/*
 * Loads a set of assembly files into its own AssemblyLoadContext and resolves assembly names
 * against what it loaded. LoadAssemblies may run once per instance. It keeps one path per simple
 * name, choosing the highest version, and skips paths matching AllowedBinAssembliesRegex. It then
 * loads the rest in parallel, marks as errors the assemblies whose custom attributes cannot be
 * read, and hands the results to ProcessAssemblies. From construction on, the app domain's
 * AssemblyResolve event is answered from this context. After a non-empty load, an AssemblyLoad
 * handler warns when a .nuget assembly lands in the default context. Disposing unhooks both
 * handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Workflow.Shared.AssemblyHandling;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public sealed class AssemblyContainer : AssemblyContainerBase, IAssemblyContainer
    {
        private readonly AssemblyLoadContext _assemblyContext;
        private readonly IAppDomain _appDomain;

        /// <summary>The workflow domain's container, which its app-domain container creates inside that domain.</summary>
        public AssemblyContainer() : this(new App.Wrappers.AppDomainWrapper())
        {
        }

        public AssemblyContainer(IAppDomain appDomain)
        {
            // Every load in this instance goes into this named context, which GetType and
            // OnAssemblyResolve then consult.
            _assemblyContext = new AssemblyLoadContext("Activities Assembly Load Context");
            // The handler is hooked before anything is loaded, so until LoadAssemblies runs it
            // finds nothing and returns null.
            appDomain.AssemblyResolve += OnAssemblyResolve;
            _appDomain = appDomain;
        }

        public IReadOnlyCollection<Assembly> GetActivitiesAssemblies() =>
            _assemblyContext.GetActivitiesAssemblies();

        public Type GetType(string typeName)
        {
            // Contextual reflection makes Type.GetType resolve assembly-qualified names through
            // this context until the using variable is disposed.
            using var contextualReflectionScope = _assemblyContext.EnterContextualReflection();
            return Type.GetType(typeName);
        }

        public AssemblyLoadResult[] LoadAssemblies(string[] paths)
        {
            // Only one load is allowed per instance: a second call, or any call after disposal,
            // throws. _loaded is set before any work, so even an empty or failing call uses up
            // that single load.
            if (_loaded || IsDisposed)
            {
                throw new InvalidOperationException();
            }
            _loaded = true;
            var uniqueAssemblies = GetUniqueAssemblies(paths);
            if (uniqueAssemblies.Length == 0)
            {
                return s_emptyLoadArray;
            }
            var results = LoadFromPathsInParallel(uniqueAssemblies);
            CheckCustomAttributes(results);
            var assemblies = results.ToArray();
            // The array also holds error entries, so it is empty only when every unique path was
            // skipped or was not a loadable image.
            if (assemblies.Length == 0)
            {
                return s_emptyLoadArray;
            }
            _appDomain.AssemblyLoad += OnAssemblyLoaded;
            return ProcessAssemblies(assemblies);
        }

        private IEnumerable<AssemblyLoadInfo> LoadFromPathsInParallel(
            (AssemblyName Name, string Path)[] uniqueAssemblies)
        {
            var results = new ConcurrentBag<AssemblyLoadInfo>();
            // Work is split into index ranges of five, so 12 assemblies give [0,5), [5,10) and
            // [10,12). The bag keeps no input order.
            Parallel.ForEach(Partitioner.Create(0, uniqueAssemblies.Length, rangeSize: 5), (range) =>
            {
                for (var i = range.Item1; i < range.Item2; i++)
                {
                    var result = TryLoadResult(uniqueAssemblies[i].Path);
                    if (result is not null)
                    {
                        results.Add(result);
                    }
                }
            });
            return results;
        }

        private static (AssemblyName Name, string Path)[] GetUniqueAssemblies(string[] paths)
        {
            // Paths whose assembly name can't be read are dropped, and one path per simple name is
            // kept. Given Foo 1.0 at a.dll and Foo 2.0 at b.dll, only b.dll remains;
            // OrderByDescending is stable, so on equal versions the earlier path wins.
            return paths.Select(p => (TryGetAssemblyName(p), p)).Where(p => p.Item1 != null).
                    GroupBy(p => p.Item1.Name).Select(g => g.OrderByDescending(p => p.Item1.Version).First()).ToArray();
        }

        private static AssemblyName? TryGetAssemblyName(string path)
        {
            try
            {
                return AssemblyName.GetAssemblyName(path);
            }
            catch (BadImageFormatException)
            {
                // Silently ignore, it's a dotnet framework assembly
            }
            catch (Exception ex)
            {
                ex.Trace($"{nameof(TryGetAssemblyName)}: {path}");
            }
            return null;
        }

        private static void CheckCustomAttributes(IEnumerable<AssemblyLoadInfo> results)
        {
            foreach (var result in results)
            {
                try
                {
                    // Reading the attributes forces their types to load, so an assembly that
                    // loaded but has failing attribute types is downgraded to Error. Only Success
                    // entries are touched, so entries without an Assembly never reach the catch.
                    if (result.LoadResultType == AssemblyLoadResultType.Success)
                    {
                        _ = result.Assembly.GetCustomAttributes();
                    }
                }
                catch (Exception ex)
                {
                    result.LoadResultType = AssemblyLoadResultType.Error;
                    ex.Trace($"Failed to get custom attributes for {result.Assembly.FullName}");
                }
            }
        }

        internal Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Matching is by simple name only, so a request for any version, culture or key of Foo
            // returns the first Foo in this context.
            var shortName = new AssemblyName(args.Name).Name;
            return _assemblyContext.Assemblies.FirstOrDefault(asm => AssemblyNameCache.GetCachedShortName(asm) == shortName);
        }

        private void OnAssemblyLoaded(object sender, AssemblyLoadEventArgs args)
        {
            // Only assemblies whose location contains .nuget, compared without regard to case, go
            // on to the check.
            if (!args.LoadedAssembly.Location.Contains(".nuget", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            if (AssemblyLoadContext.GetLoadContext(args.LoadedAssembly) == AssemblyLoadContext.Default)
            {
                Trace.TraceWarning($"Unexpected load of {args.LoadedAssembly.Location} in default context");
            }
        }

        private AssemblyLoadInfo TryLoadResult(string assemblyPath)
        {
            try
            {
                // A matching path is neither loaded nor reported; for example, a path ending in
                // Newtonsoft.Json.dll returns null here.
                if (AllowedBinAssembliesRegex.Any(ex => Regex.Match(assemblyPath, ex).Success))
                {
                    return null;
                }
                return
                    new AssemblyLoadInfo(
                        _assemblyContext.LoadFromAssemblyPath(assemblyPath),
                        new AssemblyLoadResult(
                            assemblyPath,
                            AssemblyLoadResultType.Success,
                            string.Empty));
            }
            catch (BadImageFormatException)
            {
                // Silently ignore, it's a dotnet framework assembly
            }
            catch (Exception ex)
            {
                ex.Trace($"Failed to load assembly {assemblyPath}");
                // Any failure other than a bad image is kept as an Error result with no assembly
                // and with the exception message.
                return new AssemblyLoadInfo(null, new AssemblyLoadResult(assemblyPath, AssemblyLoadResultType.Error, ex.Message));
            }
            return null;
        }

        protected override void OnDisposing()
        {
            _appDomain.AssemblyResolve -= OnAssemblyResolve;
            _appDomain.AssemblyLoad -= OnAssemblyLoaded;
            base.OnDisposing();
        }

        internal static readonly string[] AllowedBinAssembliesRegex = new string[] {
            @".*Newtonsoft.Json.dll$",
            @".*System.IO.Abstractions.dll$",
            @".*[\/]+System.Activities.*",
            @".*UiPath.Workflow.dll$",
            @".*UiPath.Activities.*Contracts.dll$",
            @".*UiPath.Studio.*Api.*.dll$",
            @".*ActiproSoftware.*",
            @".*Microsoft.Xaml.*$"};
    }
}
