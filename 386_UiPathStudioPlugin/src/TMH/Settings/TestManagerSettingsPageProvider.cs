/*
 * Supplies the Test Manager project settings page by keeping the injected services and, on each
 * GetPages call, building one new TestManagerSettingsViewModel from them. The constructor takes
 * the concrete DispatcherService but stores it as IDispatcherService.
 */
using System.Collections.Generic;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.TMH.Services;
using UiPath.Studio.Shared.MVVM.Services;
using UiPath.Studio.TMHApi;

namespace UiPath.Studio.Plugin.TMH.Settings
{
    public class TestManagerSettingsPageProvider : IProjectSettingsPageProvider
    {
        private readonly IMessageBoxService _messageBoxService;
        private readonly ITestManagerApiClientFactory _testManagerApiClientFactory;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly ISettingsService _settingsService;
        private readonly IDispatcherService _dispatcherService;

        /// <summary>
        /// The parameter order differs from the view model's constructor, so GetPages passes the
        /// arguments in a different order.
        /// </summary>
        public TestManagerSettingsPageProvider(
            ISettingsService settingsService,
            DispatcherService dispatcherService,
            IResourceIconsService resourceIconsService,
            IMessageBoxService messageBoxService,
            ITestManagerApiClientFactory testManagerApiClientFactory)
        {
            _settingsService = settingsService;
            _resourceIconsService = resourceIconsService;
            _messageBoxService = messageBoxService;
            _testManagerApiClientFactory = testManagerApiClientFactory;
            _dispatcherService = dispatcherService;
        }

        /// <summary>
        /// Returns a one-element array, and each call builds a fresh view model, so calls share no
        /// page state.
        /// </summary>
        public System.Collections.Generic.IReadOnlyCollection<ISettingsPageViewModel> GetPages()
        {
            return new[]
            {
                new TestManagerSettingsViewModel(
                        _settingsService,
                        _dispatcherService,
                        _resourceIconsService,
                        _messageBoxService,
                        _testManagerApiClientFactory)
            };
        }
    }
}
