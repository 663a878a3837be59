/*
 * Backs the test manager settings page: it shows the stored base URL and default project, lets the
 * user connect by authenticating through an API client, and offers an autocomplete of projects
 * fetched from the server. Each keystroke calls SearchProjectsTextChanged, which restarts a
 * one-shot 300 ms timer. When the timer fires, SearchProjects cancels any earlier search and, on
 * the dispatcher, loads the matching projects into ProjectItems. Nothing is saved until Apply
 * pushes the URL and the selected project into the settings service, and Dispose stops the timer
 * and cancels a pending search.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using UiPath.Shared;
using UiPath.Studio.TMHApi;
using UiPath.Studio.TMHApi.Models;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.Plugin.TMH.Utils;
using UiPath.Studio.Shared.MVVM;
using LocalizationResources = UiPath.Studio.Plugin.TestManagement.LocalizationResources.strings;
using UiPath.Studio.Plugin.TestManagement.Utils;

namespace UiPath.Studio.Plugin.TMH.Settings
{
    using Project = UiPath.Studio.TMHApi.Models.Project;

    public class TestManagerSettingsViewModel : SettingsPageViewModelBase, IDisposable
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly ISettingsService _settingsService;
        private string _testManagerUrl;

        /// <summary>
        /// Holds a mix of Project instances and placeholder items (loader or "type more" entries),
        /// hence object.
        /// </summary>
        public ObservableCollection<object> ProjectItems { get; set; }
        /// <summary>
        /// Below this many characters no server query is made. For example, "ab" shows only a "type
        /// more" item, while "abc" starts a search.
        /// </summary>
        public int MinProjectCharacterCountToOpenPopup { get; } = 3;
        private Project _selectedProject;
        private string _selectedProjectText;
        private bool _projectIsPopupOpen;
        private bool _isConnected;
        /// <summary>
        /// Debounce delay in milliseconds between the last keystroke and the search.
        /// </summary>
        private const int _inputDelayTime = 300;
        /// <summary>
        /// Created with infinite due time and period, so it fires only after
        /// SearchProjectsTextChanged arms it, and then only once.
        /// </summary>
        private readonly System.Threading.Timer _timerSearchProjects;
        private readonly IDispatcherService _dispatcherService;

        /// <summary>
        /// Replaced on every search. Cancelling the previous source makes an in-flight search stop
        /// before it can overwrite newer results.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSourceProjectSearch;
        private readonly ITestManagerApiClientFactory _testManagerApiClientFactory;

        public TestManagerSettingsViewModel(ISettingsService settingsService, IDispatcherService dispatcherService, IResourceIconsService resourceIconsService, IMessageBoxService messageBoxService, ITestManagerApiClientFactory testManagerApiClientFactory)
        {
            _settingsService = settingsService;
            _messageBoxService = messageBoxService;
            _dispatcherService = dispatcherService;
            _testManagerApiClientFactory = testManagerApiClientFactory;

            IconBrush = resourceIconsService.GetBrushFromKey("TMHConfigurationIcon");
            Control = new TestManagerSettingsPage(this) { DataContext = this };
            // ProjectItems must exist before ReadFromSettings runs, because that method adds the
            // stored default project to it.
            ProjectItems = new ObservableCollection<object>();
            ReadFromSettings();
            // The callback runs on a thread-pool thread, so SearchProjects hands its UI work to
            // the dispatcher.
            _timerSearchProjects = new System.Threading.Timer(c => { SearchProjects(); }, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Clears only the page's state; nothing reaches the settings service until Apply is
        /// called.
        /// </summary>
        public void Disconnect()
        {
            TestManagerUrl = string.Empty;
            ProjectItems.Clear();
            SelectedProject = null;
            SelectedProjectText = string.Empty;
            IsConnected = false;
        }

        public async Task Connect(CancellationToken cancellationToken = default)
        {
            // An empty URL returns silently and leaves IsConnected unchanged.
            if (string.IsNullOrEmpty(TestManagerUrl))
            {
                return;
            }

            var client = await _testManagerApiClientFactory.CreateOrResolve(TestManagerUrl, cancellationToken);
            await client.EnsureAuthentication(cancellationToken);
            // Set only after client resolution and authentication both succeed; their exceptions
            // propagate to the caller.
            IsConnected = true;
        }

        private void ReadFromSettings()
        {
            TestManagerUrl = _settingsService.TestManagerBasePath;
            if (!string.IsNullOrEmpty(_settingsService.TestManagerBasePath))
            {
                // A stored base path alone marks the page as connected; no authentication happens
                // here.
                IsConnected = true;
            }
            if (_settingsService.DefaultProject != null)
            {
                SelectedProject = _settingsService.DefaultProject?.ToProject();
                SelectedProjectText = SelectedProject.ToFormattedString();
                // The stored project is also seeded into ProjectItems, so the autocomplete can
                // show it as the current selection without a search.
                ProjectItems.Add(SelectedProject);
            }
        }

        public void SearchProjects()
        {
            _cancellationTokenSourceProjectSearch?.Cancel();
            // A null text compares false here, so it behaves like an empty one.
            if (SelectedProjectText?.Length >= MinProjectCharacterCountToOpenPopup)
            {
                _cancellationTokenSourceProjectSearch = new CancellationTokenSource();
                CancellationToken cancellationToken = _cancellationTokenSourceProjectSearch.Token;

                _dispatcherService.BeginInvokeAsync(async () =>
                {
                    try
                    {
                        // The loader placeholder shows while the request runs; the Clear below
                        // removes it once results arrive.
                        ProjectItems.Add(new AutoCompleteBoxLoaderItem());
                        ProjectIsPopupOpen = true;
                        var client = await _testManagerApiClientFactory.CreateOrResolve(TestManagerUrl, cancellationToken);
                        // Requests only the first page, of up to 100 projects matching the typed
                        // text.
                        var paginatedProject = await client.GetProjects(SelectedProjectText, 1, 100, cancellationToken);
                        // If a newer search or Dispose has cancelled this one, it stops here, so
                        // stale results never replace the current list.
                        cancellationToken.ThrowIfCancellationRequested();

                        ProjectItems.Clear();
                        // A null page leaves the list empty after the Clear.
                        paginatedProject?.Projects.ForEach(p => ProjectItems.Add(p));
                        ProjectIsPopupOpen = true;
                    }
                    catch (Exception e)
                    {
                        // Every failure, cancellation included, goes to the shared HTTP exception
                        // handler together with the message box service.
                        HttpExceptionHandler.HandleHttpException(e, _messageBoxService);
                    }
                });
            }
        }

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

        public bool ProjectIsPopupOpen
        {
            get => _projectIsPopupOpen;
            set => SetIfChanged(value, ref _projectIsPopupOpen);
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => SetIfChanged(value, ref _isConnected);
        }

        public string TestManagerUrl
        {
            get => _testManagerUrl;
            // Stored trimmed, so a URL typed with surrounding spaces equals the same URL without
            // them and raises no change.
            set => SetIfChanged(value?.Trim(), ref _testManagerUrl);
        }

        /// <inheritdoc/>
        public override string Category { get; }

        /// <inheritdoc/>
        public override UserControl Control { get; }

        /// <inheritdoc/>
        public override DrawingBrush IconBrush { get; }

        /// <inheritdoc/>
        public override bool IsEnabled => true;

        /// <inheritdoc/>
        public override string Title => LocalizationResources.ProjectSettings_TestManagerTabName;

        /// <inheritdoc/>
        public override string WarningMessage => null;

        public void SearchProjectsTextChanged()
        {
            // Old results are dropped on every keystroke. For 1 or 2 characters only the "type
            // more" hint is shown, and for 0 the list stays empty.
            ProjectItems.Clear();
            if (SelectedProjectText?.Length > 0)
            {
                if (SelectedProjectText?.Length < MinProjectCharacterCountToOpenPopup)
                {
                    ProjectItems.Add(new AutoCompleteBoxMoreItem());
                    ProjectIsPopupOpen = true;
                }
            }
            // Re-arming the timer on every keystroke pushes the search back another 300 ms, so
            // only a pause in typing triggers SearchProjects.
            _timerSearchProjects.Change(_inputDelayTime, Timeout.Infinite);
        }

        /// <inheritdoc/>
        public override Task Apply()
        {
            try
            {
                // The base path is written first; if that call throws, the default project is not
                // saved.
                _settingsService.SetTestManagerBasePath(TestManagerUrl?.Trim());
                _settingsService.SetDefaultProject(SelectedProject?.ToTestManagerProject());
            }
            catch(Exception e)
            {
                // Errors, such as no project being open, are only traced, so Apply still completes
                // successfully.
                e.Trace();
            }

            return Task.CompletedTask;
        }

        protected override Dictionary<string, object> GetPropertiesValues()
        {
            // Reports only the trimmed URL; the selected project is not part of this set.
            return new Dictionary<string, object>
            {
                {nameof(TestManagerUrl), TestManagerUrl?.Trim() }
            };
        }

        public void Dispose()
        {
            _timerSearchProjects?.Dispose();
            // Cancelling makes any search still running stop at its cancellation check.
            if (_cancellationTokenSourceProjectSearch != null)
            {
                _cancellationTokenSourceProjectSearch.Cancel();
                _cancellationTokenSourceProjectSearch.Dispose();
                _cancellationTokenSourceProjectSearch = null;
            }
        }
        /// <inheritdoc/>
        public override bool ShowValidationErrors()
        {
            return false;
        }
    }
}
