/*
 * Provides assembly helpers for the generator: a fixed list of assembly references for generated
 * XAML, extraction of a short package name from a UiPath-prefixed assembly name, and loading of
 * assemblies from file paths.
 */
using System.Activities.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;


namespace UiPath.CodedWorkflowsApiGenerator.Utils;

internal static class AssemblyUtils
{
    public static List<AssemblyReference> XamlBaseAssemblyReferences = new()
    {
        new AssemblyReference("Microsoft.CSharp"),
        new AssemblyReference("System"),
        new AssemblyReference("System.Core"),
        new AssemblyReference("System.Activities"),
        new AssemblyReference("System.Data"),
        new AssemblyReference("System.Runtime.Serialization"),
        new AssemblyReference("System.ServiceModel"),
        new AssemblyReference("System.ServiceModel.Activities"),
        new AssemblyReference("System.Xaml"),
        new AssemblyReference("System.Activities"),
        new AssemblyReference("Microsoft.VisualBasic"),
        new AssemblyReference("System.Private.CoreLib"),
        new AssemblyReference("System.Data"),
        new AssemblyReference("System"),
        new AssemblyReference("System.Core"),
        new AssemblyReference("System.Xml"),
        new AssemblyReference("System.Xml.Linq"),
        new AssemblyReference("System.Xaml")
    };

    /// <summary>
    /// The capture is greedy and stops at the last dot. For UiPath.Excel.Activities it gives Excel;
    /// for UiPath.Excel.Business.Activities it gives Excel.Business. The match is unanchored and
    /// ignores case, so the pattern can match anywhere in the name.
    /// </summary>
    private static readonly Regex ActivityPackageNameRegex =
        new("UiPath\\.(.*)\\..*", RegexOptions.Compiled | RegexOptions.IgnoreCase);

    public static bool TryExtractPackageName(string assemblyName, out string shortPackageName)
    {
        var matches = ActivityPackageNameRegex.Match(assemblyName);

        if (!matches.Success)
        {
            // On failure the out value is the empty string rather than null.
            shortPackageName = string.Empty;
            return false;
        }

        shortPackageName = matches.Groups[1].Value;
        return true;
    }

    public static IEnumerable<Assembly> LoadAssemblies(IEnumerable<string> assemblies)
    {
        List<Assembly> resultList = new();
        foreach (var assemblyPath in assemblies)
        {
            try
            {
                // Each path is loaded on its own, so a failing path only writes its exception to
                // the console and the rest still load. The result keeps input order with the
                // failures left out.
                var assembly = Assembly.LoadFrom(assemblyPath);
                resultList.Add(assembly);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        return resultList;
    }
}
