using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using UiPath.Shared;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Core.Plugins;

/// <summary>
/// Finds the plug-ins in the plug-ins folder (each assembly in it and its sub-folders that names its
/// category in an assembly metadata attribute "PluginCategory"), reading their attributes without
/// running them. A plug-in whose framework the profile does not load is left out. The display
/// name and description come from the metadata "PluginDisplayName" and "PluginDescription" (else
/// the assembly's title and description); "PluginIcons" names the icons' resource dictionary.
/// </summary>
public class PluginScanner
{
    public const string PluginsFolderName = "Plugins";

    public delegate PluginScanner Factory(IProfile profile);

    private readonly PluginFilter _filter;

    public PluginScanner(IProfile profile)
    {
        _filter = new PluginFilter(profile);
    }

    public string PluginsDirectory { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PluginsFolderName);

    public IReadOnlyList<PluginScanResult> GetPlugins()
    {
        if (!Directory.Exists(PluginsDirectory))
        {
            return Array.Empty<PluginScanResult>();
        }

        var results = new List<PluginScanResult>();
        foreach (var file in Directory.EnumerateFiles(PluginsDirectory, "*.dll", SearchOption.AllDirectories))
        {
            var metadata = ReadMetadata(file);
            if (metadata != null && _filter.ShouldLoadTargetFramework(metadata.TargetFramework))
            {
                results.Add(new PluginScanResult(metadata));
            }
        }

        return results;
    }

    /// <summary>The plug-in's metadata; null for a file that is no assembly or names no category.</summary>
    internal static PluginMetadata ReadMetadata(string file)
    {
        IList<CustomAttributeData> attributes;
        AssemblyName name;
        try
        {
            var assembly = Assembly.ReflectionOnlyLoadFrom(file);
            name = assembly.GetName();
            attributes = CustomAttributeData.GetCustomAttributes(assembly);
        }
        catch (Exception e) when (e is BadImageFormatException || e is FileLoadException || e is IOException)
        {
            return null;
        }

        var values = new Dictionary<string, string>();
        foreach (var attribute in attributes.Where(a => a.AttributeType.FullName == typeof(AssemblyMetadataAttribute).FullName))
        {
            values[(string)attribute.ConstructorArguments[0].Value] = (string)attribute.ConstructorArguments[1].Value;
        }

        if (!values.TryGetValue("PluginCategory", out var category))
        {
            return null;
        }

        string Single(Type attributeType) => attributes
            .FirstOrDefault(a => a.AttributeType.FullName == attributeType.FullName)?.ConstructorArguments.FirstOrDefault().Value as string;

        values.TryGetValue("PluginIcons", out var icons);
        return new PluginMetadata
        {
            Key = name.Name,
            FileName = file,
            Category = category,
            TargetFramework = ToTargetFramework(Single(typeof(TargetFrameworkAttribute))),
            UiMetadata = new PluginUiMetadata
            {
                DisplayName = values.TryGetValue("PluginDisplayName", out var displayName) ? displayName : Single(typeof(AssemblyTitleAttribute)) ?? name.Name,
                Description = values.TryGetValue("PluginDescription", out var description) ? description : Single(typeof(AssemblyDescriptionAttribute)),
                GetIconDictionaryPackUri = icons == null ? null : _ => $"pack://application:,,,/{name.Name};component/{icons}"
            }
        };
    }

    /// <summary>".NETFramework,Version=..." is the .NET Framework, ".NETCoreApp" .NET; none or another is unknown (null).</summary>
    internal static TargetFramework? ToTargetFramework(string frameworkName)
    {
        if (frameworkName == null)
        {
            return null;
        }

        if (frameworkName.StartsWith(".NETFramework", StringComparison.OrdinalIgnoreCase))
        {
            return TargetFramework.NetFramework;
        }

        return frameworkName.StartsWith(".NETCoreApp", StringComparison.OrdinalIgnoreCase) ? TargetFramework.NET : null;
    }
}
