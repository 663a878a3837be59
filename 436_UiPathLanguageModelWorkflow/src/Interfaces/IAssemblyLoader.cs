/*
 * Loads assemblies from paths, either in bulk or one at a time in Try form; the loader is
 * disposable.
 */
using System.Reflection;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IAssemblyLoader : IDisposable
{
    IEnumerable<System.Reflection.Assembly> LoadAssemblies(IEnumerable<string> assemblyPaths);
    bool TryLoadAssembly(string assemblyPath, out Assembly assembly);
}
