using System;
using System.Diagnostics.Contracts;
using System.Reflection;

namespace UiPath.Orchestrator.Core.Helpers
{
    /// <summary>
    /// Holds version strings and build date set once at startup from the registered assembly.
    /// </summary>
    public static class VersionConfig
    {
        private const string VersionPrefix = "20";

        /// <summary>
        /// Gets the product version of the represented assembly.
        /// </summary>
        /// <value>
        /// The product version.
        /// </value>
        [Pure]
        public static string ProductVersion { get; private set; }

        /// <summary>
        /// Gets the application version.
        /// </summary>
        /// <value>
        /// The application version containing all four components.
        /// </value>
        [Pure]
        public static string ApplicationVersion { get; private set; }

        /// <summary>
        /// Gets the build date.
        /// </summary>
        /// <value>
        /// Build date - date when the build was compiled.
        /// </value>
        [Pure]
        public static DateTime BuildDate { get; private set; }

        public static void RegisterAssembly(Assembly assembly)
        {
            // The prefix is prepended as text, so "21.10" becomes "2021.10".
            ProductVersion = VersionPrefix + assembly.GetVersionWithPrereleaseTag();
            ApplicationVersion = $"{VersionPrefix}{assembly.GetName().Version}";
            // When the link time cannot be read, the build date is DateTime.MinValue.
            BuildDate = assembly.GetLinkerTime().Date;
        }

    }
}
