using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Workflow.Shared.AssemblyHandling
{
    /// <summary>
    /// An assembly that a container loaded (null when the load failed) with the result of the load.
    /// </summary>
    public sealed class AssemblyLoadInfo : IAssemblyInfo
    {
        public AssemblyLoadInfo(Assembly assembly, AssemblyLoadResult result)
        {
            Assembly = assembly;
            Result = result;
        }

        public Assembly Assembly { get; }

        public AssemblyLoadResult Result { get; }

        public AssemblyLoadResultType LoadResultType
        {
            get => Result.ResultType;
            set => Result.ResultType = value;
        }

        public IEnumerable<Attribute> AssemblyAttributes => Assembly?.GetCustomAttributes() ?? Enumerable.Empty<Attribute>();

        public string Name => Assembly?.GetName().Name;

        public string FullName => Assembly?.FullName;

        public string Version => Assembly?.GetName().Version?.ToString();

        public IEnumerable<Type> ExportedTypes => Assembly?.GetExportedTypes() ?? Type.EmptyTypes;

        public string Path => Result.Path;
    }
}
