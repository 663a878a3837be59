/*
 * Resolves assemblies the runtime cannot find by itself, using a handler on the current
 * AppDomain's AssemblyResolve event. The handler is hooked the first time the class is touched. A
 * request first reuses a loaded assembly with the same simple name. Resource assemblies are looked
 * up in a culture folder, and any other name is probed as a .dll in each dependency path in order.
 * Init only replaces that path list, so it must run before a failing load for the paths to be
 * searched.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UiPath.Terminal.Host
{
	/// <summary>
	/// Helper class used to resolve assemblies specific to Terminal Library that might be located in one of the configured dependency paths
	/// </summary>
	internal static class AssemblyResolver
	{
		/// <summary>
		/// Runs once, on first use of the class such as an Init call; the handler is subscribed
		/// before Init's body assigns the paths.
		/// </summary>
		static AssemblyResolver() => AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

		/// <summary>
		/// Starts as an empty array so a resolve request arriving before Init skips the path loop
		/// instead of failing on null.
		/// </summary>
		public static string[] DependencyPaths { get; private set; } = Array.Empty<string>();

		public static void Init(string[] paths) => DependencyPaths = paths;

		private static Assembly? CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			try
			{
				var requestedAssemblyName = new AssemblyName(args.Name);
				Trace.TraceInformation("TerminalHostAssemblyResolver: got request to resolve {0}, {1}", requestedAssemblyName.Name, requestedAssemblyName.Version);

				// Matches on simple name only, so a loaded copy with a different version is
				// returned; if two loaded assemblies share the name, SingleOrDefault throws and
				// the outer catch returns null.
				var existingLoadedAssembly = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(assembly => assembly.GetName().Name == requestedAssemblyName.Name);
				if (existingLoadedAssembly != null)
				{
					Trace.TraceInformation("TerminalHostAssemblyResolver: Assembly already loaded");
					return existingLoadedAssembly;
				}
				// Resource requests never reach the dependency paths; a miss in the culture folder
				// returns null.
				if (requestedAssemblyName.Name.EndsWith(".resources"))
					return ResolveResourceAssemby(requestedAssemblyName);

				foreach (var p in DependencyPaths)
				{
					string location = Path.Combine(p, requestedAssemblyName.Name + ".dll");
					if (!string.IsNullOrEmpty(location) && File.Exists(location))
					{
						try
						{
							Trace.TraceInformation("TerminalHostAssemblyResolver: attempting to load assembly {0} from {1}", requestedAssemblyName.Name, location);
							// A load failure is logged and the loop moves to the next path, so the
							// first path holding a loadable file wins.
							var assembly = Assembly.LoadFile(location);
							Trace.TraceInformation("TerminalHostAssemblyResolver: loaded assembly {0} from {1}", assembly.FullName, location);
							return assembly;
						}
						catch (Exception ex)
						{
							Trace.TraceWarning("TerminalHostAssemblyResolver: Failed loading assembly {0} from location='{1}'. Exception: {2}", args.Name, location, ex);
						}
					}
				}

				Trace.TraceError("TerminalHostAssemblyResolver: Failed loading assembly: {0}. Not found in known paths.", args.Name);
				return null;
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.ToString());
				return null;
			}
		}

		private static Assembly? ResolveResourceAssemby(AssemblyName assemblyName)
		{
			// For example, a request for Foo.resources with culture de probes
			// BaseDirectory/de/Foo.resources.dll.
			var location = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyName.CultureName, assemblyName.Name + ".dll");
			Trace.TraceInformation("TerminalHostAssemblyResolver: attempting to locate resource assembly {0} in {1}", assemblyName.Name, location);
			if (File.Exists(location))
			{
				var assembly = Assembly.LoadFile(location);
				Trace.TraceInformation("TerminalHostAssemblyResolver: loaded assembly {0} from {1}", assembly.FullName, location);
				return assembly;
			}
			return null;
		}
	}
}
