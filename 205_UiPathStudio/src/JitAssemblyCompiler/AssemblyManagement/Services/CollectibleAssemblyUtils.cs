using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Services
{
    /// <summary>Collection of an assembly that can be unloaded once nothing holds it any more.</summary>
    public static class CollectibleAssemblyUtils
    {
        /// <summary>
        /// Runs the garbage collector until the weakly held assembly is gone or the time (in milliseconds) is up;
        /// an assembly that the project still uses (<paramref name="keptAssemblies"/>) is not tried. True when the
        /// assembly was collected.
        /// </summary>
        public static bool CollectAssembly(WeakReference<Assembly> assemblyReference, ISet<Assembly> keptAssemblies, int timeoutMilliseconds)
        {
            if (!assemblyReference.TryGetTarget(out var assembly))
            {
                return true;
            }

            if (keptAssemblies != null && keptAssemblies.Contains(assembly))
            {
                return false;
            }

            assembly = null;
            var stopwatch = Stopwatch.StartNew();
            do
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if (!assemblyReference.TryGetTarget(out _))
                {
                    return true;
                }

                Thread.Sleep(10);
            }
            while (stopwatch.ElapsedMilliseconds < timeoutMilliseconds);

            return false;
        }
    }
}
