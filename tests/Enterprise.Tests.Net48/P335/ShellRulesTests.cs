using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using Xunit;

namespace Enterprise.Tests.P335
{
    /// <summary>The rules and the folder lock that the shell's rename, save-copy and web project jobs rest on.</summary>
    public class ShellRulesTests
    {
        private static bool IsValid(ValidationRule rule, Dictionary<string, object> values) => rule.ApplyRule(values).IsValid;

        [Fact]
        public void A_file_name_taken_in_its_folder_is_refused_unless_it_is_the_files_own_name()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/project/Main.xaml", new MockFileData(""));
            fileSystem.AddDirectory("/project/Flows.xaml");
            var rule = new NewFileValidationRules(fileSystem).WithArguments("FinalName", "Location", "Extension", "InitialName");
            Dictionary<string, object> Values(string name, string initial) => new Dictionary<string, object>
            {
                ["FinalName"] = name, ["Location"] = "/project", ["Extension"] = ".xaml", ["InitialName"] = initial
            };

            Assert.False(IsValid(rule, Values("Main", "Process.xaml")));
            Assert.False(IsValid(rule, Values("Flows", "Process.xaml")));
            Assert.True(IsValid(rule, Values("MAIN", "Main.xaml")));
            Assert.True(IsValid(rule, Values("New", "Main.xaml")));
        }

        [Fact]
        public void A_new_project_needs_a_name_that_a_folder_can_hold_and_a_full_path()
        {
            var name = new NewProjectValidationRules().WithArguments("Name", "Name");
            var path = new PathValidationRules().WithArguments("Location", "Location");

            Assert.False(IsValid(name, new Dictionary<string, object> { ["Name"] = " " }));
            Assert.False(IsValid(name, new Dictionary<string, object> { ["Name"] = "a/b" }));
            Assert.True(IsValid(name, new Dictionary<string, object> { ["Name"] = "Invoices" }));
            Assert.False(IsValid(path, new Dictionary<string, object> { ["Location"] = "" }));
            Assert.False(IsValid(path, new Dictionary<string, object> { ["Location"] = "relative/folder" }));
            Assert.True(IsValid(path, new Dictionary<string, object> { ["Location"] = Path.GetTempPath() }));
        }

        [Fact]
        public void The_folder_lock_names_its_owner_and_is_gone_once_released()
        {
            var folder = Path.Combine(Path.GetTempPath(), "p335-lock-" + Guid.NewGuid().ToString("N"));
            try
            {
                var lockFile = Path.Combine(folder, PathAccessLockService.LockFileName);
                using (var projectLock = new PathAccessLockService(() => folder))
                {
                    Assert.True(projectLock.TryLock());
                    Assert.True(projectLock.TryLock());
                    Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id, new PathAccessLockService(() => folder).GetOwnerProcessId());
                    Assert.True(File.Exists(lockFile));
                }

                Assert.False(File.Exists(lockFile));
                Assert.Null(new PathAccessLockService(() => folder).GetOwnerProcessId());
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        private sealed class Settings : ISettingsService
        {
            public event EventHandler SettingsChanged { add { } remove { } }
            public event EventHandler SettingsFileReset { add { } remove { } }
            public object Kept { get; private set; }

            public T GetSettingObject<T>() where T : class => Kept as T;

            public void SetSettingObject<T>(T value) where T : class => Kept = value;

            public T GetSettingObject<T>(string key) where T : class => null;

            public void SetSettingObject<T>(T value, string key) where T : class
            {
            }
        }

        [Fact]
        public void Settings_changed_in_place_start_from_a_new_object_and_are_kept()
        {
            var settings = new Settings();

            settings.SetInSettingObject<UiPath.Studio.Shared.Settings.ExperimentalFeaturesSettings>(s => s.ExperimentalFeaturesDictionary["UseEnhancedExpressionTextBox"] = true);
            settings.SetInSettingObject<UiPath.Studio.Shared.Settings.ExperimentalFeaturesSettings>(s => s.ExperimentalFeaturesDictionary["Other"] = false);

            var kept = Assert.IsType<UiPath.Studio.Shared.Settings.ExperimentalFeaturesSettings>(settings.Kept);
            Assert.True(kept.ExperimentalFeaturesDictionary["UseEnhancedExpressionTextBox"]);
            Assert.Equal(2, kept.ExperimentalFeaturesDictionary.Count);
        }
    }
}
