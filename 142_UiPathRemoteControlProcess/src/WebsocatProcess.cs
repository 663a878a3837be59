/*
 * Starts the websocat binary found one directory above the application base, bridging the options'
 * tunnel URI to a local TCP port. The started process is placed in the caller's process group.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UiPath.Robot.Core;
using UiPath.Service.Api;

namespace UiPath.RemoteControl.Process
{
    internal sealed class WebsocatProcess : IWebsocatProcess
    {
        private const string Websocat = "robotube-websocat";

        private static string WebsocatDirectory =>
            Path.Combine(AppContext.BaseDirectory, "..");

        /// <summary>
        /// Computed once per instance; the .exe suffix is added only on Windows NT platforms.
        /// </summary>
        private readonly string WebsocatBinary =
            Path.Combine(WebsocatDirectory,
                $"{Websocat}{(Environment.OSVersion.Platform == PlatformID.Win32NT ? ".exe" : string.Empty)}");

        private readonly IProcessControl _processControl;

        public string ProcessName => Websocat;

        public bool OnlyOnePerMachine { get; }

        public WebsocatProcess(IProcessControl processControl)
        {
            _processControl = processControl;
        }

        public async Task<ISystemProcess> Start(RemoteControlOptions options, AutoKillProcessGroup processGroup, int port)
        {
            Trace.WriteLine("Websocat RunOnce");

            var args = $"--binary --exit-on-eof {options.TunnelUri} tcp:127.0.0.1:{port}";
            return await _processControl.Start(WebsocatBinary, args, processGroup);
        }
    }
}
