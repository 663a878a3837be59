using System.Reflection;

namespace UiPath.StudioCommon.CustomEntities;

/// <summary>
/// A generated custom-types assembly: its key, its bytes or the path where it is stored, the
/// namespace of its types, the provider that made it and, once loaded, the assembly itself. A
/// discarded one is kept only to map its name to the assembly that replaced it.
/// </summary>
public sealed class CustomTypesAssembly
{
    public EntityAssemblyKey Key { get; set; }

    public string AssemblyName => Key?.AssemblyName;

    public byte[] Bytes { get; set; }

    public string AssemblyPath { get; set; }

    public string Namespace { get; set; }

    public string ProviderName { get; set; }

    public Assembly Assembly { get; set; }

    public bool IsDiscarded { get; set; }

    public string ReplacementAssemblyName { get; set; }
}
