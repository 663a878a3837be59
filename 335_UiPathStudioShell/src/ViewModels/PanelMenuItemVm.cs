using System.Windows.Media;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Services;

namespace UiPath.Studio.Shell.ViewModels;

/// <summary>
/// One row in the Panels dropdown. The <see cref="IsChecked"/> getter reads the live
/// open state of the underlying tool window; the setter routes through
/// <see cref="IToolWindowService"/> show / close.
/// </summary>
public sealed class PanelMenuItemVm : NotifyPropertyChangedImpl
{
    private readonly IToolWindowService _toolWindowService;
    private readonly IToolWindow _window;

    public PanelMenuItemVm(PanelCatalogEntry entry, IToolWindowService toolWindowService)
    {
        _toolWindowService = toolWindowService;
        _window = entry.Window;
        Title = entry.Title;
        IconBrush = entry.IconBrush;
    }

    public string Title { get; }
    public DrawingBrush IconBrush { get; }

    public bool IsChecked
    {
        // A null open state counts as closed.
        get => _toolWindowService.GetToolWindowIsOpen(_window) == true;
        set
        {
            // Writing the current state does nothing, so a binding echo cannot trigger a duplicate
            // show or close.
            if (value == IsChecked)
                return;

            Apply(value);
        }
    }

    private void Apply(bool visible)
    {
        if (visible)
            _toolWindowService.ShowToolWindow(_window);
        else
            _toolWindowService.CloseToolWindow(_window);

        // Raise the property so the checkbox stays in sync with the tool window.
        OnPropertyChanged(nameof(IsChecked));
    }
}
