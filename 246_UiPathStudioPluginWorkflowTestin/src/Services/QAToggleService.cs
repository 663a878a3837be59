/*
 * Supplies two toggle view models, assert pass and assert fail, and re-raises either one's
 * ShowChanged as its own event with itself as sender.
 */
using System;
using System.Collections.Generic;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Contracts.Toggle;
using UiPath.Studio.Plugin.Workflow.Logs;

namespace UiPath.Studio.Plugin.Workflow.Testing.Services;

internal sealed class QAToggleService : IToggleService, IDisposable
{
    private readonly IToggleViewModel[] _toggleViewModels;

    public QAToggleService()
    {
        _toggleViewModels = new IToggleViewModel[]
        {
            new AssertPassToggleViewModel(),
            new AssertFailToggleViewModel()
        };

        // These subscriptions are removed only in Dispose(true); until then this service keeps
        // handlers on both view models.
        _toggleViewModels.ForEach(t => { t.ShowChanged += ToggleViewModel_ShowChanged; });
    }

    public event EventHandler ShowChanged;

    private void ToggleViewModel_ShowChanged(object sender, EventArgs e)
    {
        ShowChanged?.Invoke(this, EventArgs.Empty);
    }

    public IEnumerable<IToggleViewModel> Get()
    {
        // Returns the internal array itself, the same instance on every call.
        return _toggleViewModels;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // Dispose(false) returns before this point, leaving the handlers attached.
        _toggleViewModels.ForEach(t => { t.ShowChanged -= ToggleViewModel_ShowChanged; });
    }
}
