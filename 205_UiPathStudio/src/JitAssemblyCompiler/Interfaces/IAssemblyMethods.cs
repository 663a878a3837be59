using System.Reflection;

namespace UiPath.Studio.JitAssemblyCompiler.Interfaces
{
    /// <summary>
    /// Reads the name of an assembly file without loading it.
    /// </summary>
    public interface IAssemblyMethods
    {
        AssemblyName GetAssemblyName(string path);
    }
}
