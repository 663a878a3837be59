using System;
using System.IO;
using UiPath.CVLocalServer;

namespace UiPath.CV
{
    internal static class Helpers
    {
        /// <summary>
        /// The local (edge) server is installed when its host program lies beside the local server
        /// client assembly, where the client starts it from.
        /// </summary>
        public static bool VerifyEdgeServerInstalled()
        {
            var codeBase = typeof(CVScraper).Assembly.CodeBase;
            var folder = string.IsNullOrEmpty(codeBase) ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(new Uri(codeBase).LocalPath);
            return File.Exists(Path.Combine(folder, ServiceConfig.ServiceHostProcess));
        }
    }
}
