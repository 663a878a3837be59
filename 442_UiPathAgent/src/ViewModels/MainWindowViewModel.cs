/*
 * Backs the main tray window. It holds the process list received from the robot proxy, filtered by
 * name, and the list of running jobs. It exposes commands that install, start, stop, pause or
 * resume jobs and open dialogs. Initialize must run with the window handle before any hotkey
 * works: it creates the hotkey service, adds the pause/resume and stop hotkeys, subscribes to
 * proxy events and requests a first status. Job events are queued on the UI dispatcher, where
 * RunningJobs changes and the pause and stop hotkeys are switched as each job's state moves.
 * Process list updates rebuild the filtered list and add a start hotkey per process.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NLog;
using NLog.Config;
using UiPath.Agent.Properties;
using UiPath.Agent.Services;
using UiPath.Agent.Utilities;
using UiPath.Agent.Views;
using UiPath.Models;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Shared.Configuration;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Shared.Threading;

namespace UiPath.Agent.ViewModels
{
    public class MainWindowViewModel : ObservableObject
    {
        private readonly IRobotProxy _proxy;
        private readonly ISettingsOperations _settingsProxy;
        private readonly IDisplayMessage _displayMessage;
        private readonly IMainWindow _mainWindow;
        private readonly IVisualThemesService _visualThemesService;

        /// <summary>
        /// Null until Initialize runs. UserPreferencesCommand's can-execute check and
        /// AddAndActivateStartProcessHotKeys both test for this.
        /// </summary>
        private IGlobalHotKeysService _globalHotKeysService;
        private bool _keepInTaskbar;

        public MainWindowViewModel(IRobotProxy proxy, ISettingsOperations settingsProxy, IRobotStatusInfo robotInfo, IDisplayMessage displayMessage,
            IVisualThemesService visualThemesService, IMainWindow mainWindow)
        {
            _proxy = proxy;
            _settingsProxy = settingsProxy;
            _displayMessage = displayMessage;
            _visualThemesService = visualThemesService;
            _mainWindow = mainWindow;
            RobotInfo = robotInfo;
        }

        private System.Windows.Threading.Dispatcher Dispatcher => Application.Current.Dispatcher;

        private void RunOnDispatcher(Action action)
        {
            // BeginInvoke only queues the action, so callers return before it runs.
            Dispatcher.BeginInvoke(action);
        }

        public IRobotStatusInfo RobotInfo { get; }
        public ObservableCollection<JobViewModel> RunningJobs { get; } = new ObservableCollection<JobViewModel>();
        /// <summary>
        /// Jobs started from this window. Only these get an error dialog when they complete with an
        /// exception. Membership depends on JobData equality.
        /// </summary>
        private readonly HashSet<JobData> _agentStartedJobs = new HashSet<JobData>();
        /// <summary>
        /// Replaced as a whole list rather than edited in place, so a change notification is raised
        /// by hand.
        /// </summary>
        public List<ProcessViewModel> FilteredProcesses { get; private set; } = new List<ProcessViewModel>();
        private List<ProcessViewModel> _processes = new List<ProcessViewModel>();
        private string _processNameFilter = string.Empty;

        public void Initialize(IntPtr windowHandle)
        {
            _globalHotKeysService = new GlobalHotKeysService(windowHandle);
            // These two hotkeys are added here but only activated in
            // SwitchGlobalHotKeysForRunningJob. Each acts on the job currently running in the
            // foreground.
            _globalHotKeysService.AddHotKey(AgentSettings.GetGlobalHotKey(GlobalHotKeyNames.PauseResumeGlobalHotKey.ToString()), (s, e) => RunningJobForegroundAction(job => PauseOrResumeJob(job)));
            _globalHotKeysService.AddHotKey(AgentSettings.GetGlobalHotKey(GlobalHotKeyNames.StopGlobalHotKey.ToString()), (s, e) => RunningJobForegroundAction(job => StopJob(job.Job)));

            _mainWindow.RefreshAdvised += () => RefreshStatus();

            // Job events are queued on the dispatcher so RunningJobs and the hotkey service are
            // changed there.
            _proxy.JobCompleted += args => RunOnDispatcher(() => OnJobCompleted(args));
            _proxy.JobStatusChanged += args => RunOnDispatcher(() => OnJobStatusChanged(args));
            // The process list handler is not queued on the dispatcher. Its task is not awaited,
            // and failures are only traced.
            _proxy.ProcessListUpdated += args => OnProcessListUpdated(args).TraceError();
            RefreshStatus();
        }

        private void AddOrUpdateRunningJob(JobStatusChangedEventArgs changedArgs)
        {
            // Jobs are matched by JobData. An index of -1 means this is a new job.
            int runningJobIndex = RunningJobs.FindIndex(j => j.Job == changedArgs.Job);
            var existingRunningJob = runningJobIndex == -1 ? null : RunningJobs[runningJobIndex];
            // A fresh view model replaces the old one instead of being edited. The replace
            // notification from the collection then refreshes bindings.
            var updatedRunningJob = new JobViewModel(changedArgs);
            // Must run before the collection changes, because it compares the old entry's state
            // with the new one.
            SwitchGlobalHotKeysForRunningJob(existingRunningJob, updatedRunningJob);

            if (existingRunningJob == null)
            {
                RunningJobs.Add(updatedRunningJob);
                RecalculateFilteredProcesses();
            }
            else
            {
                RunningJobs[runningJobIndex] = updatedRunningJob;
            }
        }

        private void RemoveRunningJob(JobData job)
        {
            // Removes every entry for this job. The pause and stop hotkeys are not touched here.
            RunningJobs.RemoveAll(j => j.Job == job);
            RecalculateFilteredProcesses();
        }

        private void RecalculateFilteredProcesses()
        {
            // Always rebuilt from the full _processes list. HasProcesses and HeaderListText depend
            // on it, so they are notified as well.
            FilteredProcesses = _processes.Where(p => ProcessSearchHelper.Matches(p.Name, ProcessNameFilter)).ToList();
            OnPropertyChanged(nameof(FilteredProcesses));
            OnPropertyChanged(nameof(HasProcesses));
            OnPropertyChanged(nameof(HeaderListText));
        }

        public string ProcessNameFilter
        {
            get => _processNameFilter;
            set
            {
                // Setting the same filter again does not trigger a recalculation.
                if (value != _processNameFilter)
                {
                    _processNameFilter = value;
                    RecalculateFilteredProcesses();
                }
            }
        }

        public bool HasProcesses => FilteredProcesses.Count > 0;

        public string HeaderListText => HasProcesses
            ? Resources.MainWindowViewModel_HeaderListText_AvailableProcesses
            : Resources.MainWindowViewModel_HeaderListText_NoProcessesAvailable;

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

        private RelayCommand _refreshCommand;
        /// <summary>
        /// Created on first access and cached. Passing true forces the proxy to resend the process
        /// list.
        /// </summary>
        public RelayCommand RefreshCommand => _refreshCommand ??
                                              (_refreshCommand = new RelayCommand(_displayMessage,
                                                  param => RefreshStatus(true)));

        private RelayCommand _settingsCommand;
        public RelayCommand SettingsCommand => _settingsCommand ??
                                               (_settingsCommand =
                                                   new RelayCommand(_displayMessage,
                                                       param => SettingsDialog.ShowSingle(_settingsProxy, _proxy,
                                                           RobotInfo)));

        private RelayCommand _userPreferencesCommand;

        public RelayCommand UserPreferencesCommand => _userPreferencesCommand ??
                                                      (_userPreferencesCommand = new RelayCommand(_displayMessage,
                                                          _ =>
                                                          {
                                                              PreferencesDialog.ShowPreferencesDialog(
                                                                  _globalHotKeysService,
                                                                  _visualThemesService,
                                                                  _processes.Select(p => p.Name).ToList());
                                                              // Read again from settings after the preferences
                                                              // dialog returns, so a change made there reaches the
                                                              // bound property.
                                                              KeepInTaskbar = AgentSettings.KeepInTaskbar;
                                                          },
                                                          _ => _globalHotKeysService != null));

        private RelayCommand _openLogsCommand;
        public RelayCommand OpenLogsCommand => _openLogsCommand ??
                                               (_openLogsCommand = new RelayCommand(_displayMessage,
                                                   param => OpenLogs()));

        private void OpenLogs()
        {
            // Uses the folder named in NLog.config if there is one, otherwise the default logs
            // folder. The folder is created first so opening it cannot fail on a missing path.
            var folderToOpen = GetLoggingPathFromConfiguration() ?? UserConfiguration.LogsFolder;

            Directory.CreateDirectory(folderToOpen);

            using (var process = new Process())
            {
                process.StartInfo.FileName = folderToOpen;
                process.Start();
            }
        }

        private string GetLoggingPathFromConfiguration()
        {
            try
            {
                var logDirectory = "WorkflowLoggingDirectory";
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NLog.config");
                // The second argument, false, makes a malformed config throw. That exception is
                // caught below and the method returns null.
                var xmlConfig = new XmlLoggingConfiguration(path, false);
                var hasVariable = xmlConfig.Variables.TryGetValue(logDirectory, out var layout);
                if (hasVariable)
                {
                    // Rendering against an empty event still expands any variables nested inside
                    // the layout.
                    var evt = NLog.LogEventInfo.CreateNullEvent(); // we don't care about the variables - this way they will be rendered too to the final values
                    return layout.Render(evt);
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }

            // Null means the variable is missing or the config could not be read, and the caller
            // then falls back.
            return null;
        }

        private RelayCommand _helpCommand;
        public RelayCommand HelpCommand => _helpCommand ??
                                           (_helpCommand = new RelayCommand(_displayMessage,
                                               param => DisplayHelp()));

        private void DisplayHelp()
        {
            // Shell execute hands the documentation URL to its default handler, with the Documents
            // folder as the working directory.
            using (var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    UseShellExecute = true,
                    FileName = UrlProvider.UrlRobotDocumentation,
                    WorkingDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                }
            })
            {
                process.Start();
            }
        }

        private RelayCommand _exitCommand;
        public RelayCommand ExitCommand => _exitCommand ??
                                           (_exitCommand = new RelayCommand(_displayMessage,
                                               param => _mainWindow.Exit()));

        private RelayAsyncCommand _processActionCommand;
        public RelayAsyncCommand ProcessActionCommand => _processActionCommand ??
                                                         (_processActionCommand = new RelayAsyncCommand(_displayMessage,
                                                             param => InstallOrStartProcess((ProcessViewModel)param)));

        private RelayAsyncCommand _runInMainSessionCommand;
        public RelayAsyncCommand RunInMainSessionCommand => _runInMainSessionCommand ??
                                                            (_runInMainSessionCommand = new RelayAsyncCommand(_displayMessage,
                                                                param => StartJob(((ProcessViewModel)param).Key, TargetSession.Current)));

        private RelayAsyncCommand _runInChildSessionCommand;
        public RelayAsyncCommand RunInChildSessionCommand => _runInChildSessionCommand ??
                                                             (_runInChildSessionCommand = new RelayAsyncCommand(_displayMessage,
                                                                 param => StartJob(((ProcessViewModel)param).Key, TargetSession.Child)));
        private RelayAsyncCommand _cancelJobCommand;
        public RelayAsyncCommand CancelJobCommand => _cancelJobCommand ??
                                                     (_cancelJobCommand = new RelayAsyncCommand(_displayMessage,
                                                         param => StopJob(((JobViewModel)param).Job)));

        private RelayAsyncCommand _pauseJobCommand;
        public RelayAsyncCommand PauseJobCommand => _pauseJobCommand ??
                                                    (_pauseJobCommand = new RelayAsyncCommand(_displayMessage,
                                                        param => PauseOrResumeJob((JobViewModel)param)));

        private ICommand _showWindowCommand;
        public ICommand ShowWindowCommand => _showWindowCommand ??
                                             (_showWindowCommand = new RelayCommand(_displayMessage,
                                                 param => _mainWindow.Open()));

        private RelayCommand _closeWindowCommand;
        public RelayCommand CloseWindowCommand => _closeWindowCommand ??
                                                  (_closeWindowCommand = new RelayCommand(_displayMessage,
                                                      param => _mainWindow.Close()));

        internal void RefreshStatus(bool force = false)
        {
            // force true asks the proxy to send the process list again even if it has not changed.
            _proxy.RefreshStatus(new RefreshStatusParameters { ForceProcessListUpdate = force });
        }

        internal async Task InstallOrStartProcess(ProcessViewModel process)
        {
            // Any other state does nothing.
            switch (process.State)
            {
                case ProcessInstallationState.NotInstalled:
                    await InstallProcess(process.Key);
                    break;
                case ProcessInstallationState.Ready:
                    await StartJob(process.Key);
                    break;
            }
        }

        private async Task InstallAndStartProcess(string processName)
        {
            // Looks the process up by Name at the time of the hotkey press and uses the first
            // match. An unknown name does nothing. A failed install, which returns false, skips
            // the start.
            var process = _processes.FirstOrDefault(p => p.Name == processName);
            if (process != null
                && (process.State == ProcessInstallationState.Ready || await InstallProcess(process.Key)))
            {
                await StartJob(process.Key);
            }
        }

        private async Task StartJob(string processKey, TargetSession? targetSessionOverride = null)
        {
            // The job is recorded only after the proxy returns it. If StartAgentJob throws,
            // nothing is added.
            var jobData = await _proxy.StartAgentJob(new StartJobParameters(processKey) { TargetSessionOverride = targetSessionOverride });
            _agentStartedJobs.Add(jobData);
        }

        internal async Task OnProcessListUpdated(ProcessListUpdatedArgs args)
        {
            // The whole list is replaced by the new view models.
            _processes = args.Processes.Select(p => new ProcessViewModel(p)).ToList();
            // The 50 ms pause happens only when the entry assembly is the one that contains
            // AgentAppBootstrapper. In other hosts the list is recalculated at once.
            if (Assembly.GetEntryAssembly() == typeof(AgentAppBootstrapper).Assembly)
            {
                await Task.Delay(50);
            }
            RecalculateFilteredProcesses();
            // Runs after the filtered list is rebuilt, so processes that just appeared get their
            // hotkeys.
            AddAndActivateStartProcessHotKeys();
        }

        private void OnJobStatusChanged(JobStatusChangedEventArgs args)
        {
            AddOrUpdateRunningJob(args);
        }

        private void OnJobCompleted(JobCompletedEventArgs args)
        {
            // The job is removed from the list whoever started it. Remove returns false for jobs
            // not started here, so no dialog appears for those.
            RemoveRunningJob(args.Job);
            if (_agentStartedJobs.Remove(args.Job) && args.Exception != null)
            {
                var errorMessage = string.Format(Resources.ExecutionError, args.Job.DisplayName, args.Exception.Message);
                _displayMessage.ShowError(errorMessage, args.Exception.ToString(), "OnJobCompleted: " + errorMessage);
            }
        }

        private async Task<bool> InstallProcess(string processKey)
        {
            Trace.TraceInformation("InstallProcess " + processKey);
            try
            {
                // Returns true on success. On failure it shows the error and returns false, which
                // InstallAndStartProcess uses to skip the start.
                await _proxy.InstallProcess(new InstallProcessParameters(processKey));
                return true;
            }
            catch (Exception exception)
            {
                exception.Trace();
                _displayMessage.ShowError(exception);
                return false;
            }
        }

        internal async Task StopJob(JobData job)
        {
            var displayMessage = string.Format(Resources.CancelJobQuestion, job.DisplayName);
            // The proxy is only called if the user confirms. If the stop call fails, the job is
            // still removed from the list.
            if (_displayMessage.ShowQuestion(displayMessage, "CancelJobConfirmationMessageBox"))
            {
                try
                {
                    await _proxy.StopJob(new StopJobParameters(job.Identifier));
                }
                catch (Exception exception)
                {
                    exception.Trace();
                    RemoveRunningJob(job);
                }
            }
        }

        internal async Task PauseOrResumeJob(JobViewModel job)
        {
            try
            {
                // Other statuses do nothing. Failures are only traced, not shown to the user.
                if (job.Status == JobStatus.Running)
                {
                    await _proxy.PauseJob(new PauseJobParameters(job.Job.Identifier));
                }
                else if (job.Status == JobStatus.Paused)
                {
                    await _proxy.ResumeJob(new ResumeJobParameters(job.Job.Identifier));
                }
            }
            catch (Exception exception)
            {
                exception.Trace();
            }
        }

        private void AddAndActivateStartProcessHotKeys()
        {
            // Can be reached before Initialize, because a process list update may arrive first.
            if (_globalHotKeysService == null)
            {
                Trace.TraceError("Main Tray window not loaded when trying to activate start process hot keys");
                return;
            }

            var persistedProcessHotKeys = AgentSettings.GetGlobalHotKeys();

            foreach (var process in _processes)
            {
                // Uses the persisted hotkey whose Name equals process.Process.Name. Otherwise it
                // creates an empty hotkey named after process.Name.
                var hotkey = persistedProcessHotKeys.FirstOrDefault(key => key.Name == process.Process.Name) ?? GlobalHotKey.CreateEmpty(process.Name);

                // Names that are already active are skipped, so repeated list updates do not add a
                // second handler.
                if (_globalHotKeysService.IsActive(hotkey.Name))
                {
                    continue;
                }
                // The async lambda is not awaited by anything, so exceptions are caught inside it
                // and shown to the user.
                _globalHotKeysService.AddHotKey(hotkey, async (s, e) =>
                {
                    try
                    {
                        await InstallAndStartProcess(hotkey.Name);
                    }
                    catch (Exception ex)
                    {
                        _displayMessage.ShowError(ex);
                    }
                });
                _globalHotKeysService.ActivateHotKey(hotkey.Name);
            }
        }

        private void SwitchGlobalHotKeysForRunningJob(JobViewModel oldJob, JobViewModel newJob)
        {
            // A null job counts as not pausable. For example, a job going from Running (pausable)
            // to a state that is not pausable deactivates pause/resume, and a new pausable job
            // activates it.
            var oldPausable = oldJob?.Pausable ?? false;
            var newPausable = newJob?.Pausable ?? false;

            if (!oldPausable && newPausable)
            {
                _globalHotKeysService.ActivateHotKey(GlobalHotKeyNames.PauseResumeGlobalHotKey.ToString());
            }
            else if (oldPausable && !newPausable)
            {
                _globalHotKeysService.DeactivateHotkey(GlobalHotKeyNames.PauseResumeGlobalHotKey.ToString());
            }

            // The stop hotkey is activated when a job first appears. The only caller shown always
            // passes a non-null newJob.
            if (oldJob == null && newJob != null)
            {
                _globalHotKeysService.ActivateHotKey(GlobalHotKeyNames.StopGlobalHotKey.ToString());
            }
            else if (oldJob != null && newJob == null)
            {
                _globalHotKeysService.DeactivateHotkey(GlobalHotKeyNames.StopGlobalHotKey.ToString());
            }
        }

        private void RunningJobForegroundAction(Func<JobViewModel, Task> jobAction)
        {
            // Runs on the dispatcher so RunningJobs is read there. It picks the first job whose
            // ForegroundStatus is Running; if there is none, the key press does nothing.
            RunOnDispatcher(async () =>
            {
                var foregroundJob = RunningJobs.FirstOrDefault(j => j.ForegroundStatus == ForegroundStatus.Running);
                if (foregroundJob != null)
                {
                    await jobAction(foregroundJob);
                }
            });
        }
    }
}
