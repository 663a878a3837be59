/*
 * Holds the message text, icon, visibility and highlight state of the dynamic island, and raises
 * property-change notifications for each through SetIfChanged. ShowMessage takes a sequence of
 * requests, increments a message id on the dispatcher and starts a background loop that shows each
 * request in turn, waiting out its timeout before moving on. The shared counter _currentMessageId
 * ties the loop, HideMessage and later ShowMessage calls together: a newer ShowMessage makes older
 * loops stop, and hide calls carrying an older id do nothing. Disable and Enable gate IsVisible
 * without losing the underlying visibility flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.Ribbon
{
    internal class RibbonToolbarDynamicIslandViewModel : BaseViewModel, IRibbonToolbarDynamicIslandViewModel
    {
        #region Fields

        private readonly IDispatcherService _dispatcherService;

        private string _message;
        private RibbonDynamicIslandIcon _iconType;
        private bool _isVisible;
        /// <summary>
        /// Id of the newest message sequence. It is 0 until the first ShowMessage, which returns 1,
        /// and it only changes inside the dispatcher call in ShowMessage.
        /// </summary>
        private uint _currentMessageId;
        private bool _isEnabled;
        private bool _isHighlightingMessage;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of <see cref="RibbonToolbarDynamicIslandViewModel"/>.
        /// </summary>
        /// <param name="isBackground">True if the Studio window is set to background.</param>
        /// <param name="dispatcherService">Service that can be used to obtain the application dispatcher.</param>
        public RibbonToolbarDynamicIslandViewModel(bool isBackground, IDispatcherService dispatcherService)
        {
            _dispatcherService = dispatcherService;

            // When the window starts in background the island begins disabled, so IsVisible reads
            // false even after a message is shown, until Enable is called.
            _isEnabled = !isBackground;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Icon of the dynamic island message.
        /// </summary>
        public RibbonDynamicIslandIcon IconType
        {
            get => _iconType;
            private set => SetIfChanged(value, ref _iconType, nameof(IconType));
        }

        /// <summary>
        /// Text of the dynamic island message.
        /// </summary>
        public string Message
        {
            get => _message;
            private set => SetIfChanged(value, ref _message, nameof(Message));
        }

        /// <summary>
        /// If true, the dynamic island becomes visible, such that the current message is displayed.
        /// If false, the dynamic island is hidden.
        /// </summary>
        public bool IsVisible
        {
            // The setter changes only _isVisible. For example, ShowMessage while disabled stores
            // true, but this getter reads false until Enable, which then re-raises the
            // notification so bindings see true.
            get => _isVisible && _isEnabled;
            private set => SetIfChanged(value, ref _isVisible, nameof(IsVisible));
        }

        /// <summary>
        /// If true, the dynamic island is in the highlighting state.
        /// </summary>
        public bool IsHighlighted
        {
            get => _isHighlightingMessage;
            private set => SetIfChanged(value, ref _isHighlightingMessage, nameof(IsHighlighted));
        }
        #endregion

        #region Methods

        /// <inheritdoc />
        public void StartHighlight()
        {
            IsHighlighted = true;
        }

        /// <inheritdoc />
        public void StopHighlight()
        {
            IsHighlighted = false;
        }

        /// <inheritdoc />
        public uint ShowMessage(RibbonDynamicIslandRequest request)
        {
            return ShowMessage(new RibbonDynamicIslandRequest[] { request });
        }

        /// <inheritdoc />
        public uint ShowMessage(RibbonDynamicIslandRequest[] requests)
        {
            // Runs through the dispatcher so the id increment and the property changes happen
            // together there. A null or empty array returns 0 and changes nothing; otherwise the
            // new id is returned.
            return _dispatcherService.Invoke(() =>
            {
                if (requests.IsNullOrEmpty())
                {
                    return 0u;
                }

                // Incrementing before the loop starts makes every earlier loop see a mismatched id
                // after its next delay and stop. For example, the first call gets 1 and the second
                // gets 2; loop 1 then wakes, sees 2 and returns.
                var id = ++_currentMessageId;
                IsVisible = true;

                // Not awaited. The first request's text and icon are still set before the id is
                // returned, because the async method runs synchronously up to its first await.
                ShowNextMessageAsync(id, requests).DoNotAwait();

                return id;
            });
        }

        /// <inheritdoc />
        public void HideMessage(uint id = 0)
        {
            _dispatcherService.Invoke(() =>
            {
                // An id of 0 hides whatever is shown. A nonzero id hides only while it is still
                // the current sequence, so a caller holding an older id cannot hide a newer
                // message.
                if (id != 0 && _currentMessageId != id)
                {
                    return;
                }

                IsVisible = false;
            });
        }

        /// <inheritdoc />
        public void Disable()
        {
            // Only the gate changes here. Raising IsVisible makes bindings reread the combined
            // getter.
            _isEnabled = false;
            OnPropertyChanged(nameof(IsVisible));
        }

        /// <inheritdoc />
        public void Enable()
        {
            _isEnabled = true;
            OnPropertyChanged(nameof(IsVisible));
        }

        /// <summary>
        /// Shows the head of the remaining requests, waits its Timeout, then drops it and repeats;
        /// once none remain, it hides the island using this loop's id. A request with Timeout zero
        /// or less stays shown and ends the loop without hiding. For example, given A (positive
        /// timeout) then B (timeout 0), A shows, then after the wait B shows and stays.
        /// </summary>
        private async Task ShowNextMessageAsync(uint id, RibbonDynamicIslandRequest[] requests)
        {
            var remainingRequests = requests;
            while (true)
            {
                if (remainingRequests.IsNullOrEmpty())
                {
                    HideMessage(id);
                    return;
                }

                var request = remainingRequests[0];

                Message = request.Message;
                IconType = request.IconType;

                if (request.Timeout <= 0)
                {
                    return;
                }

                await Task.Delay(request.Timeout);
                // A newer ShowMessage took over during the wait, so this loop stops without
                // touching the message or the visibility.
                if (id != _currentMessageId)
                {
                    return;
                }

                // Drops the request just shown. When this leaves the array empty, the next pass
                // hides the island.
                remainingRequests = remainingRequests.Skip(1).ToArray();
            }
        }
        #endregion
    }
}
