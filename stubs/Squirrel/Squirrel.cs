// Stand-in for the Squirrel installer and updater library: the install hooks that the installer
// starts the application with (--squirrel-install VERSION, --squirrel-updated VERSION,
// --squirrel-uninstall VERSION, --squirrel-firstrun), the update manager's application folder
// (the parent of the running version's folder) and its Start-menu and desktop shortcuts, kept as
// plain shortcut files that name the executable. The taskbar is Windows' own and is not rebuilt:
// nothing is pinned here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Squirrel
{
    [Flags]
    public enum ShortcutLocation
    {
        StartMenu = 1 << 0,
        Desktop = 1 << 1,
        Startup = 1 << 2,
        AppRoot = 1 << 3,
    }

    public static class SquirrelAwareApp
    {
        /// <summary>
        /// Runs the hook that the first argument names, with the version that follows it. The
        /// install, update and uninstall hooks end the process in the library; here they return,
        /// and the caller decides.
        /// </summary>
        public static void HandleEvents(
            Action<Version> onInitialInstall = null,
            Action<Version> onAppUpdate = null,
            Action<Version> onAppObsoleted = null,
            Action<Version> onAppUninstall = null,
            Action onFirstRun = null,
            string[] arguments = null)
        {
            var args = arguments ?? Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (args.Length == 0)
                return;

            Version version = null;
            if (args.Length > 1)
                Version.TryParse(args[1], out version);

            switch (args[0])
            {
                case "--squirrel-install":
                    onInitialInstall?.Invoke(version);
                    break;
                case "--squirrel-updated":
                    onAppUpdate?.Invoke(version);
                    break;
                case "--squirrel-obsolete":
                    onAppObsoleted?.Invoke(version);
                    break;
                case "--squirrel-uninstall":
                    onAppUninstall?.Invoke(version);
                    break;
                case "--squirrel-firstrun":
                    onFirstRun?.Invoke();
                    break;
            }
        }
    }

    /// <summary>A shortcut to an executable, saved as a file that names its target.</summary>
    public class ShellLink
    {
        public string Target { get; set; }

        public string ShortCutFile { get; set; }

        public string AppUserModelId { get; private set; }

        public void SetAppUserModelId(string appId) => AppUserModelId = appId;

        public void Save()
        {
            var folder = Path.GetDirectoryName(ShortCutFile);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllLines(ShortCutFile, new[] { Target, AppUserModelId ?? string.Empty });
        }
    }

    public class UpdateManager : IDisposable
    {
        private readonly string _updateUrlOrPath;

        public UpdateManager(string urlOrPath, string applicationName = null, string rootDirectory = null)
        {
            _updateUrlOrPath = urlOrPath;
            ApplicationName = applicationName ?? Path.GetFileNameWithoutExtension(
                AppDomain.CurrentDomain.FriendlyName);
            // The installed layout is ROOT/app-VERSION/the executable.
            RootAppDirectory = rootDirectory ?? Path.GetDirectoryName(
                AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        }

        public string ApplicationName { get; }

        public string RootAppDirectory { get; }

        public Dictionary<ShortcutLocation, ShellLink> GetShortcutsForExecutable(string exeName, ShortcutLocation locations)
        {
            var target = Path.Combine(RootAppDirectory, exeName);
            return EachLocation(locations).ToDictionary(
                location => location,
                location => new ShellLink { Target = target, ShortCutFile = ShortcutPath(exeName, location) });
        }

        public void RemoveShortcutsForExecutable(string exeName, ShortcutLocation locations)
        {
            foreach (var location in EachLocation(locations))
            {
                var path = ShortcutPath(exeName, location);
                if (File.Exists(path))
                    File.Delete(path);
            }
        }

        public void Dispose()
        {
        }

        private static IEnumerable<ShortcutLocation> EachLocation(ShortcutLocation locations) =>
            Enum.GetValues(typeof(ShortcutLocation)).Cast<ShortcutLocation>().Where(l => locations.HasFlag(l));

        private string ShortcutPath(string exeName, ShortcutLocation location)
        {
            string folder;
            switch (location)
            {
                case ShortcutLocation.StartMenu:
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs");
                    break;
                case ShortcutLocation.Desktop:
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    break;
                case ShortcutLocation.Startup:
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                    break;
                default:
                    folder = RootAppDirectory;
                    break;
            }

            return Path.Combine(folder, Path.GetFileNameWithoutExtension(exeName) + ".lnk");
        }
    }
}

namespace Squirrel.Shell
{
    /// <summary>Windows' taskbar pins: none exist off Windows.</summary>
    public static class TaskbarHelper
    {
        public static bool IsPinnedToTaskbar(string executable) => false;

        public static void UnpinFromTaskbar(string executable)
        {
        }
    }
}
