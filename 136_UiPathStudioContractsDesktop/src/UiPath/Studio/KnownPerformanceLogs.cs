namespace UiPath.Studio
{
    public static class KnownPerformanceLogs
    {
        public const string TelemetrySuffix = ".PerformanceLog";

        /// <summary>
        /// For example, Format("Startup") gives "Startup.PerformanceLog", which is the key and the
        /// telemetry event name.
        /// </summary>
        public static string Format(string baseName) =>
            baseName + TelemetrySuffix;

        public static readonly string Startup = Format("Startup");

        public static readonly string ProjectOpen = Format("OpenProject");
        public static readonly string DocumentOpen = Format("OpenDocument");
        public static readonly string JitCompilation = Format("JitCompilation");
    }
}
