/*
 * Supplies Studio with two toggle view models, one for passing assertions and one for failing
 * ones, and relays any visibility change in either as the service's own ShowChanged event. The
 * subscriptions made in the constructor are removed in Dispose, so the view models stop holding a
 * reference to this service.
 */
using System;
using System.Collections.Generic;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Contracts.Toggle;
using UiPath.Studio.Plugin.Workflow.Logs;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class QAToggleService : IToggleService, IDisposable
    {
        private readonly IToggleViewModel[] _toggleViewModels;

        public QAToggleService()
        {
            _toggleViewModels = new IToggleViewModel[]
            {
                new AssertPassToggleViewModel(),
                new AssertFailToggleViewModel()
            };

            _toggleViewModels.ForEach(t => t.ShowChanged += ToggleViewModel_ShowChanged);
        }

        private void ToggleViewModel_ShowChanged(object sender, EventArgs e)
        {
            // The sender is replaced with this service, so listeners cannot tell which toggle
            // changed.
            ShowChanged?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<IToggleViewModel> Get()
        {
            return _toggleViewModels;
        }

        public event EventHandler ShowChanged;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toggleViewModels.ForEach(t => t.ShowChanged -= ToggleViewModel_ShowChanged);
            }
        }
    }
}
