/*
 * Holds the product version, application version and build date read from one assembly. These stay
 * null or default until RegisterAssembly is called.
 */
using System;
using System.Reflection;

namespace UiPath.Core.Helpers
{
    public static class VersionConfig
    {
        private const string VersionPrefix = "20";

        public static string ProductVersion { get; private set; }
        public static string ApplicationVersion { get; private set; }
        public static DateTime BuildDate { get; private set; }

        public static void RegisterAssembly(Assembly assembly)
        {
            // Both versions get the "20" prefix, so a version of 18.4.0 reads as 2018.4.0.
            ProductVersion = $"{VersionPrefix}{assembly.GetVersionWithPrereleaseTag()}";
            ApplicationVersion = $"{VersionPrefix}{assembly.GetName().Version}";
            // .Date drops the time of day from the linker timestamp.
            BuildDate = assembly.GetLinkerTime().Date;
        }
    }
}
