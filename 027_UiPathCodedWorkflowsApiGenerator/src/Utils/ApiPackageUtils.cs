/*
 * Holds the naming rules for a generated package's folders and files. For a package named Excel,
 * the class is ExcelService, the interface IExcelService, the source Excel.cs, the metadata
 * ExcelServiceMetadata.json and the registry ExcelRegistry. For an activity named Click, the XAML
 * is _InternalClick.xaml and the error log is _ErrorClick.log.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.CodedWorkflowsApiGenerator.Utils;

[ExcludeFromCodeCoverage]
public static class ApiPackageUtils
{
    public const string ServiceDirectoryName = "Services";
    public const string GeneratedXamlsDirectoryname = "GeneratedXamls";
    public const string MetadataDirectoryName = "Metadata";
    public const string ApiUtilsDirectoryName = "Utils";
    public const string ErrorsDirectoryName = "Errors";
    public const string SourcesDirectoryName = "GeneratedSources";

    public static string ServiceClassName(string packageName)
    {
        return $"{packageName}Service";
    }

    public static string ServiceInterfaceName(string packageName)
    {
        // The interface name is built from ServiceClassName, so changing the class pattern also
        // changes this name.
        return $"I{ServiceClassName(packageName)}";
    }

    public static string SourceFileName(string packageName)
    {
        return $"{packageName}.cs";
    }

    public static string XamlFileName(string activityName)
    {
        return $"_Internal{activityName}.xaml";
    }
    
    public static string ErrorFileName(string activityName)
    {
        return $"_Error{activityName}.log";
    }

    public static string MetadataFileName(string packageName)
    {
        return $"{ServiceClassName(packageName)}Metadata.json";
    }

    public static string RegistryName(string packageName)
    {
        return $"{packageName}Registry";
    }
}
