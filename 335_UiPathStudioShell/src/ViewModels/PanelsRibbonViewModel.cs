/*
 * Each item wraps a catalog entry together with the tool window service, so its check state reads
 * and changes the live tool window.
 */
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Services;

namespace UiPath.Studio.Shell.ViewModels;

/// <summary>
/// VM for the Panels dropdown in the ribbon. Setting <see cref="IsOpen"/> to
/// <c>true</c> triggers a rebuild of <see cref="Items"/> from
/// <see cref="IPanelCatalogService"/>.
/// </summary>
public sealed class PanelsRibbonViewModel : NotifyPropertyChangedImpl
{
    private readonly IPanelCatalogService _catalog;
    private readonly IToolWindowService _toolWindowService;
    private bool _isOpen;

    public ObservableCollection<PanelMenuItemVm> Items { get; } = new();

    public PanelsRibbonViewModel(IPanelCatalogService catalog, IToolWindowService toolWindowService)
    {
        _catalog = catalog;
        _toolWindowService = toolWindowService;
    }

    public bool HasItems => Items.Count > 0;

    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            // Rebuilds only on a change to true; closing, or setting true while already open,
            // leaves Items unchanged.
            if (SetIfChanged(value, ref _isOpen) && value)
                Rebuild();
        }
    }

    private void Rebuild()
    {
        // Cleared and refilled in place, since Items has no setter and bindings hold this one
        // collection.
        Items.Clear();
        foreach (var entry in _catalog.GetPanels())
            Items.Add(new PanelMenuItemVm(entry, _toolWindowService));
        // HasItems is computed, so it is raised by hand after the rebuild; an empty catalog leaves
        // it false.
        OnPropertyChanged(nameof(HasItems));
    }
}
