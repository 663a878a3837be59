namespace UiPath.TorvaVio.Host.Local.Infrastructure
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    using UiPath.TorvaVio.Host.Local.Infrastructure.Handlers;

    using CefSharp;
    using CefSharp.Wpf;

    using UiPath.TorvaVio.Host.Local.Infrastructure.Properties;

    /// <summary>
    /// CefSharp utility methods
    /// </summary>
    internal static class CefSharpPresenterUtils
    {
        /// <summary>
        /// Get CefSettings for our application
        /// </summary>
        /// <param name="webAppRootFolder">Web application root folder</param>
        /// <param name="webAppPrefix">An additional prefix used to change the browser URL</param>
        /// <returns></returns>
        public static CefSettings CreateSettings(
            string webAppRootFolder,
            string webAppPrefix = null)
        {
            // CodeBase is a URI, so it is parsed and its LocalPath taken to get a file-system
            // folder; the browser subprocess executable is expected next to the CefSharp assembly.
            var subprocessAssemblyFileInfo = new Uri(typeof(CefSettings).Assembly.CodeBase);
            var subprocessAssemblyFolder = Path.GetDirectoryName(subprocessAssemblyFileInfo.LocalPath);

            // Locale follows the calling thread's UI culture, so it must be set before this runs
            // to affect the browser's language.
            var settings = new CefSettings
            {
                BrowserSubprocessPath = subprocessAssemblyFolder + @"\CefSharp.BrowserSubprocess.exe",

                LogSeverity = LogSeverity.Disable,

                // Set the UI culture settings
                Locale = Thread.CurrentThread.CurrentUICulture.Name,
            };

            // Disable the GPU shader disk cache
            settings.CefCommandLineArgs.Add("disable-gpu-shader-disk-cache", "1");

            // Set the best performance args
            settings.SetOffScreenRenderingBestPerformanceArgs();

            // Custom scheme handler
            settings.RegisterScheme(new CefCustomScheme
            {
                SchemeName = LocalSchemeHandlerFactory.SchemeName,
                SchemeHandlerFactory = new LocalSchemeHandlerFactory(webAppRootFolder, webAppPrefix)
            });

            return settings;
        }

        /// <summary>
        /// Initialize CefSharp and CEF with additional command line parameters from app.config
        /// </summary>
        /// <param name="settings">CefSettings to be used for initialization</param>
        public static void InitializeCefSharp(CefSettings settings)
        {
            // Setting this enables the browser sub-process to exit automatically when the main process shuts
            // down unexpectedly. This can be helpful for automated testing or other scenarios where a sub-process
            // is at risk of becoming orphaned.
            CefSharpSettings.SubprocessExitIfParentProcessClosed = true;

            // Initialize the web environment
            bool cefInit = Cef.Initialize(settings, false, null);
            // Initialize returns false rather than throwing when CEF cannot start; the host cannot
            // run without it, so this is turned into an exception.
            if (!cefInit)
            {
                Trace.TraceError("Unable to initialize Validation Station framework");

                throw new Exception(Resources.ErrorInitializingApplication);
            }
        }

        /// <summary>
        /// Returns the path to the web application root folder
        /// </summary>
        /// <returns></returns>
        public static string GetWebAppRootFolder(string currentFolderPath, string subFolderName)
        {
            // The folder must exist up front; a missing folder would otherwise only surface later
            // as not-found errors for each request.
            var webAppRoot = Path.Combine(currentFolderPath, subFolderName);
            if (!Directory.Exists(webAppRoot))
            {
                Trace.TraceError("Missing WebApp files at " + webAppRoot);
                throw new Exception(Resources.MissingUIResourcesException);
            }

            return webAppRoot;
        }
    }
}
