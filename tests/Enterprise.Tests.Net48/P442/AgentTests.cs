using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Agent;
using UiPath.Agent.Properties;
using UiPath.Agent.Services;
using UiPath.Agent.ViewModels;
using UiPath.Agent.Views;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P442
{
    /// <summary>
    /// The agent's robot-service proxy: records the calls, raises the service's events on demand.
    /// </summary>
    internal sealed class FakeRobotProxy : IRobotProxy
    {
        public List<object> Calls { get; } = new List<object>();
        public Exception Failure { get; set; }

        public event Action<JobCompletedEventArgs> JobCompleted;
        public event Action<JobStatusChangedEventArgs> JobStatusChanged;
        public event Action<ProcessListUpdatedArgs> ProcessListUpdated;
        public event Action<RobotStatusChangedEventArgs> RobotStatusChanged;

        public void RaiseStatus(RobotStatusChangedEventArgs args) => RobotStatusChanged?.Invoke(args);

        private Task<T> Record<T>(object parameters, T result)
        {
            Calls.Add(parameters);
            return Failure == null ? Task.FromResult(result) : Task.FromException<T>(Failure);
        }

        public Task RefreshStatus(RefreshStatusParameters parameters) => Record(parameters, true);
        public Task<bool> InstallProcess(InstallProcessParameters parameters, CancellationToken ct = default) => Record(parameters, true);
        public Task<JobData> StartAgentJob(StartJobParameters parameters) => Record(parameters, new JobData(null, parameters.ProcessKey, Guid.NewGuid()));
        public Task<bool> StopJob(StopJobParameters parameters) => Record(parameters, true);
        public Task PauseJob(PauseJobParameters parameters) => Record(parameters, true);
        public Task ResumeJob(ResumeJobParameters parameters) => Record(parameters, true);
        public Task<ProjectDetails> GetProjectDetails(GetProjectDetailsParameters parameters, CancellationToken ct = default) => Record(parameters, new ProjectDetails());
    }

    internal sealed class FakeDisplayMessage : IDisplayMessage
    {
        public bool Answer { get; set; } = true;
        public List<string> Shown { get; } = new List<string>();

        public void ShowError(Exception exception) => Shown.Add(exception.Message);
        public void ShowError(Exception exception, string messageBoxKey) => Shown.Add(exception.Message);
        public void ShowError(string message, string details) => Shown.Add(message);
        public void ShowError(string message, string details, string messageBoxKey) => Shown.Add(message);
        public bool ShowQuestion(string message, string messageBoxKey)
        {
            Shown.Add(message);
            return Answer;
        }
    }

    internal sealed class FakeMainWindow : IMainWindow
    {
        public event Action RefreshAdvised;
        public void Open() { }
        public void Close() { }
        public void Exit() { }
    }

    [Collection("Agent")]
    public class AgentMainWindowTests
    {
        private readonly FakeRobotProxy _proxy = new FakeRobotProxy();
        private readonly FakeDisplayMessage _display = new FakeDisplayMessage();
        private readonly MainWindowViewModel _viewModel;

        public AgentMainWindowTests()
        {
            _viewModel = new MainWindowViewModel(_proxy, null, new RobotStatusInfo(_proxy), _display, null, new FakeMainWindow());
        }

        private static LocalProcessInformation Process(string name, ProcessInstallationState state) =>
            new LocalProcessInformation(new ProcessData(name, "1.0.0", name + "-key"), state);

        private static JobViewModel Job(JobStatus status) =>
            new JobViewModel(new JobStatusChangedEventArgs { Job = new JobData(null, "Invoices", Guid.NewGuid()), Status = status, ProjectSettings = new ProjectSettings(true) });

        [Fact]
        public async Task ProcessListIsFilteredByEveryTermOfTheSearch()
        {
            await _viewModel.OnProcessListUpdated(new ProcessListUpdatedArgs(new[]
            {
                Process("Monthly report 2018", ProcessInstallationState.UpToDate),
                Process("Monthly report 2019", ProcessInstallationState.UpToDate),
                Process("Invoices", ProcessInstallationState.NotInstalled),
            }));
            Assert.Equal(3, _viewModel.FilteredProcesses.Count);

            _viewModel.ProcessNameFilter = "REPORT and 2018";
            Assert.Equal(new[] { "Monthly report 2018" }, _viewModel.FilteredProcesses.Select(p => p.Name));
            Assert.Equal(Resources.MainWindowViewModel_HeaderListText_AvailableProcesses, _viewModel.HeaderListText);

            _viewModel.ProcessNameFilter = "payroll";
            Assert.False(_viewModel.HasProcesses);
            Assert.Equal(Resources.MainWindowViewModel_HeaderListText_NoProcessesAvailable, _viewModel.HeaderListText);
        }

        [Fact]
        public async Task ProcessActionInstallsOrStartsByItsState()
        {
            await _viewModel.InstallOrStartProcess(new ProcessViewModel(Process("Invoices", ProcessInstallationState.NotInstalled)));
            await _viewModel.InstallOrStartProcess(new ProcessViewModel(Process("Payroll", ProcessInstallationState.Ready)));
            await _viewModel.InstallOrStartProcess(new ProcessViewModel(Process("Orders", ProcessInstallationState.Downloading)));

            Assert.Collection(_proxy.Calls,
                c => Assert.Equal("Invoices-key", Assert.IsType<InstallProcessParameters>(c).ProcessKey),
                c => Assert.Equal("Payroll-key", Assert.IsType<StartJobParameters>(c).ProcessKey));
        }

        [Fact]
        public async Task FailedInstallIsShownToTheUser()
        {
            _proxy.Failure = new InvalidOperationException("feed unreachable");
            await _viewModel.InstallOrStartProcess(new ProcessViewModel(Process("Invoices", ProcessInstallationState.NotInstalled)));
            Assert.Equal(new[] { "feed unreachable" }, _display.Shown);
        }

        [Fact]
        public async Task StopAsksFirstAndStopsTheJobByItsIdentifier()
        {
            var job = Job(JobStatus.Running).Job;
            _display.Answer = false;
            await _viewModel.StopJob(job);
            Assert.Empty(_proxy.Calls);

            _display.Answer = true;
            await _viewModel.StopJob(job);
            Assert.Equal(job.Identifier, Assert.IsType<StopJobParameters>(Assert.Single(_proxy.Calls)).JobIdentifier);
            Assert.Equal(string.Format(Resources.CancelJobQuestion, "Invoices"), _display.Shown.Last());
        }

        [Fact]
        public async Task PauseOrResumeFollowsTheJobStatus()
        {
            var running = Job(JobStatus.Running);
            var paused = Job(JobStatus.Paused);
            await _viewModel.PauseOrResumeJob(running);
            await _viewModel.PauseOrResumeJob(paused);
            await _viewModel.PauseOrResumeJob(Job(JobStatus.Stopping));

            Assert.Collection(_proxy.Calls,
                c => Assert.Equal(running.Job.Identifier, Assert.IsType<PauseJobParameters>(c).JobIdentifier),
                c => Assert.Equal(paused.Job.Identifier, Assert.IsType<ResumeJobParameters>(c).JobIdentifier));
            Assert.True(running.IsPauseVisible);
            Assert.True(paused.IsResumeVisible);
        }

        [Fact]
        public void RobotStatusGivesTheStateTextsAndTrayIcon()
        {
            var proxy = new FakeRobotProxy();
            var info = new RobotStatusInfo(proxy);
            Assert.True(info.IsDisconnected);
            Assert.Equal(Resources.ServiceStateViewModel_StateName_Disconnected, info.StateName);

            var changed = new List<string>();
            info.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            proxy.RaiseStatus(new RobotStatusChangedEventArgs(RobotStatus.Unlicensed) { LogInError = "No licence available" });
            Assert.Equal(Resources.ServiceStateViewModel_StateName_Unlicensed, info.StateName);
            Assert.Equal("No licence available", info.StateDescription);
            Assert.Contains(nameof(info.TrayToolTip), changed);
            Assert.EndsWith("\n" + info.StateName, info.TrayToolTip);

            proxy.RaiseStatus(new RobotStatusChangedEventArgs(RobotStatus.NotAvailable));
            Assert.False(info.IsServiceAvailable);
            Assert.Equal("Status_Error_Icon", info.StateImageRes);
        }

        [Fact]
        public void ConnectionHistoryKeepsOneKeyPerAddressEncryptedWhenSaved()
        {
            var history = new ConnectionHistory();
            Assert.True(history.AddOrUpdate(new ConnectionEntry("https://server.test/", "key-1")));
            Assert.False(history.AddOrUpdate(new ConnectionEntry("https://server.test", "key-1")));
            Assert.True(history.AddOrUpdate(new ConnectionEntry("https://server.test", "key-2")));

            var saved = history.Serialize();
            Assert.DoesNotContain("key-2", saved);

            var loaded = new ConnectionHistory();
            loaded.Deserialize(saved);
            var entry = Assert.Single(loaded.Entries);
            Assert.Equal(("https://server.test", "key-2"), (entry.OrchestratorUrl, entry.MachineKey));
            Assert.True(loaded.Remove(new ConnectionEntry("https://server.test", "other")));
            Assert.Empty(loaded.Entries);
        }

        [Fact]
        public void HotKeyTextsAndDuplicates()
        {
            var numPad = new GlobalHotKey("Invoices", Key.NumPad7, ModifierKeys.Shift | ModifierKeys.Control);
            Assert.Equal("Ctrl+Shift+Num 7", new HotKeyViewModel(numPad).HotKeyString);
            Assert.Equal("", new HotKeyViewModel("Payroll").HotKeyString);

            var same = new GlobalHotKey("Payroll", Key.NumPad7, ModifierKeys.Control | ModifierKeys.Shift);
            Assert.False(new[] { numPad, same }.VerifyHotKeysAreUnique());
            Assert.True(new[] { numPad, GlobalHotKey.CreateEmpty("a"), GlobalHotKey.CreateEmpty("b") }.VerifyHotKeysAreUnique());
        }
    }
}
