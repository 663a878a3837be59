/*
 * Opens embedded resource streams, choosing the assembly by type parameter, Assembly or name.
 */
using System.Reflection;

namespace UiPath.ResourceBuilder.Services;

public interface IEmbeddedFileReader
{
    Stream Read<T>(string resource);
    Stream Read(Assembly assembly, string resource);
    Stream Read(string assemblyName, string resource);
}
