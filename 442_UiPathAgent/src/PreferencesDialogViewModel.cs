/*
 * Backs the preferences dialog. It loads the current hot keys, visual theme, language and taskbar
 * setting, lets the view edit them, and writes them back only when Save passes validation. Key
 * presses from the view arrive through the Process...KeyDown methods, which filter the press and
 * replace or update a hot key. Hot key edits rerun the uniqueness check, which sets
 * ShortcutErrorMessage and, through it, IsErrorVisible; that flag disables the Save command.
 * Restore reloads everything from the stored settings and services, and Close discards edits by
 * closing the window.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UiPath.Agent.Models;
using UiPath.Agent.Services;
using System.Linq;
using System.Collections.ObjectModel;
using UiPath.Shared;

namespace UiPath.Agent
{
    public class PreferencesDialogViewModel : ObservableObject
    {
        private readonly IDisplayMessage _displayMessage;
        private readonly IGlobalHotKeysService _globalHotKeysService;
        private readonly IVisualThemesService _visualThemesService;

        /// <summary>
        /// The list of theme choices for the view, built through DisplayedEnumEntry.GetAll with
        /// VisualThemesKeyFormat.
        /// </summary>
        public IEnumerable<DisplayedEnumEntry<VisualThemes>> VisualThemes { get; } =
            DisplayedEnumEntry<VisualThemes>.GetAll(VisualThemesKeyFormat);

        private const string VisualThemesKeyFormat = "VisualTheme_{0}";

        private string _shortcutErrorMessage;
        private HotKeyViewModel _stopShortcut;
        private HotKeyViewModel _pauseShortcut;
        /// <summary>
        /// This field is static, so once any instance shows the language warning, later dialog
        /// instances start with it visible too; nothing in this class resets it.
        /// </summary>
        public static bool _isWarningVisible = false;
        /// <summary>
        /// A snapshot of the stored setting taken when the dialog is created; edits stay here until
        /// Save.
        /// </summary>
        private bool _keepInTaskbar = AgentSettings.KeepInTaskbar;

        /// <summary>
        /// Filled once in the constructor, with one entry per process name in the order given.
        /// </summary>
        public ObservableCollection<HotKeyViewModel> StartProcessHotKeys { get; } = new ObservableCollection<HotKeyViewModel>();

        public PreferencesDialogViewModel(IDisplayMessage displayMessage, IGlobalHotKeysService globalHotKeysService, IVisualThemesService visualThemesService,
            IReadOnlyCollection<string> processesNames)
        {
            _displayMessage = displayMessage;
            _globalHotKeysService = globalHotKeysService;
            _visualThemesService = visualThemesService;

            // Every value starts from the stored settings or services, so opening the dialog shows
            // the current configuration.
            SelectedVisualTheme = _visualThemesService.VisualTheme;
            _stopShortcut = new HotKeyViewModel(AgentSettings.GetGlobalHotKey(GlobalHotKeyNames.StopGlobalHotKey.ToString()));
            _pauseShortcut = new HotKeyViewModel(AgentSettings.GetGlobalHotKey(GlobalHotKeyNames.PauseResumeGlobalHotKey.ToString()));

            foreach (string name in processesNames)
            {
                StartProcessHotKeys.Add(new HotKeyViewModel(AgentSettings.GetGlobalHotKey(name)));
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification; Restore raises the notification
        /// itself after changing it.
        /// </summary>
        public VisualThemes SelectedVisualTheme { get; set; }

        public bool KeepInTaskbar
        {
            get => _keepInTaskbar;
            set
            {
                if (value != _keepInTaskbar)
                {
                    _keepInTaskbar = value;
                    OnPropertyChanged(nameof(KeepInTaskbar));
                }
            }
        }

        public string ShortcutErrorMessage
        {
            get => _shortcutErrorMessage;
            set
            {
                if (value != _shortcutErrorMessage)
                {
                    _shortcutErrorMessage = value;
                    OnPropertyChanged(nameof(ShortcutErrorMessage));
                    // IsErrorVisible follows the message: null or empty hides the error and any
                    // text shows it. The notification is raised after both values are updated.
                    if (string.IsNullOrEmpty(value))
                    {
                        IsErrorVisible = false;
                    }
                    else
                    {
                        IsErrorVisible = true;
                    }
                    OnPropertyChanged(nameof(IsErrorVisible));
                }
            }
        }

        public HotKeyViewModel StopShortcut
        {
            get => _stopShortcut;
            set
            {
                // Edits always assign a new HotKeyViewModel, so this check passes on every edit
                // and validation runs each time.
                if (value != _stopShortcut)
                {
                    _stopShortcut = value;
                    OnPropertyChanged(nameof(StopShortcut));
                    // Validation runs after the assignment so that GetAllHotKeys already sees the
                    // new key.
                    ValidateShortcutsAreUnique();
                }
            }
        }

        public HotKeyViewModel PauseResumeShortcut
        {
            get => _pauseShortcut;
            set
            {
                if (value != _pauseShortcut)
                {
                    _pauseShortcut = value;
                    OnPropertyChanged(nameof(PauseResumeShortcut));
                    ValidateShortcutsAreUnique();
                }
            }
        }

        /// <summary>
        /// Builds a fresh array on each read.
        /// </summary>
        public IEnumerable<LanguageEntry> SupportedLanguages => UiPathLanguage.GetSupportedLanguages().ToArray();
        private LanguageEntry _preferredLanguage = UiPathLanguage.GetPreferredLanguage();
        public LanguageEntry PreferredLanguage
        {
            get => _preferredLanguage;
            set
            {
                _preferredLanguage = value;
                // Any assignment turns the warning on, even one that keeps the same language; the
                // language itself is applied only on Save.
                _isWarningVisible = true;
                OnPropertyChanged(nameof(IsWarningVisible));
            }
        }

        public bool IsWarningVisible => _isWarningVisible;
        public bool IsErrorVisible { get; set; } = false;

        #region Commands

        private RelayCommand _closeCommand;
        /// <summary>
        /// Created on first access and cached, so bindings always get the same command instance.
        /// </summary>
        public RelayCommand CloseCommand => _closeCommand ??
            (_closeCommand = new RelayCommand(_displayMessage, param => CloseWindow(param as Window)));

        private void CloseWindow(Window window)
        {
            window?.Close();
        }

        private RelayCommand _savePreferencesCommand;

        /// <summary>
        /// Save stays disabled while an error is shown.
        /// </summary>
        public RelayCommand SavePreferencesCommand => _savePreferencesCommand ?? (_savePreferencesCommand =
                                                          new RelayCommand(_displayMessage,
                                                              param => ValidateAndSavePreferences(param as Window),
                                                              param => !IsErrorVisible));

        private RelayCommand _restorePreferencesCommand;

        public RelayCommand RestorePreferencesCommand => _restorePreferencesCommand ?? (_restorePreferencesCommand =
                                                             new RelayCommand(_displayMessage,
                                                                 param => RestoreAllPreferencesToOriginal()));

        private RelayCommand _clearPauseResumeShortcutCommand;

        /// <summary>
        /// Clearing replaces the view model with an empty hot key of the same name. The setter then
        /// revalidates, and the slot is still identified by name when saved.
        /// </summary>
        public RelayCommand ClearPauseResumeShortcutCommand => _clearPauseResumeShortcutCommand ?? (_clearPauseResumeShortcutCommand =
                                                                   new RelayCommand(_displayMessage,
                                                                       param => PauseResumeShortcut = new HotKeyViewModel(PauseResumeShortcut.HotKey.Name)));

        private RelayCommand _clearStopShortcutCommand;

        public RelayCommand ClearStopShortcutCommand => _clearStopShortcutCommand ?? (_clearStopShortcutCommand =
                                                            new RelayCommand(_displayMessage,
                                                                param => StopShortcut = new HotKeyViewModel(StopShortcut.HotKey.Name)));

        private RelayCommand _clearStartShortcutCommand;

        public RelayCommand ClearStartShortcutCommand => _clearStartShortcutCommand ?? (_clearStartShortcutCommand =
                                                             new RelayCommand(_displayMessage,
                                                                 param =>
                                                                 {
                                                                     // param must be the process name, because First
                                                                     // throws if no entry has that name. The entry is
                                                                     // changed in place, which does not trigger a setter
                                                                     // here, so validation is called explicitly.
                                                                     StartProcessHotKeys.First(displayedHotKey => displayedHotKey.HotKey.Name == param.ToString()).HotKey = GlobalHotKey.CreateEmpty(param.ToString());
                                                                     ValidateShortcutsAreUnique();
                                                                 }));

        #endregion

        private void RestoreAllPreferencesToOriginal()
        {
            // Start entries are reset in place through HotKey, which raises HotKeyString for each.
            foreach (var hotKeyDisplay in StartProcessHotKeys)
                hotKeyDisplay.HotKey = AgentSettings.GetGlobalHotKey(hotKeyDisplay.HotKey.Name);

            StopShortcut = new HotKeyViewModel(AgentSettings.GetGlobalHotKey(GlobalHotKeyNames.StopGlobalHotKey.ToString()));
            PauseResumeShortcut = new HotKeyViewModel(AgentSettings.GetGlobalHotKey(GlobalHotKeyNames.PauseResumeGlobalHotKey.ToString()));
            // This runs after the shortcut setters, which may have set a duplicate message, so the
            // restored state shows no error.
            ShortcutErrorMessage = null;
            SelectedVisualTheme = _visualThemesService.VisualTheme;
            OnPropertyChanged(nameof(SelectedVisualTheme));
            // The backing field is set directly so that restoring does not turn on the language
            // warning that the PreferredLanguage setter shows.
            _preferredLanguage = UiPathLanguage.GetPreferredLanguage();
            OnPropertyChanged(nameof(PreferredLanguage));
            KeepInTaskbar = AgentSettings.KeepInTaskbar;
        }

        private void ValidateAndSavePreferences(Window window)
        {
            // Validation runs again at save time because CanBeActivated can fail even when all
            // keys are unique; if it fails, nothing is written and the window stays open.
            var hotKeysList = GetAllHotKeys();

            if (!ValidateShortcuts(hotKeysList))
                return;

            foreach (var hotKey in hotKeysList)
            {
                _globalHotKeysService.UpdateHotKey(hotKey);
            }

            // Merges by name. Stored keys whose names are edited here are dropped, the edited ones
            // are added, and empty keys are removed, so stored keys for other names survive. For
            // example, stored {Stop=F5, X=F7} with edited {Stop=empty, Pause=F6} saves {X=F7,
            // Pause=F6}.
            var hotKeyComparer = new HotKeyEqualityComparerByName();
            AgentSettings.SaveHotKeys(AgentSettings.GetGlobalHotKeys()
                .Except(hotKeysList, hotKeyComparer)
                .Union(hotKeysList, hotKeyComparer)
                .Where(hotkey => !hotkey.IsEmpty()).ToList().AsReadOnly());
            
            _visualThemesService.VisualTheme = SelectedVisualTheme;
            // The language is saved on a background task that is not awaited, so the window closes
            // without waiting for it.
            Task.Run(() => UiPathLanguage.SetPreferredLanguage(_preferredLanguage));
            AgentSettings.SaveKeepInTaskbar(_keepInTaskbar);
            CloseWindow(window);
        }

        private bool ValidateShortcutsAreUnique()
        {
            if (!GetAllHotKeys().VerifyHotKeysAreUnique())
            {
                ShortcutErrorMessage = Properties.Resources.PreferencesDialog_DuplicateShortcuts;
                return false;
            }

            // On success the message is set to an empty string rather than null; both hide the
            // error.
            ShortcutErrorMessage = string.Empty;
            return true;
        }

        private IReadOnlyCollection<GlobalHotKey> GetAllHotKeys()
        {
            // The order is Pause/Resume, Stop, then the start keys, so the save error names the
            // first failing key in that order.
            return new[] { PauseResumeShortcut.HotKey, StopShortcut.HotKey }.Concat(
                StartProcessHotKeys.Select(x => x.HotKey)).ToList();
        }

        private bool IsHotKeyPressValid(KeyEventArgs e, out Key key)
        {
            // Alt combinations arrive as Key.System, with the real key in SystemKey.
            key = e.Key == Key.System ? e.SystemKey : e.Key;

            // Tab is left unhandled so focus can still move out of the shortcut box.
            if (key == Key.Tab)
            {
                // skip focus
                return false;
            }
            // Every other key is marked handled so the event does not route any further.
            e.Handled = true;

            // A modifier pressed alone is swallowed but not recorded, so the user can hold
            // modifiers before pressing the main key.
            if (key == Key.LeftShift || key == Key.RightShift || key == Key.LeftCtrl || key == Key.RightCtrl ||
                key == Key.LeftAlt || key == Key.RightAlt || key == Key.LWin || key == Key.RWin)
            {
                // ignore
                return false;
            }

            // Without modifiers only F1 to F24 are accepted; for example, plain A is rejected,
            // while Ctrl+A and plain F5 are accepted.
            if (Keyboard.Modifiers == ModifierKeys.None)
            {
                // (90-113) :search for F1-F24 key combinations without ctrl/shift/alt
                if (key < Key.F1 || key > Key.F24)
                {
                    return false;
                }
            }

            return true;
        }

        public void ProcessStopKeyDown(KeyEventArgs e)
        {
            var key = Key.None;
            if (IsHotKeyPressValid(e, out key))
            {
                // Keyboard.Modifiers is read at the moment of the press, and the existing name is
                // kept so the key stays in the same slot.
                StopShortcut = new HotKeyViewModel(new GlobalHotKey(StopShortcut.HotKey.Name, key, Keyboard.Modifiers));
            }
        }

        public void ProcessPauseResumeKeyDown(KeyEventArgs e)
        {
            var key = Key.None;
            if (IsHotKeyPressValid(e, out key))
            {
                PauseResumeShortcut = new HotKeyViewModel(new GlobalHotKey(PauseResumeShortcut.HotKey.Name, key, Keyboard.Modifiers));
            }
        }

        private bool ValidateShortcuts(IReadOnlyCollection<GlobalHotKey> hotKeys)
        {
            if (!hotKeys.VerifyHotKeysAreUnique())
            {
                ShortcutErrorMessage = Properties.Resources.PreferencesDialog_DuplicateShortcuts;
                return false;
            }

            foreach (var hotkey in hotKeys)
            {
                // A key the service cannot activate blocks the whole save. The message shows it as
                // Modifiers+Key, for example "Control, Shift+F5", or the key alone when there are
                // no modifiers.
                if (!_globalHotKeysService.CanBeActivated(hotkey))
                {
                    ShortcutErrorMessage = string.Format(Properties.Resources.PreferencesDialog_ShortcutAlreadyRegistered,
                        hotkey.ModifierKeys != ModifierKeys.None
                            ? $"{hotkey.ModifierKeys}+{hotkey.Key}"
                            : $"{hotkey.Key}");
                    return false;
                }
            }

            return true;
        }

        public void ProcessStartKeyDown(KeyEventArgs e, HotKeyViewModel hotKeyViewModel)
        {
            var key = Key.None;
            if (IsHotKeyPressValid(e, out key))
            {
                // Start entries are updated in place rather than replaced, so validation is called
                // explicitly.
                hotKeyViewModel.HotKey = new GlobalHotKey(hotKeyViewModel.HotKey.Name, key, Keyboard.Modifiers);
                ValidateShortcutsAreUnique();
            }
        }
    }
}
