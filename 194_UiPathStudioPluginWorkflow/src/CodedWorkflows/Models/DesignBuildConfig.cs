/*
 * Holds the design-time build settings: a compilation interval and a Roslyn C# language version,
 * both set in the constructor and read-only to outside code.
 */
using Microsoft.CodeAnalysis.CSharp;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models
{
    internal record DesignBuildConfig
    {
        private const double DefaultCompilationInterval = 1000;

        public double CompilationInterval { get; private set; }

        public LanguageVersion LanguageVersion { get; private set; }

        public DesignBuildConfig(double compilationInterval, LanguageVersion languageVersion)
        {
            CompilationInterval = compilationInterval;
            LanguageVersion = languageVersion;
        }

        /// <summary>
        /// Each read of Default creates a new instance that pairs the 1000 interval with
        /// LanguageVersion.Latest.
        /// </summary>
        public static DesignBuildConfig Default => new(DefaultCompilationInterval, LanguageVersion.Latest);
    }
}
