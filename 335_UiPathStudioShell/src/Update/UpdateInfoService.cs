/*
 * Tracks the chosen update channel, builds that channel's update address and reports whether
 * auto-update is possible. The constructor reads the preferred channel from ShellSettings, falling
 * back to Stable. It then checks for an Update.exe in the parent of the entry assembly's folder
 * and registers an InstallerLogger as Splat's ILogger. Setting UpdateChannel to a different value
 * stores its name in ShellSettings and raises UpdateChannelChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Reflection;
using Splat;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shell.Utilities;

namespace UiPath.Studio.Shell.Update
{
    public class UpdateInfoService : IUpdateInfoService
    {
        /// <summary>
        /// The two web templates have a {0} slot for a timestamp. The Test path has none, so
        /// string.Format returns it unchanged. A channel value not among these three keys makes
        /// GetUpdateUrl throw KeyNotFoundException.
        /// </summary>
        private static readonly IReadOnlyDictionary<UpdateChannel, string> _updateURL = new Dictionary
            <UpdateChannel, string>
        {
            {UpdateChannel.Stable, "https://downloads.example/latest?timestamp={0}"},
            {UpdateChannel.Preview, "https://downloads.example/beta?timestamp={0}"},
            {UpdateChannel.Test, "C:\\\\SquirrelUpdates\\"}
        };

        private readonly IFileSystem _fileSystem;
        private readonly ILogger _logger;
        private readonly ISettingsService _settingsService;

        private UpdateChannel _updateChannel;

        public UpdateInfoService(ISettingsService settingsService, IFileSystem fileSystem)
        {
            _settingsService = settingsService;
            _fileSystem = fileSystem;

            // Computed once here; the property has only a getter, so a later change on disk is not
            // seen.
            IsAutoUpdateEnabled = CanAutoUpdate();
            _updateChannel = GetUpdateChannel();
            _logger = new InstallerLogger();
            // Registers a factory that returns this one instance, so code that resolves ILogger
            // through Splat's locator gets this installer logger.
            Locator.CurrentMutable.Register(() => _logger, typeof(ILogger));
        }

        public event EventHandler UpdateChannelChanged;

        public UpdateChannel UpdateChannel
        {
            get => _updateChannel;
            set => SetUpdateChannel(value);
        }

        public bool IsAutoUpdateEnabled { get; }

        public string GetUpdateUrl()
        {
            // The current tick count makes each address differ; for example, the Stable template
            // with 100 ticks ends in latest?timestamp=100.
            return string.Format(_updateURL[UpdateChannel], DateTime.Now.Ticks);
        }

        private UpdateChannel GetUpdateChannel()
        {
            var settings = _settingsService.GetSettingObject<ShellSettings>();
            // Missing settings, an unset name or a name that does not parse all fall back to
            // Stable. Enum.TryParse here is case-sensitive and also accepts numeric strings.
            if (settings?.PrefferedUpdateChannel != null &&
                Enum.TryParse(settings.PrefferedUpdateChannel, out UpdateChannel updateChannel))
            {
                return updateChannel;
            }

            return UpdateChannel.Stable;
        }

        private void SetUpdateChannel(UpdateChannel updateChannel)
        {
            // Assigning the current value is a no-op: nothing is saved and no event is raised.
            if (_updateChannel == updateChannel) return;
            _updateChannel = updateChannel;
            var settings = _settingsService.GetSettingObject<ShellSettings>();
            // Stored by enum name, which GetUpdateChannel parses back on the next construction.
            settings.PrefferedUpdateChannel = updateChannel.ToString();
            _settingsService.SetSettingObject(settings);

            // Raised only after the setting has been saved, so handlers see the new channel both
            // in the property and in the stored settings.
            UpdateChannelChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool CanAutoUpdate()
        {
            try
            {
                // For an entry assembly at C:\App\current\Studio.exe, this yields C:\App, so
                // Update.exe is looked for at C:\App\Update.exe.
                var installedPath =
                    _fileSystem.Directory.GetParent(_fileSystem.Path.GetDirectoryName(Assembly.GetEntryAssembly()
                        .Location)).FullName;
                var appUpdatePath = _fileSystem.Path.Combine(installedPath, "Update.exe");
                return _fileSystem.File.Exists(appUpdatePath);
            }
            catch (Exception exception)
            {
                // Any failure, such as a null entry assembly or a path with no parent, is traced
                // and treated as auto-update being unavailable.
                exception.Trace("CanAutoUpdate");
                return false;
            }
        }
    }
}
