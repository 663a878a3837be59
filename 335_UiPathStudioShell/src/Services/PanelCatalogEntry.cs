/*
 * Pairs a panel's title and icon brush with the tool window it stands for; all three are fixed at
 * construction.
 */
using System.Windows.Media;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.Services;

public sealed class PanelCatalogEntry
{
    public PanelCatalogEntry(string title, DrawingBrush iconBrush, IToolWindow window)
    {
        Title = title;
        IconBrush = iconBrush;
        Window = window;
    }

    public string Title { get; }
    public DrawingBrush IconBrush { get; }
    public IToolWindow Window { get; }
}
