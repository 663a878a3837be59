/*
 * Resolves assemblies the runtime fails to find, first by matching a referenced assembly's name
 * and then by probing the configured folders for a DLL. The handler is registered when the class
 * is first used, which the host's InitDependencies call brings about.
 */
using NLog;
using System;
using System.IO;
using System.Reflection;

namespace UiPath.Vision.Host
{
    internal class AssemblyResolver
    {
        public static string[] DependencyPaths { get; private set; } = new string[0];

        static AssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        public static void Init(string[] paths)
        {
            DependencyPaths = paths;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var execAssembly = Assembly.GetExecutingAssembly();
                // Matches only when the requested name equals a referenced assembly's simple name
                // exactly, so a request carrying a full display name skips this branch.
                var assemblyName = Array.Find(execAssembly.GetReferencedAssemblies(), a => a.Name == args.Name);
                if (assemblyName != null)
                {
                    return Assembly.LoadFrom(assemblyName.CodeBase);
                }

                foreach (var dependenciesPath in DependencyPaths)
                {
                    // Keeps the text before the first comma, so "Foo, Culture=neutral" becomes
                    // Foo.dll, tried in each folder in order; a name without a comma makes
                    // Substring throw, which ends in the logged null below.
                    var assemblyPath = Path.Combine(dependenciesPath, args.Name.Substring(0, args.Name.IndexOf(","))+ ".dll");
                    if (!string.IsNullOrEmpty(assemblyPath) && File.Exists(assemblyPath))
                    {
                        return Assembly.LoadFrom(assemblyPath);
                    }
                }
                LogManager.GetCurrentClassLogger().Error("Failed to load assembly: {0}.", args.Name);
                return null;
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e, "Failed to load assembly: {0}.", args.Name);
                return null;
            }
        }
    }
}
