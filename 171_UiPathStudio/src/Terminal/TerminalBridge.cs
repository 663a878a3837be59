/*
 * Hosts every terminal tab of a project inside an embedded browser page and keeps one
 * pseudo-terminal session per tab. InitializeAsync loads the page, and the page's ready message
 * marks the host ready. That lets any held layout be restored and theme and sync messages reach
 * the page. Incoming JSON messages are parsed and routed by type to handlers that change the
 * ordered _sessions list and _activeId. Each change is answered with a full sync snapshot. Session
 * output, shell markers and a one-second sweep timer feed an activity tracker that marks tabs
 * working or needing attention, and all of this state is touched on the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using UiPath.Studio.BrowserPlatform;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Terminal.Messages;

namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// A single multiplexed terminal host for the whole project. Owns the PTY sessions
    /// and translates messages to/from the React UI (one terminal per tab). All message
    /// handling and browser interaction runs on the provided dispatcher.
    /// </summary>
    public sealed class TerminalBridge : IDisposable
    {
        // Form feed (Ctrl+L), written to a shell to clear its visible screen; not sent to cmd.
        private static readonly byte[] ClearScreenInput = [0x0C];

        private readonly IBrowserControl _browser;
        private readonly IBrowserEnvironmentFactory _environmentFactory;
        private readonly IDispatcherService _dispatcher;
        private readonly ITerminalProcessFactory _processFactory;
        private readonly ITerminalShellProvider _shellProvider;
        private readonly TerminalStripLabels _labels;
        private readonly ClipboardPasteService _clipboardPaste;
        private readonly TerminalActivityTracker _activity;
        /// <summary>
        /// Runs on a pool thread and only queues RunActivitySweep onto the dispatcher.
        /// SyncActivitySweep starts and stops it, and _activitySweepRunning mirrors whether it is
        /// ticking, so Change is called only on a transition.
        /// </summary>
        private readonly System.Threading.Timer _activitySweepTimer;
        private bool _activitySweepRunning;
        private bool _isDarkTheme;
        /// <summary>
        /// Pre-incremented in CreateSession, so ids run t1, t2, t3 and are never reused while the
        /// bridge lives, even after tabs close.
        /// </summary>
        private int _idCounter;
        private bool _disposed;
        /// <summary>
        /// Set once by the first ready message. It gates restore, theme posts and whether
        /// SuspendSessions has live sessions to capture.
        /// </summary>
        private bool _hostReady;
        /// <summary>
        /// A layout held until the host is ready. It is consumed by OnHostReady or handed back by
        /// SuspendSessions, whichever comes first.
        /// </summary>
        private IReadOnlyList<TerminalTabState> _pendingLayout;
        /// <summary>
        /// Filled on first read through AvailableShells and never refreshed afterwards.
        /// </summary>
        private IReadOnlyList<TerminalShellProfile> _availableShells;

        /// <summary>
        /// Compared with resolved shell profile ids. Tabs with the cmd id are skipped by
        /// ClearTerminalScreen, and only the two PowerShell ids get the integration script.
        /// </summary>
        private const string CmdShellId = "cmd";
        private const string PwshShellId = "pwsh";       // PowerShell Core
        private const string WindowsPowerShellShellId = "windows-powershell";

        private const int ActivitySweepIntervalMs = 1000;

        /// <summary>
        /// Per-tab record. Command, Arguments and Environment are kept so a duplicate relaunches
        /// the same way. BaseName is the shell's display name, CustomName the user's rename, Title
        /// the shown text, and ReportedCwd the folder last reported by shell integration.
        /// </summary>
        private sealed class Entry
        {
            public required TerminalSession Session { get; set; }
            public string ShellId { get; set; } = "";
            public string BaseName { get; set; } = "";
            public string CustomName { get; set; } = "";
            public string Title { get; set; } = "";
            public string Icon { get; set; } = "shell";
            public string Command { get; set; } = "";
            public IReadOnlyList<string> Arguments { get; set; }
            public IReadOnlyDictionary<string, string> Environment { get; set; }
            public string WorkingDirectory { get; set; } = "";
            public string ColorId { get; set; } = "";
            public bool IsExternal { get; set; }
            public string ReportedCwd { get; set; } = "";
        }

        /// <summary>
        /// List order is the tab order. Indexes into it place duplicates, choose the neighbour
        /// after a close, pick side-close victims and drive cycling.
        /// </summary>
        private readonly List<Entry> _sessions = [];
        /// <summary>
        /// Empty when no tab is open. FindEntry returns null for an empty id, so active-tab
        /// operations then do nothing.
        /// </summary>
        private string _activeId = "";

        public event EventHandler Ready;
        public event EventHandler<TerminalExportEventArgs> ExportTextRequested;
        public event EventHandler<string> OpenUrlRequested;
        public event EventHandler<string> OpenPathRequested;
        // Project scope asks before terminating still-running sessions.
        public Func<TerminalCloseConfirmation, bool> ConfirmClose { get; set; }
        /// <summary>
        /// Fallback for ResolveShell when a request names no shell. CreateTerminal updates it and
        /// raises LastShellChanged only when it actually changes.
        /// </summary>
        public string LastShellId { get; set; } = "";
        public event EventHandler<string> LastShellChanged;

        /// <summary>
        /// Raised when a terminal asks for the user's attention or a background command finishes.
        /// </summary>
        public event EventHandler<TerminalAttentionEventArgs> AttentionRequested;

        /// <summary>
        /// The countable state of the sessions for the panel's tab indicator.
        /// </summary>
        public event EventHandler<TerminalPanelState> PanelStateChanged;

        /// <summary>
        /// Whether PowerShell sessions started afterwards load the shell integration script.
        /// </summary>
        public bool ShellIntegrationEnabled { get; set; } = true;

        /// <summary>
        /// Start folder for new tabs, and the last fallback for restored folders and for relative
        /// paths opened from output.
        /// </summary>
        public string WorkingDirectory { get; set; } = "";

        public TerminalBridge(
            IBrowserControl browser,
            IBrowserEnvironmentFactory environmentFactory,
            IDispatcherService dispatcher,
            ITerminalProcessFactory processFactory,
            ITerminalShellProvider shellProvider,
            TerminalStripLabels labels,
            bool isDarkTheme,
            Func<DateTimeOffset> clock = null)
        {
            _browser = browser;
            _environmentFactory = environmentFactory;
            _dispatcher = dispatcher;
            _processFactory = processFactory;
            _shellProvider = shellProvider;
            _labels = labels;
            _isDarkTheme = isDarkTheme;
            // The paste service gets callbacks instead of the session list. Each callback looks
            // the tab up by id when called, so for a closed tab the shell id becomes "".
            _clipboardPaste = new ClipboardPasteService(
                terminalExists: id => FindEntry(id) != null,
                pasteTextToTerminal: PasteTextTo,
                toShellPath: (id, path) => TerminalPathHelpers.ToShellPath(FindEntry(id)?.ShellId ?? "", path),
                quoteForShell: (id, path) => TerminalPathHelpers.QuoteForShell(FindEntry(id)?.ShellId ?? "", path));

            // The clock is injectable, and the tracker's timings read it instead of the system
            // time; it defaults to UTC now.
            _activity = new TerminalActivityTracker(clock ?? (() => DateTimeOffset.UtcNow));
            // Created stopped, with both due time and period infinite. SyncActivitySweep starts it
            // only once some tab is working.
            _activitySweepTimer = new System.Threading.Timer(_ => _dispatcher.BeginInvoke(RunActivitySweep), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Set from the page's editable-focus message. ClearEditableFocus resets only this
        /// host-side flag and tells the page nothing.
        /// </summary>
        public bool EditableFocused { get; private set; }

        public void ClearEditableFocus() => EditableFocused = false;

        /// <summary>
        /// These helpers post fire-and-forget messages to the page. The label string appears only
        /// in trace output when posting fails.
        /// </summary>
        public void OpenFind() => PostMessage(new OpenFindMessage(), "open find");

        public void CancelEditable() => PostMessage(new CancelEditableMessage(), "cancel editable");

        public void StartRename() => PostMessage(new StartRenameMessage(), "start rename");

        public void CloseMenus() => PostMessage(new CloseMenusMessage(), "close menus");

        // False once disposed.
        public bool IsReady => _hostReady && !_disposed;

        // Obtains an environment from the factory, hands it to the browser control, waits for
        // the core browser to finish initializing, then navigates to the terminal HTML with the
        // initial theme.
        public async System.Threading.Tasks.Task InitializeAsync(string htmlPath)
        {
            var userDataDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "UiPath", "Studio", "Terminal", "BrowserData");

            var env = await _environmentFactory.CreateAsync(userDataDir);
            await _browser.EnsureCoreBrowserAsync(env);

            var core = _browser.CoreBrowser;
            // When the core browser is missing no handlers are attached, so no ready message
            // arrives and any layout stays pending.
            if (core is null)
            {
                Trace.TraceWarning("[Terminal] Core browser unavailable after EnsureCoreBrowserAsync; bridge not initialized.");
                return;
            }

            // Both handlers are attached before navigating, so the loaded page's ready message
            // already has a handler.
            core.WebMessageReceived += OnWebMessageReceived;
            core.NewWindowRequested += OnDroppedFileRequested;

            var theme = _isDarkTheme ? "dark" : "light";
            var uri = new Uri(htmlPath).AbsoluteUri + $"?theme={theme}";
            // Tell the page the Windows build number.
            if (OperatingSystem.IsWindows())
                uri += $"&conptyBuild={Environment.OSVersion.Version.Build}";
            core.Navigate(uri);
        }

        // Writes raw input bytes to the active terminal.
        public void WriteToActive(byte[] data) => FindEntry(_activeId)?.Session.WriteInput(data);

        // Encodes a command (UTF-8, optional line ending) and writes it to the active terminal.
        public void WriteText(string text, bool addNewLine)
            => WriteToActive(Encode(text, addNewLine));

        // Encodes command text; when addNewLine is true a carriage return and line feed
        // are appended so the shell executes it.
        private static byte[] Encode(string text, bool addNewLine)
            => Encoding.UTF8.GetBytes(addNewLine ? text + "\r\n" : text);

        // Tells terminal apps whether the background is dark or light via COLORFGBG;
        // caller-supplied variables take precedence.
        private IReadOnlyDictionary<string, string> BuildSessionEnvironment(
            IReadOnlyDictionary<string, string> environment)
        {
            // On Windows the dictionary ignores case, so a caller key such as colorfgbg still
            // replaces the hint instead of adding a second variable.
            var merged = new Dictionary<string, string>(
                OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal)
            {
                ["COLORFGBG"] = AgentSessionEnvironment.BackgroundHint(_isDarkTheme),
            };
            // With no caller environment the session gets only the background hint.
            if (environment is not null)
                foreach (var pair in environment)
                    merged[pair.Key] = pair.Value;
            return merged;
        }

        // Cycles tabs forward through ordered sessions.
        public void ActivateNextTerminal() => CycleActive(1);

        // Cycles tabs backward through ordered sessions.
        public void ActivatePreviousTerminal() => CycleActive(-1);

        /// <summary>
        /// Focus happens synchronously, and the returned task is always already completed. A focus
        /// failure is only traced.
        /// </summary>
        public Task FocusTerminalAsync()
        {
            if (_disposed)
                return Task.CompletedTask;

            try
            {
                _browser.HostElement.Focus();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal] Error focusing terminal: {ex}");
            }

            return Task.CompletedTask;
        }

        private void OnWebMessageReceived(object sender, IWebMessageReceivedEventArgs e)
            => DispatchMessage(e.WebMessageAsJson);

        /// <summary>
        /// Unrecognised message types match no case and are ignored. An exception from parsing or
        /// from any handler is traced and swallowed, so one bad message does not stop later ones.
        /// </summary>
        private void DispatchMessage(string json)
        {
            try
            {
                var message = TerminalMessage.Parse(json);
                switch (message)
                {
                    case ReadyMessage:
                        OnHostReady();
                        break;
                    case NewTerminalMessage nt:
                        CreateTerminal(nt.ShellId);
                        break;
                    case ActivateMessage am:
                        ActivateTerminal(am.TerminalId);
                        break;
                    case CloseMessage cm:
                        RequestCloseTerminal(cm.TerminalId);
                        break;
                    case ClearPtyMessage cp:
                        ClearTerminalScreen(cp.TerminalId);
                        break;
                    case EditableFocusMessage ef:
                        EditableFocused = ef.Focused;
                        break;
                    case InputMessage im:
                        OnInput(im.TerminalId, im.Data);
                        break;
                    case ResizeMessage rm:
                        OnResize(rm.TerminalId, rm.Cols, rm.Rows, rm.Seq);
                        break;
                    case CopyMessage copy:
                        CopyToClipboard(copy.Data);
                        break;
                    case RequestPasteMessage paste:
                        PasteFromClipboard(paste.TerminalId);
                        break;
                    case ReorderMessage reorder:
                        ReorderTerminals(reorder.Order);
                        break;
                    case RenameMessage rn:
                        RenameTerminal(rn.TerminalId, rn.Title);
                        break;
                    case SetColorMessage sc:
                        SetColorTerminal(sc.TerminalId, sc.ColorId);
                        break;
                    case DuplicateMessage dp:
                        DuplicateTerminal(dp.TerminalId, dp.Cwd);
                        break;
                    case ExportTextMessage et:
                        ExportText(et.TerminalId, et.Data);
                        break;
                    case CloseOthersMessage co:
                        CloseOtherTerminals(co.TerminalId);
                        break;
                    case CloseRightMessage cr:
                        CloseTerminalsToSide(cr.TerminalId, toRight: true);
                        break;
                    case CloseLeftMessage cl:
                        CloseTerminalsToSide(cl.TerminalId, toRight: false);
                        break;
                    case OpenUrlMessage ou:
                        // Blank URLs are dropped rather than raised to the embedder.
                        if (!string.IsNullOrWhiteSpace(ou.Url))
                            OpenUrlRequested?.Invoke(this, ou.Url);
                        break;
                    case OpenPathMessage op:
                        OpenPath(op.TerminalId, op.Path, op.Cwd);
                        break;
                    case AttentionMessage at:
                        OnAttention(at.TerminalId, at.Title, at.Body);
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal] Error processing web message: {ex}");
            }
        }

        private void OnHostReady()
        {
            // Later ready messages return here, so Ready is raised and the held layout restored
            // only once.
            if (_hostReady)
                return;
            _hostReady = true;
            PostSetTheme();
            Ready?.Invoke(this, EventArgs.Empty);

            // The held layout is cleared before restoring. A null layout makes RestoreSessions
            // open one default terminal when none exist.
            var layout = _pendingLayout;
            _pendingLayout = null;
            RestoreSessions(layout);
        }

        /// <summary>
        /// Tears down project-scoped sessions when the project closes or the terminal is hidden,
        /// returning what was open so reopening resumes the same shells (each restarting at its
        /// own working folder). External sessions are left running. Safe before the UI loads,
        /// when only the pending layout is returned.
        /// </summary>
        public IReadOnlyList<TerminalTabState> SuspendSessions()
        {
            if (_disposed)
                return [];

            // Not hosted yet: nothing is running, so the pending layout is what would be reopened.
            if (!_hostReady)
            {
                // Handing the pending layout back clears it, so a later ready message will not
                // also restore it.
                var pending = _pendingLayout;
                _pendingLayout = null;
                return pending ?? [];
            }

            // The layout is captured before closing so folders are still read from live sessions.
            // The ToList snapshot is needed because CloseTerminal removes entries from _sessions.
            var layout = CaptureLayout();
            foreach (var entry in _sessions.Where(IsProjectScoped).ToList())
                CloseTerminal(entry.Session.Id);

            return layout;
        }

        // Only the project's own terminals are saved and torn down; external ones are left alone.
        private bool IsProjectScoped(Entry entry) => !entry.IsExternal;

        /// <summary>
        /// Reopens the given tabs with their original shell, tab name and folder. Held until
        /// the host signals ready when called earlier.
        /// </summary>
        public void RestoreSessions(IReadOnlyList<TerminalTabState> layout)
        {
            if (_disposed)
                return;

            // The caller can race the UI load: hold the layout if we are not hosted yet.
            if (!_hostReady)
            {
                _pendingLayout = layout;
                return;
            }

            // With nothing to restore, one default terminal is opened, but only if no tab exists
            // yet.
            if (layout is null || layout.Count == 0)
            {
                if (_sessions.Count == 0)
                    CreateTerminal("");
                return;
            }

            var activeId = "";
            foreach (var tab in layout)
            {
                // A saved shell that is no longer available falls back through ResolveShell to the
                // last or default shell.
                var shell = ResolveShell(tab.ShellId);

                // The saved folder, falling back to the project root if it no longer exists.
                var cwd = TerminalPathHelpers.FirstExistingDir(tab.Cwd);
                var startCwd = cwd.Length > 0 ? cwd : WorkingDirectory;

                // Tabs are created inactive so the active tab can be chosen after the loop. Each
                // is appended in saved order.
                var id = CreateSession(
                    LaunchCommandFor(shell),
                    startCwd,
                    TerminalShellIconResolver.GetIcon(shell.Id),
                    shell.DisplayName,
                    tab.ColorId,
                    makeActive: false,
                    shellId: shell.Id);

                var entry = FindEntry(id);
                // A saved title replaces the disambiguated base name. CustomName stays empty here,
                // so a later empty rename reverts to BaseName.
                if (entry is not null && !string.IsNullOrEmpty(tab.Title))
                    entry.Title = tab.Title;

                // The first tab is the fallback, and any flagged tab replaces it. If several are
                // flagged the last wins; saved [A, B active, C] activates B.
                if (tab.IsActive || activeId.Length == 0)
                    activeId = id;
            }

            // The active id is set once, and a single sync covers the whole batch.
            _activeId = activeId;
            PostSync();
        }

        // Records tabs for restore once the host is ready, with no effect on the running set.
        public void SeedLayout(IReadOnlyList<TerminalTabState> layout)
        {
            // Null or empty input leaves any earlier pending layout in place. Otherwise a copy of
            // the list is held.
            if (layout is not null && layout.Count > 0)
                _pendingLayout = layout.ToList();
        }

        /// <summary>
        /// Only non-external tabs are saved. The folder prefers the shell-reported path, then the
        /// session's own query, then the start folder.
        /// </summary>
        private List<TerminalTabState> CaptureLayout() => _sessions
            .Where(IsProjectScoped)
            .Select(e => new TerminalTabState
            {
                ShellId = e.ShellId,
                Title = e.Title,
                ColorId = e.ColorId,
                Cwd = TerminalPathHelpers.FirstExistingDir(
                    e.ReportedCwd,
                    e.Session.GetCurrentDirectory(),
                    e.WorkingDirectory),
                IsActive = e.Session.Id == _activeId,
            })
            .ToList();

        public void UpdateTheme(bool isDark)
        {
            if (_disposed)
                return;
            // The theme is stored even before the host is ready; OnHostReady posts it then.
            _isDarkTheme = isDark;
            if (_hostReady)
                PostSetTheme();
        }

        private void PostSetTheme()
        {
            PostMessage(new SetThemeMessage { IsDark = _isDarkTheme }, "setTheme");
        }

        private void CreateTerminal(string shellId)
        {
            // An empty shell id reuses the last shell used.
            var shell = ResolveShell(shellId);

            if (LastShellId != shell.Id)
            {
                LastShellId = shell.Id;
                LastShellChanged?.Invoke(this, shell.Id);
            }

            CreateSession(
                LaunchCommandFor(shell),
                WorkingDirectory,
                TerminalShellIconResolver.GetIcon(shell.Id),
                shell.DisplayName,
                "",
                shellId: shell.Id);
            PostSync();
        }

        private string LaunchCommandFor(TerminalShellProfile profile)
        {
            // Only PowerShell profiles get extra arguments, and only with integration on and the
            // script present on disk. Every other case launches the plain profile command.
            if (!ShellIntegrationEnabled || profile.Id is not (PwshShellId or WindowsPowerShellShellId))
                return profile.Command;

            var path = ShellIntegrationScriptPath();
            if (path.Length == 0)
                return profile.Command;

            // Single quotes are doubled for the PowerShell single-quoted literal, so a script at
            // C:\a'b\x.ps1 is written as 'C:\a''b\x.ps1'. The try/catch only warns on failure, and
            // -NoExit keeps the shell open either way.
            static string NSingleQuoted(string value) => value.Replace("'", "''");
            return $"{profile.Command} -ExecutionPolicy Bypass -NoExit -Command \"" +
                   $"try {{ . '{NSingleQuoted(path)}' }} catch {{ Write-Warning 'Studio shell integration failed to load: '$_ }}\"";
        }

        private static string ShellIntegrationScriptPath()
        {
            // The script is looked up beside the application binaries; an empty string means it is
            // absent.
            var path = Path.Combine(AppContext.BaseDirectory, "ShellIntegration", "studio-shell-integration.ps1");
            return File.Exists(path) ? path : string.Empty;
        }

        private void DuplicateTerminal(string id, string reportedCwd)
        {
            // The same shell type in the source's current folder (falling back to its
            // starting folder), sitting right beside the source.
            var sourceIndex = _sessions.FindIndex(e => e.Session.Id == id);
            if (sourceIndex < 0)
                return;

            var source = _sessions[sourceIndex];
            if (source.IsExternal)
                return; // Externals must not be respawned outside their host's lifecycle

            // The folder is the first existing of: the page-reported one, the shell-reported one,
            // the session's current one, then its start folder.
            var cwd = TerminalPathHelpers.FirstExistingDir(
                reportedCwd,
                source.ReportedCwd,
                source.Session.GetCurrentDirectory(),
                source.WorkingDirectory);
            // Inserted just right of the source with its environment and arguments. makeActive
            // keeps its default, so the copy becomes the active tab.
            var newId = CreateSession(
                source.Command,
                cwd,
                source.Icon,
                source.BaseName,
                source.ColorId,
                insertIndex: sourceIndex + 1,
                environment: source.Environment,
                arguments: source.Arguments,
                shellId: source.ShellId);

            // A custom name travels too, disambiguated against the source.
            if (source.CustomName.Length > 0)
            {
                var newEntry = FindEntry(newId);
                if (newEntry is not null)
                {
                    newEntry.CustomName = source.CustomName;
                    // Disambiguated against titles that include the source's, so a copy of a tab
                    // named build becomes build (2).
                    newEntry.Title = Disambiguate(source.CustomName);
                }
            }

            PostSync();
        }

        private string CreateSession(
            string command,
            string workingDirectory,
            string icon,
            string baseName,
            string colorId,
            int insertIndex = -1,
            bool makeActive = true,
            IReadOnlyDictionary<string, string> environment = null,
            IReadOnlyList<string> arguments = null,
            string shellId = "")
        {
            var id = $"t{++_idCounter}";

            // The session's environment is the caller's merged over the COLORFGBG hint.
            var session = new TerminalSession(id, _processFactory, command, workingDirectory, BuildSessionEnvironment(environment), arguments);
            // Output goes to PostOutput, which marshals by itself, while markers and exit are
            // queued onto the dispatcher. An exit after a manual close finds no entry, so
            // CloseTerminal does nothing.
            session.OutputProduced += data => PostOutput(id, data);
            session.MarkerProduced += marker => _dispatcher.BeginInvoke(() => OnSessionMarker(id, marker));
            session.Exited += () => _dispatcher.BeginInvoke(() => CloseTerminal(id));

            var entry = new Entry
            {
                Session = session,
                ShellId = shellId,
                Command = command,
                Arguments = arguments,
                Environment = environment,
                WorkingDirectory = workingDirectory,
                Icon = icon,
                BaseName = baseName,
                Title = Disambiguate(baseName),
                ColorId = colorId,
            };

            // A negative or out-of-range index appends at the end.
            if (insertIndex < 0 || insertIndex > _sessions.Count)
                _sessions.Add(entry);
            else
                _sessions.Insert(insertIndex, entry);

            if (makeActive)
                _activeId = id;

            return id;
        }

        private void ActivateTerminal(string id)
        {
            // Unknown or already-active ids return early, so no redundant sync is posted.
            if (FindEntry(id) is null || _activeId == id)
                return;

            _activeId = id;
            _activity.Clear(id); // Viewing acknowledges the tab.
            PostSync();
            SyncActivitySweep();
        }

        private void RequestCloseTerminal(string id)
        {
            var entry = FindEntry(id);
            if (entry is null)
                return;

            // Running means a child process exists or the tracker saw a command start without a
            // finish. External tabs close without asking.
            var running = entry.Session.HasRunningChildProcess() || _activity.IsCommandRunning(id);
            if (!entry.IsExternal && running && !ConfirmCloseRunning(entry.Title, count: 1))
                return;

            CloseTerminal(id);
        }

        private void ClearTerminalScreen(string id)
        {
            var entry = FindEntry(id);
            // Unknown ids and cmd tabs are ignored. For other shells the form feed is written to
            // the session like a typed key.
            if (entry is null || entry.ShellId == CmdShellId)
                return;

            entry.Session.WriteInput(ClearScreenInput);
        }

        // No bridge handler: embedders supply the prompt; with none, closing proceeds unprompted.
        private bool ConfirmCloseRunning(string title, int count)
        {
            // With no handler installed the result is true, so closing goes ahead.
            var confirm = ConfirmClose;
            return confirm is null || confirm(new TerminalCloseConfirmation { Title = title ?? string.Empty, Count = count });
        }

        private void CloseTerminal(string id)
        {
            var index = _sessions.FindIndex(e => e.Session.Id == id);
            if (index < 0)
                return;

            var entry = _sessions[index];
            // Removed before disposal, so an Exited callback for this id later finds nothing to
            // close.
            _sessions.RemoveAt(index);
            _activity.Remove(id);

            try
            {
                entry.Session.Dispose();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal:{id}] Error disposing session: {ex}");
            }

            // Move focus to a neighbor when the active terminal closes.
            if (_activeId == id)
            {
                // The tab now at the closed index becomes active, or the new last tab. With
                // [t1,t2,t3], closing active t3 picks t2, and closing active t1 also picks t2.
                _activeId = _sessions.Count == 0
                    ? ""
                    : _sessions[Math.Min(index, _sessions.Count - 1)].Session.Id;
            }

            PostSync();
        }

        private void ReorderTerminals(List<string> order)
        {
            if (order is null || order.Count == 0)
                return;

            // Unknown, null and repeated ids are skipped. With [t1,t2,t3] and order [t3,t9,t3],
            // the first pass yields [t3] and the second appends t1 and t2.
            var byId = _sessions.ToDictionary(e => e.Session.Id);
            var reordered = new List<Entry>(_sessions.Count);

            foreach (var id in order)
            {
                if (id is not null && byId.TryGetValue(id, out var entry) && !reordered.Contains(entry))
                    reordered.Add(entry);
            }

            // Keep terminals missing from the order so a stale drag payload can't drop them.
            foreach (var entry in _sessions)
            {
                if (!reordered.Contains(entry))
                    reordered.Add(entry);
            }

            if (reordered.Count != _sessions.Count)
                return;

            _sessions.Clear();
            _sessions.AddRange(reordered);
            PostSync();
        }

        private void RenameTerminal(string id, string title)
        {
            var entry = FindEntry(id);
            if (entry is null)
                return;

            // A null or whitespace title clears the custom name and shows the base name again.
            // Custom names are not disambiguated, so two tabs may share one.
            var name = title?.Trim() ?? string.Empty;
            entry.CustomName = name;
            entry.Title = name.Length == 0 ? entry.BaseName : name;
            PostSync();
        }

        private void SetColorTerminal(string id, string colorId)
        {
            var entry = FindEntry(id);
            if (entry is null)
                return;

            // Only the configured palette plus the clear option (empty) is accepted.
            var resolved = colorId ?? string.Empty;
            // Unknown color ids are ignored, leaving the current color unchanged.
            if (resolved.Length > 0 && _labels.Colors.All(c => c.Id != resolved))
                return;

            entry.ColorId = resolved;
            PostSync();
        }

        private void ExportText(string id, string text)
        {
            var entry = FindEntry(id);
            if (entry is null)
                return;

            // A null text is raised as an empty string, with the tab's title for naming the
            // export.
            ExportTextRequested?.Invoke(this, new TerminalExportEventArgs(entry.Title, text ?? string.Empty));
        }

        private void OpenPath(string id, string path, string cwd)
        {
            if (string.IsNullOrWhiteSpace(path))
                return;

            // An empty result means the path could not be resolved, so nothing is raised.
            var resolved = ResolvePath(id, path, cwd);
            if (!string.IsNullOrEmpty(resolved))
                OpenPathRequested?.Invoke(this, resolved);
        }

        private void OnAttention(string terminalId, string title, string body)
        {
            // Attention for closed tabs is dropped. The tracker records the signal only for tabs
            // not being viewed, but the event still fires for any known tab.
            if (FindEntry(terminalId) is null)
                return;

            if (!IsViewed(terminalId) && _activity.NoteSignal(terminalId))
                PostSync();

            AttentionRequested?.Invoke(this, new TerminalAttentionEventArgs(
                terminalId,
                Sanitize(title, 120),
                Sanitize(body, 300),
                isActiveTerminal: _activeId == terminalId,
                isExplicitSignal: true));
        }

        // Strips the control characters so escape input can't reach the notification, then
        // caps the length.
        private static string Sanitize(string text, int maxLength)
        {
            // For example, "Build\tdone" followed by an escape and "[0m" becomes "Build done[0m".
            // The tab turns into a space, the escape is dropped, and the rest is cut at maxLength
            // before trimming.
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            var builder = new StringBuilder(Math.Min(text.Length, maxLength));
            foreach (var ch in text)
            {
                if (builder.Length >= maxLength)
                    break;
                if (!char.IsControl(ch))
                    builder.Append(ch);
                else if (ch is ' ' or '\t')
                    builder.Append(' ');
            }

            return builder.ToString().Trim();
        }

        /// <summary>
        /// Raised after every sync with the tab count and whether any tab is working or needs
        /// attention.
        /// </summary>
        private void RaisePanelState()
            => PanelStateChanged?.Invoke(this, new TerminalPanelState(
                _sessions.Count,
                _activity.AnyWorking,
                _activity.AnyAttention));

        // The viewed tab counts as seen while the user has focus in the panel.
        private bool _userViewing = true;

        private bool IsViewed(string id) => _userViewing && id == _activeId;

        /// <summary>
        /// Records output of a tab that is not being viewed; ignored once disposed or for closed sessions.
        /// </summary>
        private void NoteActivity(string id, int byteCount)
        {
            // Output of the tab being viewed, or of a closed tab, never changes activity state.
            if (_disposed || IsViewed(id) || FindEntry(id) is null)
                return;

            if (_activity.NoteOutput(id, byteCount))
                PostSync();

            SyncActivitySweep();
        }

        // Session markers arrive here on the dispatcher.
        private void OnSessionMarker(string id, TerminalMarker marker)
        {
            if (_disposed)
                return;

            var entry = FindEntry(id);
            if (entry is null)
                return;

            switch (marker.Kind)
            {
                case TerminalMarkerKind.CommandExecuting:
                    // The viewed flag lets the tracker decide whether this start should show as
                    // working.
                    if (_activity.NoteCommandStart(id, IsViewed(id)))
                        PostSync();

                    SyncActivitySweep();
                    break;
                case TerminalMarkerKind.CommandFinished:
                    OnCommandFinished(id, marker.ExitCode);
                    break;
                case TerminalMarkerKind.PromptStart:
                case TerminalMarkerKind.CommandStart:
                    if (_activity.NotePrompt(id))
                        PostSync();

                    SyncActivitySweep();
                    break;
                case TerminalMarkerKind.WorkingDirectory:
                    // Stored in host form. CaptureLayout and DuplicateTerminal prefer it over the
                    // session's own folder query.
                    entry.ReportedCwd = TerminalPathHelpers.FromShellPath(entry.ShellId, marker.Path);
                    break;
            }
        }

        private void OnCommandFinished(string id, int? exitCode)
        {
            // The attention event fires only when the tracker both changed state and left the tab
            // needing attention; the exit code may be null.
            if (_activity.NoteCommandEnd(id, exitCode, IsViewed(id)))
            {
                PostSync();

                if (_activity.ActivityOf(id) == TerminalActivity.Attention)
                    AttentionRequested?.Invoke(this, new TerminalAttentionEventArgs(id, "", "", isActiveTerminal: _activeId == id, isExplicitSignal: false));
            }
            
            SyncActivitySweep();
        }

        private void RunActivitySweep()
        {
            if (_disposed)
                return;

            // The tracker receives CanEscalateActivity and returns whether any state changed plus
            // the ids it escalated.
            var result = _activity.Sweep(CanEscalateActivity);
            if (result.Changed)
                PostSync();
            
            foreach (var id in result.Escalated)
            {
                // Escalated ids are checked again because the sweep runs queued, after tabs may
                // have closed.
                if (FindEntry(id) is not null)
                    AttentionRequested?.Invoke(this, new TerminalAttentionEventArgs(id, "", "", isActiveTerminal: _activeId == id, isExplicitSignal: false));
            }
            
            SyncActivitySweep();
        }

        // External terminals can have no foreground-process signal, trust heartbeats there.
        private bool CanEscalateActivity(string id)
        {
            // Non-external tabs escalate only while a child process runs. External sessions
            // escalate on the tracker's signals alone.
            var entry = FindEntry(id);
            return entry is not null
                && (entry.Session.IsExternal || entry.Session.HasRunningChildProcess());
        }

        private void SyncActivitySweep()
        {
            if (_disposed)
                return;

            // Called after every activity change, including from the sweep itself, so the timer
            // stops once no tab is working.
            var wanted = _activity.AnyWorking;
            if (wanted == _activitySweepRunning)
                return;

            _activitySweepRunning = wanted;
            var interval = wanted ? ActivitySweepIntervalMs : Timeout.Infinite;
            _activitySweepTimer.Change(interval, interval);
        }

        /// <summary>
        /// Clears the attention state of the given tab.
        /// </summary>
        public void ClearAttention(string id)
        {
            // A sync is posted only if the tracker actually cleared something. The sweep is then
            // resynchronised because working state may have ended.
            if (_activity.Clear(id))
                PostSync();

            SyncActivitySweep();
        }

        // Clears whichever tab is on screen.
        public void ClearActiveAttention() => ClearAttention(_activeId);

        /// <summary>
        /// Panel focus entering/leaving the terminal; focus-in acknowledges the viewed tab.
        /// </summary>
        public void SetUserViewing(bool viewing)
        {
            // Leaving the panel makes the active tab's output count as unseen. Returning clears
            // that tab's attention.
            if (_userViewing == viewing)
                return;

            _userViewing = viewing;

            if (viewing)
                ClearActiveAttention();
        }

        // The notification wants this terminal.
        public void RequestActivate(string id) => ActivateTerminal(id);

        /// <summary>
        /// Resolves a path reported by a terminal. Relative paths resolve against the
        /// reporting tab's folder; shell paths are translated first.
        /// </summary>
        private string ResolvePath(string id, string path, string cwd)
        {
            try
            {
                // The shell-native path is translated first, and a rooted result is returned
                // without any existence check.
                path = TerminalPathHelpers.FromShellPath(FindEntry(id)?.ShellId ?? "", path);
                if (Path.IsPathRooted(path))
                    return path;

                // Relative paths resolve against the page-reported folder, then the session's
                // folder, then the project root. Path src\a.cs with cwd C:\proj gives
                // C:\proj\src\a.cs.
                var dir = TerminalPathHelpers.FirstExistingDir(
                    cwd,
                    FindEntry(id)?.Session.GetCurrentDirectory(),
                    WorkingDirectory);
                return string.IsNullOrEmpty(dir)
                    ? string.Empty
                    : Path.GetFullPath(Path.Combine(dir, path));
            }
            catch
            {
                return string.Empty; // Malformed paths from terminal input
            }
        }

        private void CloseOtherTerminals(string id)
        {
            if (FindEntry(id) is null)
                return;

            // External tabs are never victims. One confirmation covers the whole group before
            // anything closes.
            var victims = _sessions.Where(e => e.Session.Id != id && !e.IsExternal).ToList();
            if (!ConfirmCloseVictims(victims))
                return;

            foreach (var entry in victims)
                CloseTerminal(entry.Session.Id);
        }

        private void CloseTerminalsToSide(string id, bool toRight)
        {
            var index = _sessions.FindIndex(e => e.Session.Id == id);
            if (index < 0)
                return;

            // For [t1,t2,t3,t4] and id t2 at index 1, closing right takes t3 and t4, while closing
            // left takes only t1.
            var victims = (toRight ? _sessions.Skip(index + 1) : _sessions.Take(index))
                .Where(e => !e.IsExternal)
                .ToList();
            if (!ConfirmCloseVictims(victims))
                return;

            foreach (var entry in victims)
                CloseTerminal(entry.Session.Id);
        }

        /// <summary>
        /// Confirms once for the group when any victim is still running. One count, not one
        /// prompt per tab, which multi-close would otherwise spam.
        /// </summary>
        private bool ConfirmCloseVictims(List<Entry> victims)
        {
            // The prompt shows an empty title and the number of running victims. No prompt appears
            // when none are running.
            var runningCount = victims.Count(v =>
                v.Session.HasRunningChildProcess() || _activity.IsCommandRunning(v.Session.Id));
            return runningCount == 0 || ConfirmCloseRunning(string.Empty, runningCount);
        }

        private void CycleActive(int delta)
        {
            if (_sessions.Count == 0)
                return;

            // When the active id is not found, cycling counts from the first tab.
            var current = _sessions.FindIndex(e => e.Session.Id == _activeId);
            if (current < 0)
                current = 0;

            // The double modulo keeps the index non-negative. With three tabs, current 0 and delta
            // -1, this gives (-1 % 3 + 3) % 3 = 2, the last tab.
            var next = ((current + delta) % _sessions.Count + _sessions.Count) % _sessions.Count;
            ActivateTerminal(_sessions[next].Session.Id);
        }

        private void OnInput(string id, string data)
        {
            // Route by id, never the visible tab: keys belong to the tab that produced them.
            var entry = FindEntry(id);
            if (entry is null)
                return; // Terminal closed while input was in flight

            try
            {
                // Input arrives base64 encoded. A decode or write failure is traced and nothing is
                // written.
                entry.Session.WriteInput(Convert.FromBase64String(data));
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal:{id}] Error decoding input: {ex}");
            }
        }

        private void OnResize(string id, int cols, int rows, int seq)
        {
            var entry = FindEntry(id);
            // An unknown id skips the resize, but the acknowledgement below is still posted.
            entry?.Session.HandleResize(cols, rows);

            // Ack every request so the client's pending seq always clears; posted even
            // if the session just closed.
            PostMessage(new ResizeAckMessage { TerminalId = id, Seq = seq, Cols = cols, Rows = rows }, "resize ack");
        }

        private void CopyToClipboard(string text)
        {
            // Empty text never replaces the clipboard. Clipboard failures are traced and otherwise
            // ignored.
            if (string.IsNullOrEmpty(text))
                return;

            try
            {
                Clipboard.SetText(text);
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal] Clipboard copy failed: {ex}");
            }
        }

        private void PasteFromClipboard(string id)
        {
            _clipboardPaste.PasteFromClipboard(id);
        }

        /// <summary>
        /// Drops copied files or folders into the active terminal as quoted, shell-native paths.
        /// Pasting paths discloses a directory name into a prompt but never runs a command.
        /// </summary>
        public void PastePathsToActive(IReadOnlyList<string> paths)
        {
            if (_disposed || paths is null || paths.Count == 0)
                return;

            // Paths are pasted to whichever tab is active now; an empty active id finds no
            // terminal.
            _clipboardPaste.PastePathsTo(_activeId, paths);
        }

        /// <summary>
        /// Pastes an image into the active terminal.
        /// </summary>
        public void PasteImageToActive(BitmapSource image)
        {
            if (_disposed || image is null)
                return;

            _clipboardPaste.PasteImageTo(_activeId, image);
        }

        /// <summary>
        /// Accept file drops on the embedded browser and hand each path back through the same
        /// route a paste uses. Navigating the document itself would eject the SPA.
        /// </summary>
        private void OnDroppedFileRequested(object sender, INewWindowRequestedEventArgs e)
        {
            // Only file URIs are intercepted. Any other new-window request is left for the browser
            // to handle.
            if (e.Uri is null || !e.Uri.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                return;

            // Handled is set before parsing, so even a malformed file URI opens no window.
            e.Handled = true;

            string path;
            try
            {
                path = new Uri(e.Uri).LocalPath;
            }
            catch (UriFormatException)
            {
                return;
            }

            if (!string.IsNullOrEmpty(path))
                PastePathsToActive(new[] { path });
        }

        // Sends prepared text to a terminal as a paste; does nothing if the terminal
        // closed since it was queued.
        private void PasteTextTo(string id, string text)
        {
            if (FindEntry(id) is null)
                return;

            // The text is posted to the page as a paste instead of being written to the session's
            // input directly.
            PostMessage(new PasteMessage { TerminalId = id, Data = text }, "paste");
        }

        private IReadOnlyList<TerminalShellProfile> AvailableShells
            => _availableShells ??= _shellProvider.GetAvailableShells();

        private List<SyncShell> BuildShellList()
            => AvailableShells
                .Select(s => new SyncShell { Id = s.Id, Name = s.DisplayName, Icon = TerminalShellIconResolver.GetIcon(s.Id) })
                .ToList();

        private TerminalShellProfile ResolveShell(string shellId)
        {
            // Lookup order is the explicit id, then the last shell, then the provider default. An
            // id not among the available shells also falls back to the default.
            var wanted = string.IsNullOrEmpty(shellId) ? LastShellId : shellId;
            if (string.IsNullOrEmpty(wanted))
                return _shellProvider.GetDefaultShell();

            return AvailableShells.FirstOrDefault(s => s.Id == wanted) ?? _shellProvider.GetDefaultShell();
        }

        private string Disambiguate(string displayName)
        {
            // Titles are compared case-sensitively. With tabs pwsh and pwsh (2) open, another pwsh
            // gets pwsh (3); the loop ends because only finitely many titles exist.
            if (_sessions.All(e => e.Title != displayName))
                return displayName;

            var n = 2;
            while (true)
            {
                var candidate = $"{displayName} ({n})";
                if (_sessions.All(e => e.Title != candidate))
                    return candidate;
                n++;
            }
        }

        private Entry FindEntry(string id)
            => string.IsNullOrEmpty(id)
                ? null
                : _sessions.FirstOrDefault(e => e.Session.Id == id);

        private void PostSync()
        {
            // Each sync carries the full snapshot: every tab in order with its state, the shell
            // list, the selected shell and the labels. The page is never sent partial updates.
            var sync = new SyncMessage
            {
                ActiveId = _activeId,
                Terminals = _sessions.Select(e => new SyncTerminal
                {
                    Id = e.Session.Id,
                    Title = e.Title,
                    Icon = e.Icon,
                    ColorId = e.ColorId,
                    Working = _activity.ActivityOf(e.Session.Id) == TerminalActivity.Working,
                    Attention = _activity.ActivityOf(e.Session.Id) == TerminalActivity.Attention,
                }).ToList(),
                Shells = BuildShellList(),
                SelectedShellId = LastShellId,
                Colors = _labels.Colors,
                Labels = _labels,
            };

            PostMessage(sync, "sync");
            RaisePanelState();
        }

        private void PostOutput(string id, string base64)
        {
            // May be called on a session's thread. Both the post and the activity note are queued
            // onto the dispatcher.
            PostMessage(new OutputMessage { TerminalId = id, Data = base64, IsBase64 = true }, "output");

            // The byte count is estimated from the base64 length, no decode needed.
            _dispatcher.BeginInvoke(() => NoteActivity(id, base64.Length * 3 / 4));
        }

        // Posts a message, serialized by its runtime type, to the browser on the dispatcher thread.
        private void PostMessage(TerminalMessage message, string opLabel)
        {
            // Serialised at once on the calling thread but sent later on the dispatcher. The
            // message is dropped if the bridge is disposed by then or the core browser is gone.
            var json = JsonSerializer.Serialize(message, message.GetType());

            _dispatcher.BeginInvoke(() =>
            {
                if (_disposed)
                    return;

                try
                {
                    _browser.CoreBrowser?.PostWebMessageAsJson(json);
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation($"[Terminal] Error posting {opLabel}: {ex}");
                }
            });
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            // The flag is set first, so queued posts, sweeps and markers that run afterwards
            // return early.
            _disposed = true;
            _activitySweepTimer.Dispose();

            // The list is cleared before disposing, so any Exited callbacks find no entries. One
            // session failing to dispose is traced and the rest still dispose.
            var sessions = _sessions.ToList();
            _sessions.Clear();

            foreach (var entry in sessions)
            {
                try
                {
                    entry.Session.Dispose();
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation($"[Terminal] Error disposing session on teardown: {ex}");
                }
            }

            _clipboardPaste.Dispose();

            // Handlers are detached only when a core browser exists. Teardown asks for no
            // confirmation and raises no events.
            if (_browser.CoreBrowser is not null)
            {
                _browser.CoreBrowser.WebMessageReceived -= OnWebMessageReceived;
                _browser.CoreBrowser.NewWindowRequested -= OnDroppedFileRequested;
            }
        }
    }
}
