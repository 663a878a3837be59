/*
 * Contract for listing the panels a catalog offers.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Shell.Services;

public interface IPanelCatalogService
{
    IReadOnlyList<PanelCatalogEntry> GetPanels();
}
