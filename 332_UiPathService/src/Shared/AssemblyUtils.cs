using System.Reflection;

namespace UiPath.Shared
{
    /// <summary>
    /// Versions of the running robot: the product version of the program that started the
    /// process and the file version it was installed with.
    /// </summary>
    public static class AssemblyUtils
    {
        private static Assembly ProductAssembly => Assembly.GetEntryAssembly() ?? typeof(AssemblyUtils).Assembly;

        public static string DeploymentVersion =>
            ProductAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? ProductAssembly.GetName().Version?.ToString();

        public static string InstallationVersion =>
            ProductAssembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version
            ?? ProductAssembly.GetName().Version?.ToString();
    }
}
