namespace UiPath.Shared
{
    /// <summary>
    /// The framework a project targets; Net5, Net6 and NetFramework name the frameworks that the
    /// platform packages are kept for; NET and NETCore are the plug-ins' frameworks.
    /// </summary>
    public enum TargetFramework
    {
        Legacy,
        Windows,
        Portable,
        Net5,
        Net6,
        NetFramework,
        NET,
        NETCore
    }
}

namespace UiPath.Shared
{
    public static class TargetFrameworkExtensions
    {
        /// <summary>The framework's name as the analyzer and the tools are told it.</summary>
        public static string GetDescription(this TargetFramework targetFramework) => targetFramework.ToString();
    }
}
