/*
 * Backs a dialog that creates a Test Manager test case in a chosen project and links it to a local
 * test case. Each keystroke in the project box goes to SearchProjectsTextChanged, which clears the
 * suggestions and restarts a one-shot timer. When the timer fires, SearchProjects runs a query on
 * the dispatcher and refills ProjectItems with the matching projects. OkCommand creates the remote
 * test case, sets its automation id, stores the returned id in settings and raises Completed.
 * Cancelling disposes the timer and the search token before completing.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.TestManagement.Utils;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.Plugin.TMH.Utils;
using UiPath.Studio.TMHApi;
using UiPath.Studio.TMHApi.Models;

namespace UiPath.Studio.Plugin.TMH.ViewModels
{
    using Project = UiPath.Studio.TMHApi.Models.Project;

    public class CreateTestManagerTestCaseViewModel : NotifyPropertyChangedImpl
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly ITestManagerApiClientFactory _testManagerApiClientFactory;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Token source of the latest search. Each new search cancels the previous one, so results
        /// that arrive late are discarded instead of replacing newer ones.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSourceProjectSearch;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Debounce delay in milliseconds between the last keystroke and the search.
        /// </summary>
        private const int _inputDelayTime = 300;

        private bool _isCompleted;
        private bool _projectIsPopupOpen;
        private Project _selectedProject;
        private string _selectedProjectText;
        private readonly Guid _testCaseId;
        private readonly string _testCaseName;
        private readonly string _projectName;
        /// <summary>
        /// One-shot debounce timer. It is created disarmed (Infinite due time) and is armed only by
        /// SearchProjectsTextChanged.
        /// </summary>
        private readonly Timer _timerSearchProjects;

        public event EventHandler<CompletedEventArgs> Completed;


        public int MinProjectCharacterCountToOpenPopup { get; } = 3;
        
        public CreateTestManagerTestCaseViewModel(
            ITestManagerApiClientFactory testManagerApiClientFactory,
            ISettingsService settingsService,
            ICommandFactory commandFactory,
            IDispatcherService dispatcherService,
            IMessageBoxService messageBoxService,
            Guid testCaseId,
            string testCaseName,
            string projectName)
        {
            _testManagerApiClientFactory = testManagerApiClientFactory;
            _settingsService = settingsService;
            _dispatcherService = dispatcherService;
            _messageBoxService = messageBoxService;
            _testCaseId = testCaseId;
            _testCaseName = testCaseName;
            _projectName = projectName;

            ProjectItems = new ObservableCollection<object>();

            // Listens to its own property changes so that the OK button's enabled state is
            // re-evaluated.
            PropertyChanged += OnPropertyChanged;

            OkCommand = commandFactory.CreateTaskCommand(CreateTestcase, CanCreateTestcase);

            CancelCommand = commandFactory.CreateCommand(Cancel, null);

            // The callback runs on a thread-pool thread, so SearchProjects sends its collection
            // and property updates through the dispatcher.
            _timerSearchProjects = new Timer(c => { SearchProjects(); }, null, Timeout.Infinite, Timeout.Infinite);

            // Preselects the default project from settings and adds it to the items so the list
            // can show it.
            if (_settingsService.DefaultProject != null)
            {
                SelectedProject = _settingsService.DefaultProject.ToProject();
                SelectedProjectText = SelectedProject.ToFormattedString();
                ProjectItems.Add(SelectedProject);
            }
        }

        public delegate CreateTestManagerTestCaseViewModel Factory(Guid testCaseId, string testCaseName, string projectName);

        public Command CancelCommand { get; }
        public TaskCommand OkCommand { get; }
        
        public bool ProjectIsPopupOpen
        {
            get => _projectIsPopupOpen;
            set => SetIfChanged(value, ref _projectIsPopupOpen);
        }

        public ObservableCollection<object> ProjectItems { get; set; }

        public Project SelectedProject
        {
            get => _selectedProject;
            set => SetIfChanged(value, ref _selectedProject);
        }

        public string SelectedProjectText
        {
            get => _selectedProjectText;
            set => SetIfChanged(value, ref _selectedProjectText);
        }

        public void SearchProjects()
        {
            // Cancels the running search even when the text is now too short, so its results are
            // dropped.
            _cancellationTokenSourceProjectSearch?.Cancel();

            // For example, "ab" (length 2) sends no request while "abc" does. Null text also
            // skips, because a null length compared with 3 is false.
            if (SelectedProjectText?.Length >= MinProjectCharacterCountToOpenPopup)
            {
                _cancellationTokenSourceProjectSearch = new CancellationTokenSource();
                var cancellationToken = _cancellationTokenSourceProjectSearch.Token;

                _dispatcherService.BeginInvokeAsync(async () =>
                {
                    try
                    {
                        // The loader item stays visible until Clear below replaces it with the
                        // results.
                        ProjectItems.Add(new AutoCompleteBoxLoaderItem());
                        ProjectIsPopupOpen = true;

                        var testManagerApiClient = await _testManagerApiClientFactory.CreateOrResolve(
                            _settingsService.TestManagerBasePath, cancellationToken);

                        var projects = await testManagerApiClient.GetProjects(
                            SelectedProjectText, 1, 100, cancellationToken);

                        // If a newer search has started since this request began, this stops
                        // before the items are cleared, so only the latest results are shown.
                        cancellationToken.ThrowIfCancellationRequested();
                        ProjectItems.Clear();

                        // A null response leaves the list empty, with the loader already removed.
                        projects?.Projects.ForEach(p => ProjectItems.Add(p));

                        ProjectIsPopupOpen = true;
                    }
                    catch (Exception ex)
                    {
                        HttpExceptionHandler.HandleHttpException(ex, _messageBoxService);
                    }
                });
            }
        }

        public void SearchProjectsTextChanged()
        {
            ProjectItems.Clear();
            // With 1 or 2 characters a "more" hint appears. Empty text just leaves the list
            // cleared. In both cases the timer below is still restarted.
            if (SelectedProjectText?.Length > 0 && SelectedProjectText?.Length < MinProjectCharacterCountToOpenPopup)
            {
                ProjectItems.Add(new AutoCompleteBoxMoreItem());
                ProjectIsPopupOpen = true;
            }

            // Every keystroke pushes the due time back, so a search runs only once 300 ms pass
            // without typing. The Infinite period keeps it from repeating.
            _timerSearchProjects.Change(_inputDelayTime, Timeout.Infinite);
        }
        
        /// <summary>
        /// Always returns true. After completion it does nothing, so Completed is not raised twice
        /// through this path.
        /// </summary>
        public bool TryCancel()
        {
            if (_isCompleted)
            {
                return true;
            }

            Cancel();

            return true;
        }

        private void Cancel()
        {
            // The timer is disposed first so no later callback can start a new search after the
            // dialog closes.
            _timerSearchProjects.Dispose();
            CancelToken(ref _cancellationTokenSourceProjectSearch);
            Complete();
        }

        /// <summary>
        /// Taken by ref so the field itself is set to null, and repeated calls then skip the cancel
        /// and dispose.
        /// </summary>
        private void CancelToken(ref CancellationTokenSource source)
        {
            if (source != null)
            {
                source.Cancel();
                source.Dispose();
                source = null;
            }
        }

        private bool CanCreateTestcase()
        {
            return SelectedProject != null;
        }

        private void Complete()
        {
            _isCompleted = true;
            Completed?.Invoke(this, new CompletedEventArgs(true));
        }

        /// <summary>
        /// Steps run in order: create the test case, link the automation id, then store the
        /// local-to-remote id mapping. If any awaited call throws, the later steps and Complete are
        /// skipped and the dialog stays open.
        /// </summary>
        private async Task CreateTestcase()
        {
            var testManagerApiClient = await _testManagerApiClientFactory.CreateOrResolve(_settingsService.TestManagerBasePath);
            var testCase = await testManagerApiClient.CreateTestCase(SelectedProject.Id, string.Empty, _testCaseName, string.Empty, _testCaseId.ToString());
            await testManagerApiClient.SetAutomationId(testCase.Id, _testCaseId.ToString(), _testCaseName, _projectName);
            _settingsService.SetTestManagerIssueKey(_testCaseId, testCase.Id);
            Complete();
        }
        
        /// <summary>
        /// Only changes to the project text re-raise CanExecuteChanged. That prompts the command to
        /// re-query CanCreateTestcase, which reads SelectedProject.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedProjectText))
            {
                OkCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
