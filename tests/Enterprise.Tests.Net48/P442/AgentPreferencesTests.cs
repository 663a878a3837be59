using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using UiPath.Agent;
using UiPath.Agent.Properties;
using UiPath.Agent.Services;
using Xunit;

namespace Enterprise.Tests.P442
{
    /// <summary>
    /// The agent's settings file goes to the tests' settings folder (the roaming folder follows
    /// XDG_CONFIG_HOME under Mono). The settings fix their file at first use
    /// (the tray tooltip reads the version), so every agent test class joins this collection.
    /// </summary>
    public sealed class AgentSettingsFixture
    {
        public string Folder { get; } = ConfigFolder.Path;
    }

    [CollectionDefinition("Agent")]
    public class AgentCollection : ICollectionFixture<AgentSettingsFixture>
    {
    }

    internal sealed class FakeHotKeysService : IGlobalHotKeysService
    {
        public Key Taken { get; set; } = Key.None;
        public bool AddHotKey(GlobalHotKey hotKey, EventHandler hotKeyPressedHandler) => true;
        public bool ActivateHotKey(string hotKeyName) => true;
        public void DeactivateHotkey(string hotKeyName) { }
        public bool IsActive(string hotKeyName) => false;
        public bool UpdateHotKey(GlobalHotKey hotKey) => true;
        public bool CanBeActivated(GlobalHotKey hotKey) => hotKey.Key != Taken;
    }

    internal sealed class FakeThemes : IVisualThemesService
    {
        public VisualThemes VisualTheme { get; set; }
        public void ApplyTheme() { }
    }

    [Collection("Agent")]
    public class AgentPreferencesTests
    {
        private readonly AgentSettingsFixture _fixture;

        public AgentPreferencesTests(AgentSettingsFixture fixture) => _fixture = fixture;

        [Fact]
        public void HotKeysAreSavedInTheUserSettingsFile()
        {
            AgentSettings.SaveHotKeys(new[] { new GlobalHotKey("Invoices", Key.F5, ModifierKeys.Control) });

            var saved = AgentSettings.GetGlobalHotKey("Invoices");
            Assert.Equal((Key.F5, ModifierKeys.Control), (saved.Key, saved.ModifierKeys));
            Assert.True(AgentSettings.GetGlobalHotKey("Payroll").IsEmpty());
            var file = Directory.GetFiles(_fixture.Folder, "UiAgent.settings", SearchOption.AllDirectories).Single();
            Assert.Contains("name=\"GlobalHotKeys\"", File.ReadAllText(file));
        }

        [Fact]
        public void DuplicateShortcutsBlockSaving()
        {
            var hotKeys = new FakeHotKeysService();
            var preferences = new PreferencesDialogViewModel(new FakeDisplayMessage(), hotKeys, new FakeThemes(), new[] { "Invoices" });

            preferences.StopShortcut = new HotKeyViewModel(new GlobalHotKey(preferences.StopShortcut.HotKey.Name, Key.F7, ModifierKeys.None));
            preferences.PauseResumeShortcut = new HotKeyViewModel(new GlobalHotKey(preferences.PauseResumeShortcut.HotKey.Name, Key.F7, ModifierKeys.None));
            Assert.Equal(Resources.PreferencesDialog_DuplicateShortcuts, preferences.ShortcutErrorMessage);
            Assert.False(preferences.SavePreferencesCommand.CanExecute(null));

            preferences.PauseResumeShortcut = new HotKeyViewModel(new GlobalHotKey(preferences.PauseResumeShortcut.HotKey.Name, Key.F8, ModifierKeys.None));
            Assert.False(preferences.IsErrorVisible);
            Assert.True(preferences.SavePreferencesCommand.CanExecute(null));
        }
    }
}
