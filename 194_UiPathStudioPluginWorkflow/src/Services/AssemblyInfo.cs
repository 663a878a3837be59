using System.Reflection;
using UiPath.Studio.Shared.Assemblies;
using static UiPath.Shared.ExceptionMethods;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    // Avoid changing to a record type until the following bug is fixed:
    // https://developercommunity.visualstudio.com/t/avoid-using-records-for-deserializing/1351202
    public sealed class AssemblyInfo : IAssemblyInfo
    {
        private readonly AssemblyName _assemblyName;
        private readonly Lazy<IEnumerable<Type>> _exportedTypes;

        public IEnumerable<Type> ExportedTypes => _exportedTypes?.Value;
        public Assembly Assembly { get; }
        public string Path { get; }
        public string Name => _assemblyName.Name;
        public string FullName => _assemblyName.FullName;
        public string Version => _assemblyName.Version.ToString();
        public IEnumerable<Attribute> AssemblyAttributes { get; private set; }

        public AssemblyInfo(Assembly assembly) : this(assembly, assembly.Location)
        {
        }

        public AssemblyInfo(Assembly assembly, string path)
        {
            Assembly = assembly;
            AssemblyAttributes = assembly.GetCustomAttributes();
            _exportedTypes = new Lazy<IEnumerable<Type>>(GetExportedTypes);
            Path = path;
            _assemblyName = new AssemblyName(assembly.FullName);
        }

        public override string ToString() => $"Name: {Name}, Version: {Version}, Path: {Path}";

        private IEnumerable<Type> GetExportedTypes()
        {
            try { return Assembly?.GetExportedTypes() ?? Enumerable.Empty<Type>(); }
            catch (Exception e) { e.Trace(); return Enumerable.Empty<Type>(); }
        }
    }
}
