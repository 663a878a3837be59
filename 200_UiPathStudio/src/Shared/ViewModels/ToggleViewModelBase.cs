using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.Shared.ViewModels
{
    /// <summary>
    /// Base of the output window's toggles: the entries the filter matches are counted, and shown
    /// while the toggle is on.
    /// </summary>
    public abstract class ToggleViewModelBase
    {
        private bool _show = true;

        public event EventHandler ShowChanged;

        public abstract Func<ILogEntryViewModel, bool> FilterPredicate { protected get; set; }

        public bool Show
        {
            get => _show;
            set
            {
                if (_show == value)
                {
                    return;
                }

                _show = value;
                ShowChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int Count { get; private set; }

        public void UpdateCount(IEnumerable<ILogEntryViewModel> logEntryModels)
            => Count = logEntryModels?.Count(FilterPredicate) ?? 0;

        public bool IsValid(ILogEntryViewModel logEntryViewModel) => FilterPredicate(logEntryViewModel);
    }
}
