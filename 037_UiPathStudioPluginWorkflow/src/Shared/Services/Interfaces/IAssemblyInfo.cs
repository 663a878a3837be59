using System;
using System.Collections.Generic;
using System.Reflection;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IAssemblyInfo
    {
        Assembly Assembly { get; }

        IEnumerable<Attribute> AssemblyAttributes { get; }

        string Name { get; }

        string FullName { get; }

        string Version { get; }

        IEnumerable<Type> ExportedTypes { get; }

        string Path { get; }
    }
}
