/*
 * Supplies assemblies that an application domain cannot find on its own by looking in one fixed
 * directory. The constructor hooks the domain's AssemblyResolve event and Dispose unhooks it, so
 * resolving continues until the helper is disposed. For each simple name it tries a .dll file
 * first and then an .exe file. Every outcome is cached by name, including a failure, which is
 * cached as null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UiPath.Orchestrator.Helpers;

public sealed class AssemblyHelper : MarshalByRefObject, IDisposable
{
	private readonly AppDomain _appDomain;

	private readonly string _directory;

	private readonly Dictionary<string, Assembly> _lookupCache;

	private static readonly string[] Extensions = new string[2] { ".dll", ".exe" };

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
		if (_lookupCache.TryGetValue(assemblySimpleName, out var value))
		{
			return value;
		}
		string text = null;
		try
		{
			// Because of the extension order, a .dll wins when both Foo.dll and Foo.exe exist.
			text = (from path in Extensions.Select((string ext) => Path.Combine(_directory, assemblySimpleName + ext))
				where File.Exists(path)
				select path).FirstOrDefault();
			if (!string.IsNullOrWhiteSpace(text))
			{
				value = Assembly.LoadFile(text);
			}
		}
		catch (Exception ex)
		{
			// A load error is reported through Trace.Fail, and the method then continues with a
			// null result.
			Trace.Fail(ex.ToString());
		}
		Trace.WriteLine((value == null) ? ("Resolution for '" + assemblySimpleName + "' failed, passed down to next resolver") : $"Resolved '{assemblySimpleName}' to '{text}'");
		// A null result is cached as well, so a name that failed is never searched again while
		// this helper exists.
		_lookupCache[assemblySimpleName] = value;
		return value;
	}
}
