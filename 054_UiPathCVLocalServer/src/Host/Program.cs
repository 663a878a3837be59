/*
 * Entry point; passes the command-line arguments unchanged to HostLauncher.Launch.
 */
using System;
using UiPath.CVLocalServer.Core;

namespace UiPath.CVLocalServer.Host;

internal static class Program
{
    [STAThread]
    private static void Main(params string[] args)
    {
        HostLauncher.Launch(args);
    }
}
