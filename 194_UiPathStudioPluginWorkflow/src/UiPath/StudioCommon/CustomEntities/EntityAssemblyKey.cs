namespace UiPath.StudioCommon.CustomEntities;

/// <summary>
/// Names a generated custom-types assembly: the bundle it was made from, the hash of that bundle's
/// content and the assembly's name.
/// </summary>
public sealed class EntityAssemblyKey
{
    public string Name { get; set; }

    public string Hash { get; set; }

    public string AssemblyName { get; set; }

    /// <summary>The assembly name for a bundle: the bundle name as given, untrimmed.</summary>
    public static string CreateAssemblyName(string bundleName) => bundleName;
}
