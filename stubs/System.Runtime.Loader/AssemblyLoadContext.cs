// Stand-in for the assembly load context of .NET: .NET Framework has one loader per application
// domain, so a context loads into the current domain and keeps the list of assemblies it loaded
// (and answers for them in GetLoadContext); unloading forgets them, since the framework cannot unload
// an assembly from a running domain.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.Runtime.Loader
{
    public class AssemblyLoadContext
    {
        private static readonly ConcurrentDictionary<Assembly, AssemblyLoadContext> Owners = new ConcurrentDictionary<Assembly, AssemblyLoadContext>();
        private readonly ConcurrentDictionary<Assembly, byte> _assemblies = new ConcurrentDictionary<Assembly, byte>();

        public AssemblyLoadContext(string name, bool isCollectible = false)
        {
            Name = name;
            IsCollectible = isCollectible;
        }

        /// <summary>The application domain's own loader: every assembly that no named context loaded.</summary>
        public static AssemblyLoadContext Default { get; } = new AssemblyLoadContext("Default");

        public string Name { get; }

        public bool IsCollectible { get; }

        public IEnumerable<Assembly> Assemblies => this == Default
            ? AppDomain.CurrentDomain.GetAssemblies().Where(a => !Owners.ContainsKey(a))
            : _assemblies.Keys;

        public static AssemblyLoadContext GetLoadContext(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            return Owners.TryGetValue(assembly, out var owner) ? owner : Default;
        }

        public Assembly LoadFromAssemblyPath(string assemblyPath)
        {
            if (!Path.IsPathRooted(assemblyPath))
            {
                throw new ArgumentException("The path must be absolute.", nameof(assemblyPath));
            }

            return Remember(Assembly.LoadFrom(assemblyPath));
        }

        public Assembly LoadFromStream(Stream assembly)
        {
            using (var buffer = new MemoryStream())
            {
                assembly.CopyTo(buffer);
                return Remember(Assembly.Load(buffer.ToArray()));
            }
        }

        /// <summary>Type lookups by name already search the whole domain here, so the scope changes nothing.</summary>
        public ContextualReflectionScope EnterContextualReflection() => new ContextualReflectionScope();

        public void Unload()
        {
            if (!IsCollectible)
            {
                throw new InvalidOperationException("The context is not collectible.");
            }

            foreach (var assembly in _assemblies.Keys)
            {
                Owners.TryRemove(assembly, out _);
            }

            _assemblies.Clear();
        }

        private Assembly Remember(Assembly assembly)
        {
            if (this != Default)
            {
                _assemblies[assembly] = 0;
                Owners[assembly] = this;
            }

            return assembly;
        }

        public struct ContextualReflectionScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
