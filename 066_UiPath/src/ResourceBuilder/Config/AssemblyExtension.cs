/*
 * Reads the product version from the assembly file's version resource and drops build metadata
 * after '+', e.g. "2.1.0-beta+abc" becomes "2.1.0-beta"; any failure yields an empty string.
 */
using System.Diagnostics;
using System.Reflection;

namespace UiPath.ResourceBuilder.Config;

public static class AssemblyExtension
{
    public static string GetVersionWithPrereleaseTag(this Assembly assembly)
    {
        try
        {
            var info = FileVersionInfo.GetVersionInfo(assembly.Location);
            return info.ProductVersion.Split('+')[0] ?? string.Empty;
        }
        catch
        {
            // ignore
        }
        return string.Empty;
    }
}
