/*
 * Builds the panel list from the tool window service. A tool becomes an entry only if it can be
 * closed, is not transient, and is not placed in the document area under the current layout.
 */
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.Services;

public sealed class PanelCatalogService : IPanelCatalogService
{
    private readonly IToolWindowService _toolWindowService;

    public PanelCatalogService(IToolWindowService toolWindowService)
    {
        _toolWindowService = toolWindowService;
    }

    public IReadOnlyList<PanelCatalogEntry> GetPanels()
    {
        // The layout is read once, so every tool is located against the same layout.
        var layout = _toolWindowService.CurrentLayout;
        // The icon is kept only if it is a DrawingBrush, otherwise null; each call returns a new
        // list.
        return _toolWindowService.Tools
            .Where(window => window is { AllowClose: true, IsTransient: false }
                             && window.GetLocation(layout) != ToolLocation.Document)
            .Select(window => new PanelCatalogEntry(window.DisplayName, window.IconBrush as DrawingBrush, window))
            .ToList();
    }
}
