/*
 * Manages the object browser tool window and its focus-search shortcut. EnableObjectBrowser is the
 * entry point: behind a feature check it creates and adds the tool window on first use, then flips
 * the main view model's enabled flag. On enable it registers the shortcut and the empty-template
 * entry, and on disable it removes them. The focus methods bring the window forward and choose a
 * tab.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.ViewModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserWindowManagementService : IObjectBrowserWindowManagementService
    {
        private readonly IToolWindowService _toolWindowService;
        private readonly IProfile _profile;
        private readonly Func<ObjectBrowserToolWindow> _objectBrowserToolWindowFactory;
        private readonly Func<IObjectBrowserMainViewModel> _getMainViewModel;
        private readonly IShortcutService _shortcutService;
        private readonly IEmptyTemplateCommandService _emptyTemplateCommandService;

        /// <summary>
        /// Stays null until the first EnableObjectBrowser call that passes the feature check; while
        /// null, the search command cannot execute and the focus methods skip the window.
        /// </summary>
        private ObjectBrowserToolWindow _currentBrowser;

        public ObjectBrowserWindowManagementService(IToolWindowService toolWindowService, IProfile profile, Func<ObjectBrowserToolWindow> objectBrowserToolWindowFactory,
            Func<IObjectBrowserMainViewModel> getMainViewModel, IShortcutService shortcutService, IEmptyTemplateCommandService emptyTemplateCommandService,
            ICommandFactory commandFactory)
        {
            _toolWindowService = toolWindowService;
            _profile = profile;
            _objectBrowserToolWindowFactory = objectBrowserToolWindowFactory;
            _getMainViewModel = getMainViewModel;
            _shortcutService = shortcutService;
            _emptyTemplateCommandService = emptyTemplateCommandService;
            // Both delegates read _currentBrowser when they run, not when the command is built, so
            // the command becomes executable once a window has been created.
            FocusObjectBrowserSearchCommand = commandFactory.CreateCommand(() => { _currentBrowser?.FocusSearchControl(); }, () => _currentBrowser != null);
        }

        public ICommandBase FocusObjectBrowserSearchCommand { get; protected set; }

        public void EnableObjectBrowser(bool enable)
        {
            // When the feature is off, nothing changes: no window is created and no registration
            // happens.
            if (!ServiceRegistry.IsFeatureEnabled(_profile)) return;
            if (_currentBrowser == null)
            {
                _currentBrowser = _objectBrowserToolWindowFactory.Invoke();
                _toolWindowService.AddToolWindow(_currentBrowser);
            }

            var obViewModel = _getMainViewModel.Invoke();
            obViewModel.IsObjectBrowserEnabled = enable;

            // Disabling also resets the tab to Descriptors and removes the shortcut and the
            // empty-template entry for the search command.
            if (!enable)
            {
                obViewModel.SetActiveTab(ObjectBrowserTab.Descriptors);

                _shortcutService.UnregisterCommand("FocusSearchObjectBrowserCommand");
                _emptyTemplateCommandService.UnregisterCommand(FocusObjectBrowserSearchCommand);
            }
            else
            {
                // Only the key check guards both registrations, so calling enable again does not
                // register either of them twice.
                if (!_shortcutService.IsKeyRegistered(ShortcutDefinitions.FocusSearchObjectBrowserCommand))
                {
                    _shortcutService.RegisterCommand("FocusSearchObjectBrowserCommand", FocusObjectBrowserSearchCommand, ShortcutDefinitions.FocusSearchObjectBrowserCommand);
                    _emptyTemplateCommandService.RegisterCommand(Resources.ObjectBrowser_FocusObjectBrowser, FocusObjectBrowserSearchCommand);
                }
            }
        }
        /// <summary>
        /// The tab is switched even when no window exists yet, since only the Focus call is
        /// null-guarded.
        /// </summary>
        public void FocusObjectBrowser()
        {
            _currentBrowser?.Focus();
            _getMainViewModel.Invoke().SetActiveTab(ObjectBrowserTab.Descriptors);
        }

        public void FocusProjectReferences()
        {
            _currentBrowser?.Focus();
            _getMainViewModel.Invoke().SetActiveTab(ObjectBrowserTab.ProjectReferences);
        }
    }
}
