/*
 * Loads NuGet package sources as feeds and writes the user's feeds back to the user NuGet config.
 * Load asks the governance service to set up the user config, then reads sources from the combined
 * settings. A feed is marked machine-wide when the user config's source section has no key with
 * its name, and governance processes the finished array. Save rebuilds the user config's source
 * and disabled-source sections from the given feeds. Unless a delegate is injected, user settings
 * come from SafeGetUserSettings, which deletes an unparsable config and loads it again.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.NuGet;
using UiPath.PackageExplorer.Core.Models;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared.Configuration;
using UiPath.Studio.App.PackageExplorer;
using NuGet.Configuration;
using Feed = UiPath.PackageExplorer.Core.Models.Feed;

namespace UiPath.PackageExplorer.Core.Services
{
    public sealed class FeedPersistanceService : IFeedPersistanceService
    {
        private readonly IFileSystem _fileSystem;

        private readonly Func<ISettings> _getAllSettings;

        private readonly Func<ISettings> _getUserSettings;

        private readonly IFeedsGovernanceService _feedsGovernanceService;

        private static readonly string SectionPackages = ConfigurationConstants.PackageSources;

        private static readonly string SectionDisabledPackages = ConfigurationConstants.DisabledPackageSources;

        public FeedPersistanceService(
            IFeedsGovernanceService feedsGovernanceService,
            IFileSystem fileSystem, 
            Func<ISettings> getAllSettings = null,
            Func<ISettings> getUserSettings = null)
        {
            _fileSystem = fileSystem;
            _getAllSettings = getAllSettings ?? GetAllSettings;
            _getUserSettings = getUserSettings ?? SafeGetUserSettings;
            _feedsGovernanceService = feedsGovernanceService;
        }

        public IEnumerable<IFeed> Load()
        {
            _feedsGovernanceService.TrySetupUserNuGetConfig();
            // Read once and captured by the lambda below, which GetFeed calls right away for each
            // source.
            var userSources = _getUserSettings().GetSection(SectionPackages);
            var feeds = GetSources(_getAllSettings())
                .Select(
                    packageSource => GetFeed(packageSource, () => !userSources.HasKey(packageSource.Name)))
                .ToArray();

            return _feedsGovernanceService.Process(feeds);
        }

        /// <summary>
        /// Credentials become a BasicAuthCredential only when the source has them, otherwise null.
        /// </summary>
        private static Feed GetFeed(PackageSource packageSource, Func<bool> isMachineWide)
            => new Feed(
                packageSource.Name,
                packageSource.Source,
                packageSource.IsEnabled,
                false,
                isMachineWide(),
                false,
                true,
                packageSource.Credentials != null
                    ? new BasicAuthCredential(packageSource.Credentials.Username,
                        packageSource.Credentials.Password, packageSource.Credentials.IsPasswordClearText)
                    : null);

        public void Save(IEnumerable<IFeed> feeds)
        {
            var settings = _getUserSettings();

            // Both sections are cleared before writing, so any feed missing from the list is
            // dropped from the user config.
            settings.RemoveSection(SectionPackages);
            settings.RemoveSection(SectionDisabledPackages);

            // Machine-wide feeds get no source entry here.
            foreach (var feed in feeds.Where(f => !f.IsTemporary && !f.IsMachineWide))
            {
                settings.AddOrUpdate(SectionPackages, new AddItem(feed.Name, feed.Source));
            }

            // This loop filters only temporary feeds, so a disabled machine-wide feed is still
            // written as disabled.
            foreach (var feed in feeds.Where(f => !f.IsTemporary && !f.IsEnabled))
            {
                settings.AddOrUpdate(SectionDisabledPackages, new AddItem(feed.Name, "true"));
            }

            settings.SaveToDisk();
        }

        internal ISettings SafeGetUserSettings()
        {
            try
            {
                return GetUserSettings();
            }
            catch (NuGetConfigurationException ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                // NuGet.config exists on disk, but the file can not be parsed.
                _fileSystem.File.Delete(UserConfiguration.NuGetConfigFile);
                // The retry runs with the file gone, so GetUserSettings takes its not-exists path;
                // a second parse failure propagates to the caller.
                return GetUserSettings();
            }
        }

        private ISettings GetUserSettings()
        {
            var exists = _fileSystem.File.Exists(UserConfiguration.NuGetConfigFile);

            var settings = new Settings(_fileSystem.Path.GetDirectoryName(UserConfiguration.NuGetConfigFile));

            // When the file was missing before construction, every source the new settings report
            // is saved as disabled.
            if (!exists)
            {
                foreach (var source in GetSources(settings))
                {
                    settings.AddOrUpdate(SectionDisabledPackages, new AddItem(source.Name, "true"));
                }

                settings.SaveToDisk();
            }

            return settings;
        }

        private static ISettings GetAllSettings() => Utils.DefaultSettings();

        /// <summary>
        /// ToList materializes the sources, so enumerating them again does not reload them.
        /// </summary>
        private static IEnumerable<PackageSource> GetSources(ISettings settings) =>
            new PackageSourceProvider(settings).LoadPackageSources().ToList();
    }
}
