/*
 * Entry point that runs on a single-threaded COM apartment thread and passes the command-line
 * arguments unchanged to HostLauncher.Launch.
 */
using System;

namespace UiPath.Terminal.Host
{
    static class Program
    {
        [STAThread]
        static void Main(params string[] args)
        {
            UiPath.Terminal.Host.Common.HostLauncher.Launch(args);
        }
    }
}
