/*
 * Resolves failed assembly loads in this AppDomain, first from this assembly's references, then by
 * probing each dependency path for "<simple name>.dll". Init replaces the probe list; before that
 * call, only the reference lookup applies. Failures are logged and null is returned, so the
 * runtime reports the load failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;

namespace UiPath.CVLocalServer.Shared
{
    static class AssemblyResolver
    {
        /// <summary>
        /// The handler is attached by the static constructor, which runs on first use of the class,
        /// such as a call to Init.
        /// </summary>
        static AssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        public static string[] DependencyPaths { get; private set; } = new string[] { };

        public static void Init(string[] paths)
        {
            DependencyPaths = paths;
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                var referencedAssembly = Array.Find(Assembly.GetExecutingAssembly().GetReferencedAssemblies(), a => a.Name == args.Name);
                if (referencedAssembly != null)
                {
                    return Assembly.LoadFrom(referencedAssembly.CodeBase);
                }

                foreach (var dependencyPath in DependencyPaths)
                {
                    var candidateLocation = Path.Combine(dependencyPath, args.Name.Substring(0, args.Name.IndexOf(",", StringComparison.Ordinal)) + ".dll");
                    if (!string.IsNullOrEmpty(candidateLocation) && File.Exists(candidateLocation))
                    {
                        return Assembly.LoadFrom(candidateLocation);
                    }
                }

                Trace.TraceError("Failed to load assembly: {0}.", args.Name);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }

            // Null means this handler could not resolve the name.
            return null;
        }
    }
}
