using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using NuGet.Configuration;
using UiPath.PackageExplorer.Core;
using UiPath.PackageExplorer.Core.Models;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Studio.App.PackageExplorer;
using Xunit;

namespace Enterprise.Tests.P221
{
    public class FeedsTests
    {
        /// <summary>A NuGet.Config with the sources, the disabled ones and one source's clear-text credential.</summary>
        internal static string WriteConfig(string folder, (string Name, string Source)[] sources, string[] disabled = null,
            (string Source, string User, string Password)? credential = null)
        {
            var path = Path.Combine(folder, "NuGet.Config");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><packageSources>" +
                string.Concat(sources.Select(s => $"<add key=\"{s.Name}\" value=\"{s.Source}\" />")) + "</packageSources>" +
                "<disabledPackageSources>" + string.Concat((disabled ?? new string[0]).Select(d => $"<add key=\"{d}\" value=\"true\" />")) +
                "</disabledPackageSources>" +
                (credential is { } c ? $"<packageSourceCredentials><{c.Source}><add key=\"Username\" value=\"{c.User}\" /><add key=\"ClearTextPassword\" value=\"{c.Password}\" /></{c.Source}></packageSourceCredentials>" : "") +
                "</configuration>");
            return path;
        }

        /// <summary>The persistence service over a user file and a machine-wide file in the folder.</summary>
        internal static FeedPersistanceService Persistence(string userFolder, string machineFolder = null)
        {
            var paths = new List<string> { Path.Combine(userFolder, "NuGet.Config") };
            if (machineFolder != null)
            {
                paths.Add(Path.Combine(machineFolder, "NuGet.Config"));
            }

            return new FeedPersistanceService(new FeedsGovernanceService(), new FileSystem(),
                () => Settings.LoadSettingsGivenConfigPaths(paths), () => new Settings(userFolder));
        }

        [Fact]
        public void Packages_map_both_ways_and_a_null_sequence_maps_to_none()
        {
            var nugetPackage = new Package { Id = "Alpha.Tools", Version = "1.2.0" }.Map();
            var back = new UiPath.NuGet.Package("Beta.Lib", "[2.0.0]").Map();

            Assert.Equal(new UiPath.NuGet.Package("alpha.tools", "1.2.0"), nugetPackage);
            Assert.Equal(("Beta.Lib", "[2.0.0]"), (back.Id, back.Version));
            Assert.Empty(((IEnumerable<Package>)null).Map());
            Assert.Empty(((IEnumerable<UiPath.NuGet.Package>)null).Map());
        }

        [Fact]
        public void Feeds_match_on_name_and_source_and_sort_machine_wide_then_governed_then_temporary()
        {
            var user = new Feed("Mine", "/feeds/mine", true, false, false, false, true, null);
            var temporary = new Feed("Temp", "/feeds/temp", true, true, false, false, false, null);
            var governed = new Feed("Org", "/feeds/org", true, false, false, true, false, null);
            var machineAndGoverned = new Feed("Machine", "/feeds/machine", true, false, true, true, false, null);

            Assert.True(user.IsMatching(new Feed("Mine", "/feeds/mine", false, true, true, true, false, null)));
            Assert.False(user.IsMatching(new Feed("mine", "/feeds/mine", true, false, false, false, true, null)));
            Assert.Equal(new[] { 0, 1, 2, 3 }, new IFeed[] { machineAndGoverned, governed, temporary, user }.Select(f => f.ToOrderNumber()));
        }

        [Fact]
        public void Load_reads_the_merged_sources_and_marks_those_outside_the_user_file_machine_wide()
        {
            using var temp = new TempFolder();
            var user = temp.Sub("user");
            var machine = temp.Sub("machine");
            WriteConfig(user, new[] { ("Mine", "https://feed.test/mine/index.json") }, new[] { "Machine" },
                ("Mine", "reader", "secret"));
            WriteConfig(machine, new[] { ("Machine", temp.Sub("machine-feed")) });

            var feeds = Persistence(user, machine).Load().ToDictionary(f => f.Name);

            Assert.False(feeds["Mine"].IsMachineWide);
            Assert.True(feeds["Mine"].IsEnabled);
            Assert.Equal(new BasicAuthCredential("reader", "secret", true), feeds["Mine"].Credential);
            Assert.True(feeds["Machine"].IsMachineWide);
            Assert.False(feeds["Machine"].IsEnabled);
            Assert.Null(feeds["Machine"].Credential);
            Assert.False(feeds["Machine"].IsEditable);
        }

        [Fact]
        public void Save_rewrites_the_user_file_without_temporary_feeds_and_keeps_machine_wide_ones_only_as_disabled()
        {
            using var temp = new TempFolder();
            var user = temp.Sub("user");
            WriteConfig(user, new[] { ("Gone", "/feeds/gone"), ("Mine", "/feeds/old") }, new[] { "Gone" });

            Persistence(user).Save(new IFeed[]
            {
                new Feed("Mine", "/feeds/mine", true, false, false, false, true, null),
                new Feed("Off", "/feeds/off", false, false, false, false, true, null),
                new Feed("Machine", "/feeds/machine", false, false, true, false, true, null),
                new Feed("Temp", "/feeds/temp", false, true, false, false, false, null),
            });

            var saved = new Settings(user);
            Assert.Equal(new[] { "Mine=/feeds/mine", "Off=/feeds/off" },
                saved.GetSection("packageSources").Items.OfType<AddItem>().Select(i => $"{i.Key}={i.Value}"));
            Assert.Equal(new[] { "Off", "Machine" },
                saved.GetSection("disabledPackageSources").Items.OfType<AddItem>().Select(i => i.Key));
        }

        [Fact]
        public void Feed_service_loads_once_hands_out_enabled_feeds_and_tells_of_each_load_and_save()
        {
            using var temp = new TempFolder();
            var user = temp.Sub("user");
            WriteConfig(user, new[] { ("On", "/feeds/on"), ("Off", "/feeds/off") }, new[] { "Off" });
            var feedService = new FeedService(Persistence(user));
            var updates = 0;
            feedService.FeedsUpdated += (_, _) => updates++;

            Assert.Equal(new[] { "On" }, feedService.GetAllEnabled().Select(f => f.Name));
            Assert.Equal(new[] { "On" }, feedService.GetAllEnabled().Select(f => f.Name));
            Assert.Equal(1, updates);

            feedService.Save(new IFeed[]
            {
                new Feed("On", "/feeds/on", false, false, false, false, true, null),
                new Feed("Off", "/feeds/off", true, false, false, false, true, null),
            });

            Assert.Equal(new[] { "Off" }, feedService.GetAllEnabled().Select(f => f.Name));
            Assert.Equal(2, updates);
        }
    }
}
