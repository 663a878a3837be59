using System;
using System.Collections.Generic;
using static System.Environment;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Terminal;
using Trace = System.Diagnostics.Trace;

namespace UiPath.Studio.Shell.Terminal.ViewModels
{
    /// <summary>
    /// Host-side setup for the terminal strip: settings, labels, export, link and path opening,
    /// and close confirmation, so the strip control never reaches for services itself.
    /// </summary>
    public sealed class TerminalViewModel : NotifyPropertyChangedImpl
    {
        private readonly ISettingsService _settingsService;
        private readonly IUrlService _urlService;
        private readonly IDocumentService _documentService;
        private readonly IMessageBoxService _messageBoxService;

        /// <summary>The registered text/script editor document factory (<c>IDocumentFactory.Id</c>).</summary>
        private const string TextEditorFactoryId = "{60B41405-7549-4783-88DD-C084BCE062E7}";

        public TerminalViewModel(
            ISettingsService settingsService,
            IUrlService urlService,
            IDocumentService documentService,
            IMessageBoxService messageBoxService)
        {
            _settingsService = settingsService;
            _urlService = urlService;
            _documentService = documentService;
            _messageBoxService = messageBoxService;
        }

        /// <summary>
        /// The shell last used for a new tab (e.g. "powershell"); empty when nothing was launched yet.
        /// Writes go through <c>SetInSettingObject</c>. Errors are swallowed —
        /// persistence is best-effort.
        /// </summary>
        public string LastShellId
        {
            get => _settingsService.GetSettingObject<TerminalSettings>().LastShellId ?? string.Empty;
            set
            {
                try
                {
                    _settingsService.SetInSettingObject<TerminalSettings>(s => s.LastShellId = value ?? string.Empty);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning($"[Terminal] Failed to persist last shell: {ex}");
                }
            }
        }

        /// <summary>
        /// Effective shell-integration switch — an unset value behaves like the default (on).
        /// </summary>
        public bool ShellIntegrationEnabled => _settingsService.GetSettingObject<TerminalSettings>()?.ShellIntegrationEnabled ?? true;

        /// <summary>
        /// The strip's user-visible strings resolved from Studio's localization resources, with the
        /// terminal color palette for the given theme (the dark palette differs for default, blue, yellow and violet).
        /// </summary>
        public TerminalStripLabels BuildLabels(bool isDark) => new TerminalStripLabels
        {
            NewTerminal = strings.Terminal_NewTerminal,
            SelectShell = strings.Terminal_SelectShell,
            Rename = strings.Terminal_Rename,
            Duplicate = strings.Terminal_Duplicate,
            ChangeColor = strings.Terminal_ChangeColor,
            ExportText = strings.Terminal_ExportText,
            Close = strings.Terminal_Close,
            CloseTab = strings.Terminal_CloseTab,
            CloseTabsRight = strings.Terminal_CloseTabsRight,
            CloseTabsLeft = strings.Terminal_CloseTabsLeft,
            CloseOtherTabs = strings.Terminal_CloseOtherTabs,
            ScrollTabsLeft = strings.Terminal_ScrollTabsLeft,
            ScrollTabsRight = strings.Terminal_ScrollTabsRight,
            Copy = strings.Terminal_Copy,
            Paste = strings.Terminal_Paste,
            SelectAll = strings.Terminal_SelectAll,
            Clear = strings.Terminal_Clear,
            Find = strings.Terminal_Find,
            FindPrevious = strings.Terminal_PreviousMatch,
            FindNext = strings.Terminal_NextMatch,
            CloseSearch = strings.Terminal_CloseSearch,
            MatchCase = strings.Terminal_MatchCase,
            WholeWord = strings.Terminal_WholeWord,
            UseRegex = strings.Terminal_UseRegex,
            NoResults = strings.Terminal_NoResults,
            SearchMatchCount = strings.Terminal_SearchMatchCount,
            OpenLinkHint = strings.Terminal_OpenLinkHint,
            Attention = strings.Terminal_Attention_Badge,
            Activity = strings.Terminal_Activity_Badge,
            Colors = BuildColorPalette(isDark)
        };

        /// <summary>
        /// The first option has an empty key, and that key stands for the default tab color.
        /// </summary>
        private static IReadOnlyList<TerminalColorOption> BuildColorPalette(bool dark) => new[]
        {
            new TerminalColorOption(string.Empty, strings.Terminal_Color_Default, dark ? "#CFD8DD" : "#526069"),
            new TerminalColorOption("green", strings.Terminal_Color_Green, "#539D2F"),
            new TerminalColorOption("blue", strings.Terminal_Color_Blue, dark ? "#1976D2" : "#1665B3"),
            new TerminalColorOption("red", strings.Terminal_Color_Red, "#CC3D45"),
            new TerminalColorOption("yellow", strings.Terminal_Color_Yellow, dark ? "#FFB40E" : "#F3AB0D"),
            new TerminalColorOption("violet", strings.Terminal_Color_Violet, dark ? "#B748B6" : "#933692")
        };

        /// <summary>
        /// Writes a terminal's output buffer to a .txt file. The save dialog is pre-filled with
        /// "&lt;My Documents&gt;\&lt;title&gt;.txt", suffixed (" (1)", " (2)", ...) until it no longer
        /// collides with an existing file — the user still sees and may adjust the suggestion.
        /// </summary>
        public void ExportText(string title, string text)
        {
            try
            {
                var directory = GetFolderPath(SpecialFolder.MyDocuments);
                // The existence check uses the sanitized title in My Documents, the same folder
                // the dialog starts in. If "build.txt" and "build (1).txt" both exist, the
                // suggestion is "build (2).txt".
                var suggestion = UniqueFileName(SanitizeFileName(title), ".txt", name => File.Exists(Path.Combine(directory, name)));
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    FileName = suggestion,
                    InitialDirectory = directory,
                    DefaultExt = ".txt",
                    Filter = strings.Terminal_ExportFilter,
                    AddExtension = true
                };

                // ShowDialog returns a nullable bool, so both cancel (false) and null skip the
                // write.
                if (saveFileDialog.ShowDialog() == true)
                    File.WriteAllText(saveFileDialog.FileName, text, System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"[Terminal] Export text failed: {ex}");
            }
        }

        /// <summary>
        /// Asks the user to confirm closing one or more tabs; true when confirmed.
        /// </summary>
        public bool OnConfirmClose(TerminalCloseConfirmation confirmation)
        {
            // A count of zero or one uses the single-tab wording with the title. Only larger
            // counts use the count-based message.
            var message = confirmation.Count <= 1
                ? string.Format(strings.Terminal_ConfirmClose_Single, confirmation.Title)
                : string.Format(strings.Terminal_ConfirmClose_Multiple, confirmation.Count);

            return _messageBoxService.ShowQuestion(message, strings.Terminal_ConfirmClose_Title) == true;
        }

        /// <summary>Opens a URL through the URL service.</summary>
        public void OpenUrl(string url)
        {
            try
            {
                _urlService.OpenUrl(url);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"[Terminal] Failed to open URL '{url}': {ex}");
            }
        }

        /// <summary>
        /// Ctrl+click on a file path: open it in Studio. When a registered open option handles the
        /// path it is opened normally; otherwise, or when that fails, it goes to the text/script editor.
        /// </summary>
        public async Task OpenPathAsync(string path)
        {
            try
            {
                // Missing or empty paths return quietly, so a stale link in terminal output has no
                // effect.
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return;

                if (_documentService.GetOpenOptions().Any(po => po.CanHandlePath(path)))
                {
                    try
                    {
                        await _documentService.OpenAsync(new OpenInformation { Path = path });
                        return;
                    }
                    catch (Exception ex) when (ex is not OperationCanceledException)
                    {
                        Trace.TraceWarning($"[Terminal] Open of '{path}' failed, falling back to text editor: {ex}");
                    }
                }

                // This is reached when no open option claims the path, or when the normal open
                // threw.
                await _documentService.OpenAsync(new OpenInformation
                {
                    Path = path,
                    FactoryToUse = new PersistenceOptions(TextEditorFactoryId)
                });
            }
            catch (Exception ex)
            {
                Trace.TraceWarning($"[Terminal] Failed to open path '{path}': {ex}");
            }
        }

        private static string SanitizeFileName(string name)
        {
            // Null, empty or whitespace-only titles fall back to "terminal", so the file name is
            // never just ".txt".
            if (string.IsNullOrWhiteSpace(name))
                return "terminal";

            foreach (var invalid in Path.GetInvalidFileNameChars())
                name = name.Replace(invalid, '_');

            return name;
        }

        /// <summary>
        /// Picks a file name that doesn't collide according to <paramref name="exists"/>, suffixing
        /// " (1)", " (2)", ... before the extension.
        /// </summary>
        internal static string UniqueFileName(string baseName, string extension, Func<string, bool> exists)
        {
            var candidate = baseName + extension;
            // The loop stops at the first free name. The "exists" callback must eventually return
            // false, or the loop never ends.
            for (var attempt = 1; exists(candidate); attempt++)
                candidate = $"{baseName} ({attempt}){extension}";
            return candidate;
        }
    }
}
