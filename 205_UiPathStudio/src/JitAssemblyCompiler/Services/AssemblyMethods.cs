using System.Reflection;
using UiPath.Studio.JitAssemblyCompiler.Interfaces;

namespace UiPath.Studio.JitAssemblyCompiler.Services
{
    public sealed class AssemblyMethods : IAssemblyMethods
    {
        public AssemblyName GetAssemblyName(string path) => AssemblyName.GetAssemblyName(path);
    }
}
