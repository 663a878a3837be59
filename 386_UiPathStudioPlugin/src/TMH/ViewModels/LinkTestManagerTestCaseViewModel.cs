/*
 * Backs a dialog that links a local test case, given by Guid, name and project name, to a Test
 * Manager test case picked through two autocomplete boxes, one for the project and one for the
 * test case. Typing goes through the TextChanged methods, which reset the items, show a "more"
 * placeholder for short text and restart a one-shot timer. When the timer fires, the matching
 * Search method cancels the earlier search and, on the dispatcher, shows a loader item, queries
 * the API and replaces the items with the results. OK writes the link remotely and stores it in
 * settings. Either OK or cancel raises Completed, and cancel also disposes the timers and token
 * sources.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.TestManagement.Utils;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.Plugin.TMH.Utils;
using UiPath.Studio.TMHApi;
using UiPath.Studio.TMHApi.Models;
using ActiproSoftware.Windows.Controls.Editors;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.TMH.ViewModels
{
    using Project = UiPath.Studio.TMHApi.Models.Project;

    public class LinkTestManagerTestCaseViewModel : NotifyPropertyChangedImpl
    {
        private readonly IDispatcherService _dispatcherService;

        private readonly ITestManagerApiClientFactory _testManagerApiClientFactory;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Each search of a kind cancels the previous source before replacing it, so a stale
        /// request stops before it touches the items.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSourceTestCaseSearch;
        private CancellationTokenSource _cancellationTokenSourceProjectSearch;
        private readonly IMessageBoxService _messageBoxService;
        /// <summary>
        /// Debounce delay in milliseconds between the last keystroke and the search.
        /// </summary>
        private const int _inputDelayTime = 300;
        private readonly Guid _testCaseId;
        private readonly string _testCaseName;
        private readonly string _projectName;
        /// <summary>
        /// Set by Complete; after that, TryCancel returns without cancelling again.
        /// </summary>
        private bool _isCompleted;
        private bool _projectIsPopupOpen;
        private Project _selectedProject;
        private string _selectedProjectText;
        private Testcase _selectedTestcase;
        private string _selectedTestcaseText;
        private bool _testcaseIsPopupOpen;
        /// <summary>
        /// One-shot timers created disarmed with Timeout.Infinite. Their callbacks run on a
        /// thread-pool thread, so the searches marshal UI work through the dispatcher.
        /// </summary>
        private readonly Timer _timerSearchProjects;
        private readonly Timer _timerSearchTestCases;

        public event EventHandler<CompletedEventArgs> Completed;
        /// <summary>
        /// Minimum text length for a search; shorter non-empty text shows a "more" placeholder
        /// instead.
        /// </summary>
        public int MinProjectCharacterCountToOpenPopup { get; } = 3;
        public int MinTestCaseCharacterCountToOpenPopup { get; } = 3;

        public LinkTestManagerTestCaseViewModel(
            ITestManagerApiClientFactory testManagerApiClientFactory,
            ISettingsService settingsService,
            App.Desktop.MVVM.Commands.ICommandFactory commandFactory,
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
            TestcaseItems = new ObservableCollection<object>();

            // Self-subscription so OkCommand re-evaluates CanLinkIssue when the test case text
            // changes.
            PropertyChanged += OnPropertyChanged;
            OkCommand = commandFactory.CreateTaskCommand(LinkIssue, CanLinkIssue);
            CancelCommand = commandFactory.CreateCommand(Cancel);

            _timerSearchProjects = new Timer(_ =>
            {
                SearchProjects();
            }, null, Timeout.Infinite, Timeout.Infinite);

            _timerSearchTestCases = new Timer(_ =>
            {
                SearchTestCases();
            }, null, Timeout.Infinite, Timeout.Infinite);

            // Preselects the stored default project and seeds the items with it, so the box shows
            // it before any search.
            if (_settingsService.DefaultProject != null)
            {
                SelectedProject = _settingsService.DefaultProject.ToProject();
                SelectedProjectText = SelectedProject.ToFormattedString();
                ProjectItems.Add(SelectedProject);
            }
        }

        public Command CancelCommand { get; }

        public TaskCommand OkCommand { get; }

        public bool ProjectIsPopupOpen
        {
            get => _projectIsPopupOpen;
            set => SetIfChanged(value, ref _projectIsPopupOpen);
        }

        /// <summary>
        /// Typed as object so real projects can sit beside loader and "more" marker items.
        /// </summary>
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

        public Testcase SelectedTestCase
        {
            get => _selectedTestcase;
            set => SetIfChanged(value, ref _selectedTestcase);
        }

        public string SelectedTestcaseText
        {
            get => _selectedTestcaseText;

            set => SetIfChanged(value, ref _selectedTestcaseText);
        }

        public bool TestcaseIsPopupOpen
        {
            get => _testcaseIsPopupOpen;
            set => SetIfChanged(value, ref _testcaseIsPopupOpen);
        }

        public ObservableCollection<object> TestcaseItems { get; set; }

        public void SearchProjects()
        {
            // This runs even when the text is now too short, so shortening the text also stops a
            // pending search.
            if (_cancellationTokenSourceProjectSearch != null)
            {
                _cancellationTokenSourceProjectSearch.Cancel();
            }

            // Null text makes the lifted comparison false. Example: "ab" (2 characters) skips the
            // search and "abc" (3) runs it.
            if (SelectedProjectText?.Length >= MinProjectCharacterCountToOpenPopup)
            {
                _cancellationTokenSourceProjectSearch = new CancellationTokenSource();
                var cancellationToken = _cancellationTokenSourceProjectSearch.Token;
                _dispatcherService.BeginInvokeAsync(async () =>
                {
                    try
                    {
                        // The loader item shows while the request runs; the Clear below removes
                        // it.
                        ProjectItems.Add(new AutoCompleteBoxLoaderItem());
                        ProjectIsPopupOpen = true;

                        var client = await _testManagerApiClientFactory.CreateOrResolve(
                            _settingsService.TestManagerBasePath,
                            cancellationToken);

                        var projects = await client.GetProjects(SelectedProjectText, 1, 100, cancellationToken);
                        // The request may finish after a newer search has started; this check
                        // keeps the stale result from replacing the newer items.
                        cancellationToken.ThrowIfCancellationRequested();

                        ProjectItems.Clear();

                        // A null response leaves the list empty, but the popup still opens.
                        projects?.Projects.ForEach(p => ProjectItems.Add(p));

                        ProjectIsPopupOpen = true;
                    }
                    catch (Exception e)
                    {
                        // Every exception, cancellation included, goes to HttpExceptionHandler
                        // with the message box service.
                        HttpExceptionHandler.HandleHttpException(e, _messageBoxService);
                    }
                });
            }
        }

        /// <summary>
        /// Mirrors SearchProjects for test cases, with its own token source, items and popup flag.
        /// </summary>
        public void SearchTestCases()
        {
            if (_cancellationTokenSourceTestCaseSearch != null)
            {
                _cancellationTokenSourceTestCaseSearch.Cancel();
            }

            if (SelectedTestcaseText?.Length >= MinTestCaseCharacterCountToOpenPopup)
            {
                _cancellationTokenSourceTestCaseSearch = new CancellationTokenSource();
                var cancellationToken = _cancellationTokenSourceTestCaseSearch.Token;
                _dispatcherService.BeginInvokeAsync(async () =>
                {
                    try
                    {
                        TestcaseItems.Add(new AutoCompleteBoxLoaderItem());
                        TestcaseIsPopupOpen = true;

                        var client = await _testManagerApiClientFactory.CreateOrResolve(
                            _settingsService.TestManagerBasePath,
                            cancellationToken);

                        // Searches within the selected project; with no project selected, a null
                        // Id is passed.
                        var testCases = await client.SearchTestcase(
                            SelectedProject?.Id, SelectedTestcaseText, 1, 100, cancellationToken);

                        cancellationToken.ThrowIfCancellationRequested();

                        TestcaseItems.Clear();
                        testCases?.Testcases.ForEach(p => TestcaseItems.Add(p));

                        TestcaseIsPopupOpen = true;
                    }
                    catch (Exception e)
                    {
                        HttpExceptionHandler.HandleHttpException(e, _messageBoxService);
                    }
                });
            }
        }

        public void SearchProjectsTextChanged()
        {
            // Clears results on each change. One or two characters show a "more" placeholder, and
            // empty text leaves the list empty.
            ProjectItems.Clear();
            if (SelectedProjectText?.Length > 0)
            {
                if (SelectedProjectText?.Length < MinProjectCharacterCountToOpenPopup)
                {
                    ProjectItems.Add(new AutoCompleteBoxMoreItem());
                    ProjectIsPopupOpen = true;
                }
            }
            // Re-arms the timer for 300 ms, so each keystroke postpones the search; the search
            // runs only after a 300 ms pause.
            _timerSearchProjects.Change(_inputDelayTime, Timeout.Infinite);
        }

        public void SearchTestCaseTextChanged()
        {
            // Any edit drops the chosen test case, so OK cannot link a stale selection.
            SelectedTestCase = null;

            TestcaseItems.Clear();
            if (SelectedTestcaseText?.Length > 0)
            {
                if (SelectedTestcaseText?.Length < MinTestCaseCharacterCountToOpenPopup)
                {
                    TestcaseItems.Add(new AutoCompleteBoxMoreItem());
                    TestcaseIsPopupOpen = true;
                }
            }
            _timerSearchTestCases.Change(_inputDelayTime, Timeout.Infinite);
        }

        /// <summary>
        /// Always returns true; it cancels only if the dialog has not completed yet.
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

        /// <summary>
        /// Disposing the timers keeps a pending debounce from starting a search after the dialog
        /// closes.
        /// </summary>
        private void Cancel()
        {
            _timerSearchProjects.Dispose();
            _timerSearchTestCases.Dispose();
            CancelToken(ref _cancellationTokenSourceProjectSearch);
            CancelToken(ref _cancellationTokenSourceTestCaseSearch);
            Complete();
        }

        /// <summary>
        /// Takes the field by ref so it can null it after disposal, which lets later checks see
        /// that no search is pending.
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

        /// <summary>
        /// OK is enabled only while SelectedTestCase is set.
        /// </summary>
        private bool CanLinkIssue()
        {
            return SelectedTestCase != null;
        }

        private void Complete()
        {
            _isCompleted = true;
            // Completed always reports true, whether the dialog linked or was cancelled.
            Completed?.Invoke(this, new CompletedEventArgs(true));
        }

        /// <summary>
        /// Writes the local test case's Guid, name and project name to the selected Test Manager
        /// test case, then records the pair in settings. If either call throws, Complete is
        /// skipped.
        /// </summary>
        private async Task LinkIssue()
        {
            var client = await _testManagerApiClientFactory.CreateOrResolve(_settingsService.TestManagerBasePath);
            await client.SetAutomationId(SelectedTestCase.Id, _testCaseId.ToString(), _testCaseName, _projectName);
            _settingsService.SetTestManagerIssueKey(_testCaseId, SelectedTestCase.Id);
            Complete();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedTestcaseText))
            {
                OkCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Creates the view model from only the three per-dialog arguments.
        /// </summary>
        public delegate LinkTestManagerTestCaseViewModel Factory(Guid testCaseId, string testCaseName, string projectName);
    }
}
