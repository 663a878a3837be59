// Stand-in for the browser library's process-wide set-up: initializes once per process; no
// browser process is started.
using System.Collections.Generic;

namespace CefSharp
{
    public enum LogSeverity
    {
        Default = 0,
        Verbose = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Disable = 99,
    }

    public interface IBrowserProcessHandler
    {
    }

    public class CefCustomScheme
    {
        public string SchemeName { get; set; }
        public ISchemeHandlerFactory SchemeHandlerFactory { get; set; }
    }

    public abstract class CefSettingsBase
    {
        public string BrowserSubprocessPath { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public string CachePath { get; set; }
        public string Locale { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
        public IList<CefCustomScheme> CefCustomSchemes { get; } = new List<CefCustomScheme>();

        public void RegisterScheme(CefCustomScheme scheme) => CefCustomSchemes.Add(scheme);

        /// <summary>Turns off what an off-screen browser does not need.</summary>
        public void SetOffScreenRenderingBestPerformanceArgs()
        {
            CefCommandLineArgs["disable-gpu-compositing"] = "1";
            CefCommandLineArgs["enable-begin-frame-scheduling"] = "1";
        }
    }

    public static class CefSharpSettings
    {
        public static bool ShutdownOnExit { get; set; }
        public static bool SubprocessExitIfParentProcessClosed { get; set; }
    }

    public static class Cef
    {
        private static bool s_initialized;

        public static void EnableHighDPISupport()
        {
        }

        /// <summary>Once per process: a second call answers false.</summary>
        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            if (s_initialized)
                return false;
            s_initialized = true;
            return true;
        }
    }
}
