/*
 * Shows server newsfeed messages and keeps them refreshed. ProcessNewsAsync first displays any
 * messages cached by an earlier fetch, then starts a background refresh without awaiting it. The
 * refresh runs at most once every 10 hours. When news display is enabled and the toolbar is
 * visible, it shows the new messages at once; otherwise it leaves them cached for the next
 * ProcessNewsAsync call. The IDs of skippable messages the user has viewed are recorded in the
 * user settings.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class NewsfeedProvider : INewsfeedProvider
    {
        private readonly IWindowManager _windowManager;
        private readonly IUserSettingsProvider _userSettingsProvider;
        private readonly INewsfeedService _newsfeedService;
        private readonly IExceptionService _exceptionService;

        private ServerMessage[]? _serverMessages;
        private DateTime _newsfeedLastUpdate;

        public event EventHandler ApplicationExitRequested;

        public NewsfeedProvider(
            IWindowManager windowManager, 
            IUserSettingsProvider userSettingsProvider, 
            INewsfeedService newsfeedService,
            IExceptionService exceptionService)
        {
            _windowManager = windowManager;
            _userSettingsProvider = userSettingsProvider;
            _newsfeedService = newsfeedService;
            _exceptionService = exceptionService;
            IsShowNewsEnabled = true;
        }

        public bool IsShowNewsEnabled
        {
            get;
            set;
        }

        public async Task ProcessNewsAsync()
        {
            await ShowNewsAsync();
            UpdateNewsIfRequiredAsync().DoNotAwait();
        }

        private async Task ShowNewsAsync()
        {
            UserSettings? userSettings = _userSettingsProvider.UserSettings;

            if (_serverMessages.IsNullOrEmpty() || userSettings == null)
            {
                return;
            }

            // Clearing the cache before showing means each fetched batch is shown only once, and
            // it lets the next refresh fetch again.
            var messages = _serverMessages;
            _serverMessages = null;

            var viewedMessages = userSettings.MessageIds?.ToList() ?? new();

            // Close-requested messages sort first. Showing one raises ApplicationExitRequested and
            // returns, so the rest of the batch is dropped and no viewed IDs are saved.
            foreach (var serverMessage in messages.OrderByDescending(m => m.IsCloseRequested ? 1 : 0)) 
            {
                _windowManager.ShowServerMessage(serverMessage, out bool isViewed);
                if (serverMessage.IsSkippable && isViewed)
                {
                    viewedMessages.Add(serverMessage.Id);
                }

                if (serverMessage.IsCloseRequested)
                {
                    ApplicationExitRequested?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }

            // Settings are saved only when the list has grown. For example, stored IDs [3, 7] plus
            // a viewed skippable message 9 gives 2 != 3, so the list is saved. A null stored array
            // also triggers a save, even of an empty list.
            if (userSettings.MessageIds?.Length != viewedMessages.Count)
            {
                await _userSettingsProvider.UpdateAsync(s =>
                {
                    s.MessageIds = viewedMessages.ToArray();
                });
            }
        }

        private async Task UpdateNewsIfRequiredAsync()
        {
            if (_serverMessages != null)
            {
                return;
            }

            // DateTime.MinValue marks that nothing has been fetched yet or that the last fetch
            // failed.
            if (_newsfeedLastUpdate != DateTime.MinValue)
            {
                if ((DateTime.UtcNow - _newsfeedLastUpdate).TotalHours < 10)
                {
                    return;
                }
            }

            // The timestamp is set before the await, so another call made during the fetch sees a
            // recent update and returns.
            _newsfeedLastUpdate = DateTime.UtcNow;

            try
            {
                _serverMessages = await _newsfeedService.GetMessagesAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                _exceptionService.ProcessException(ex, false);
                _newsfeedLastUpdate = DateTime.MinValue;
                return;
            }

            if (IsShowNewsEnabled && _windowManager.IsToolbarVisible())
            {
                await ShowNewsAsync();
            }
        }
    }
}
